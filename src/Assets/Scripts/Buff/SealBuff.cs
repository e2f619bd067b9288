/*
 * If the accepter is one of the level's current characters, the UI's skills and items are disabled
 * in InitBuff. They are enabled again in BuffFadeOver, which BuffUpdate calls when the buff time
 * runs out.
 */
using UnityEngine;

public class SealBuff : Buff
{
    public override void InitBuff(GameObject sender, GameObject accepter)
    {
        base.InitBuff(sender, accepter);
        if (LevelInfo.Active && UIGameManager.Active &&
            LevelInfo.Active.m_currentCharObjects.Contains(accepter))
        {
            //disable all skill and item 
            UIGameManager.Active.DisableAllSkillAndItem();
        }
        
    }

    public override void BuffFadeOver()
    {
        base.BuffFadeOver();

        if (LevelInfo.Active && UIGameManager.Active &&
            LevelInfo.Active.m_currentCharObjects.Contains(m_accepter))
        {
            //enable all skill and item
            UIGameManager.Active.EnableAllSkillAndItem();
        }
    }
}
