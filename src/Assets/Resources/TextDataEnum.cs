// The languages (the text table's columns) and the texts named in code (rows of Txt/TextDatabase).
public enum TextDataEnum
{
    ENGLISH = 0,
    CHINESE = 1,

    UPGRADE = 6,
    HP = 8,
    ATTACK = 41,
    LEVEL = 46,
    BACK = 58,
    REFUND = 59,
    DAMAGE_DURATION = 264,
    ATTACK_INTERVAL = 265,
    ATTACK_RANGE = 266,
    SKILL_DURATION = 267,
    PLAYER_ENERGY_ORB_NUMBER = 268,
    VALKYRIE_NUMBER = 269,
    SKILL_ATTACK_INTERVAL = 270,
    SKILL_GRAVITATION = 271,
    SHIELD_HP = 272,
    SKILL_INTERVAL = 273,
    QUIT_MSG = 286,
    YES = 287,
    NO = 288,
}
