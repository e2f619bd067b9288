/*
 * Drives the shop screen's tabs, tutorial guides, stat labels and two submenus: character level-up
 * and hard-to-soft currency exchange. A Tap* handler only records the new tab in m_curTap,
 * recolours the tab labels and sets m_IsNeedPlayPanelAnim. UpdatePanelAniamtion then works over
 * later frames: it dismisses the old tab's panels, brings in the new ones once those stop
 * transitioning, and finally resets the Facilities scroll list. UpdateShopGuide waits for that
 * sequence to settle before starting a tab's first-visit guide. UpdateText reads currency, level
 * and weapon data from DataCache and DataTables and rewrites only the labels whose text changed.
 */
using UnityEngine;
using StriveEnums;
using System.Collections.Generic;

public partial class UIShop : MonoBehaviour {
    #region Update Method

    /// <summary>
    /// Returns true while a guide is running, is blocked by the unfinished general guide, or has
    /// just been started for the current tab. Returns false when no guide applies or the tab panels
    /// are still animating. Each tab guide starts only while its flag in m_shopGuideStatus is
    /// false, so it can fire again until that flag is set.
    /// </summary>
    private bool UpdateShopGuide() {

        //正在引导中
        if (ShopGuideManager.Active && ShopGuideManager.Active.IsActive()) {
            return true;
        }
        //新手引导还没结束
        if (!DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)ShopGuideManager.ShopGuideIndex.ShopGuide_General]) {
            return true;
        }

        // Starting a tab guide is held back until the tab switch has finished both its dismiss and
        // bring-in stages.
        if (m_IsNeedPlayPanelAnim) {
            return false;
        }
        if (!IsCurSelectPanelAnimOk()) {
            return false;
        }

        //银行界面的引导
        switch (m_curTap) {
            case TapState.BANK:
                if (!DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)ShopGuideManager.ShopGuideIndex.ShopGuide_Bank]) {
                    ShopGuideManager.Active.StartShopGuide(ShopGuideManager.ShopGuideIndex.ShopGuide_Bank);
                    return true;
                }
                break;
            case TapState.WEAPON:
                if (!DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)ShopGuideManager.ShopGuideIndex.ShopGuide_WeaponUpgrade]) {
                    ShopGuideManager.Active.StartShopGuide(ShopGuideManager.ShopGuideIndex.ShopGuide_WeaponUpgrade);
                    return true;
                }
                break;
            case TapState.OUTFITS:
                if (!DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)ShopGuideManager.ShopGuideIndex.ShopGuide_Outfit]) {
                    ShopGuideManager.Active.StartShopGuide(ShopGuideManager.ShopGuideIndex.ShopGuide_Outfit);
                    return true;
                }
                break;
            case TapState.SKILLS:
                if (!DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)ShopGuideManager.ShopGuideIndex.ShopGuide_Skill]) {
                    ShopGuideManager.Active.StartShopGuide(ShopGuideManager.ShopGuideIndex.ShopGuide_Skill);
                    return true;
                }
                break;
            case TapState.FACILITIES:
                if (!DataCache.CurrentPlayerInfo.m_shopGuideStatus[(int)ShopGuideManager.ShopGuideIndex.ShopGuide_Facilities]) {
                    ShopGuideManager.Active.StartShopGuide(ShopGuideManager.ShopGuideIndex.ShopGuide_Facilities);
                    return true;
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// State machine for tab switches, advanced one step per call. A changed m_curTap first
    /// dismisses the old tab's panels and remembers them in m_lastSelectPanels. Later calls wait
    /// for those to stop transitioning, then bring in the new tab's panels. After that they wait
    /// again before resetting the Facilities scroll.
    /// </summary>
    private void UpdatePanelAniamtion() {
        if (m_curTap != m_lastTap) {
            m_lastSelectPanels.Clear();
            // m_lastTap still holds the tab being left, so its panels are the ones dismissed here.
            switch (m_lastTap) {
                case TapState.BANK:
                    m_BankPanelDown.Dismiss();
                    m_BankPanelUp.Dismiss();
                    m_lastSelectPanels.Clear();
                    m_lastSelectPanels.Add(m_BankPanelDown);
                    m_lastSelectPanels.Add(m_BankPanelUp);
                    break;
                case TapState.FACILITIES:
                    m_FacilitiesPanel.Dismiss();
                    m_lastSelectPanels.Clear();
                    m_lastSelectPanels.Add(m_FacilitiesPanel);
                    break;
                case TapState.WEAPON:
                    m_WeaponPanelDown.Dismiss();
                    m_WeaponPanelUp.Dismiss();
                    m_lastSelectPanels.Clear();
                    m_lastSelectPanels.Add(m_WeaponPanelUp);
                    m_lastSelectPanels.Add(m_WeaponPanelDown);
                    break;
                case TapState.SKILLS:
                    m_SkillsPanel.Dismiss();
                    m_lastSelectPanels.Clear();
                    m_lastSelectPanels.Add(m_SkillsPanel);
                    break;
                case TapState.OUTFITS:
                    m_OutfitsPanelDown.Dismiss();
                    m_OutfitsPanelUp.Dismiss();
                    m_lastSelectPanels.Clear();
                    m_lastSelectPanels.Add(m_OutfitsPanelUp);
                    m_lastSelectPanels.Add(m_OutfitsPanelDown);
                    break;
            }
            // Syncing m_lastTap makes the else branch run on the next call; the switch below then
            // selects the new tab's panels.
            m_lastTap = m_curTap;
        }
        else {
            //播放消失动画
            if (m_IsNeedPlayPanelAnim) {
                // Waits on the dismissed panels. On the first switch, or if the old tab had no
                // case, the list is empty and the new panels come in at once.
                bool isOk = true;
                foreach (UIPanel theUIPanel in m_lastSelectPanels) {
                    if (theUIPanel.IsTransitioning) {
                        isOk = false;
                        break;
                    }
                }
                if (isOk) {
                    // m_lastTap equals m_curTap at this point, so this brings in the tab just
                    // selected.
                    switch (m_lastTap) {
                        case TapState.BANK:
                            m_BankPanelDown.BringIn();
                            m_BankPanelUp.BringIn();
                            m_curSelectPanels.Clear();
                            m_curSelectPanels.Add(m_BankPanelDown);
                            m_curSelectPanels.Add(m_BankPanelUp);
                            break;
                        case TapState.FACILITIES:
                            m_FacilitiesPanel.BringIn();
                            m_curSelectPanels.Clear();
                            m_curSelectPanels.Add(m_FacilitiesPanel);
                            break;
                        case TapState.WEAPON:
                            m_WeaponPanelDown.BringIn();
                            m_WeaponPanelUp.BringIn();
                            m_curSelectPanels.Clear();
                            m_curSelectPanels.Add(m_WeaponPanelDown);
                            m_curSelectPanels.Add(m_WeaponPanelUp);
                            break;
                        case TapState.SKILLS:
                            m_SkillsPanel.BringIn();
                            m_curSelectPanels.Clear();
                            m_curSelectPanels.Add(m_SkillsPanel);
                            break;
                        case TapState.OUTFITS:
                            m_OutfitsPanelDown.BringIn();
                            m_OutfitsPanelUp.BringIn();
                            m_curSelectPanels.Clear();
                            m_curSelectPanels.Add(m_OutfitsPanelDown);
                            m_curSelectPanels.Add(m_OutfitsPanelUp);
                            break;
                    }
                    m_IsNeedPlayPanelAnim = false;
                    // Hands over to the final stage, which waits for the panels just brought in to
                    // finish.
                    m_IsNeedPlayMoneyPanelAnim = true;
                }

            }

            if (m_IsNeedPlayMoneyPanelAnim) {
                bool isOk = IsCurSelectPanelAnimOk();

                if (isOk) {
                    // The Facilities list is repositioned and scrolled to its first item only
                    // after its panel is fully in.
                    if (m_curTap == TapState.FACILITIES && m_facilitiesScroll) {
                        m_facilitiesScroll.RepositionItems();
                        m_facilitiesScroll.ScrollToItem(0, 0);
                    }
                    m_IsNeedPlayMoneyPanelAnim = false;
                }
            }
        }
    }

    /// <summary>
    /// True when no panel in m_curSelectPanels is mid-transition, including when the list is empty.
    /// </summary>
    private bool IsCurSelectPanelAnimOk() {
        bool isOk = true;
        foreach (UIPanel theUIPanel in m_curSelectPanels) {
            if (theUIPanel.IsTransitioning) {
                isOk = false;
                break;
            }
        }
        return isOk;
    }

    private void PlayCurSelectPanelHide() {
        foreach (UIPanel theUIPanel in m_curSelectPanels) {
            theUIPanel.Dismiss();
        }
    }

    private void PlayCurSelectPanelShow() {
        foreach (UIPanel theUIPanel in m_curSelectPanels) {
            theUIPanel.BringIn();
        }
    }

    /// <summary>
    /// Both timers drop by the frame time on every call and are not clamped, so they keep going
    /// below zero until reset elsewhere.
    /// </summary>
    private void UpdateCoolDown() {
        m_equipOutfitsTime -= Time.deltaTime;
        m_equipWeaponfitsTime -= Time.deltaTime;
    }

    /// <summary>
    /// While m_isNeedAttack stays set, the character copy's AI is told to attack m_dummy on every
    /// call. Nothing is done if the copy has no BaseCharacterAi.
    /// </summary>
    private void UpdateAttack() {
        if (m_isNeedAttack) {

            BaseCharacterAi ai = m_selectCharacterCopy.GetComponent<BaseCharacterAi>();
            if (ai) {
                ai.Attack(m_dummy);
            }
        }
    }

    private void UpdateDebug() {
        
    }

    /// <summary>
    /// Refreshes the currency, character and weapon labels for SelectCharacterType. Each label is
    /// assigned only when its text differs, so unchanged labels are not rebuilt every call.
    /// </summary>
    public void UpdateText() {
        int softCurrency = DataCache.CurrentPlayerInfo.Gold;
        int hardCurrency = DataCache.CurrentPlayerInfo.Silicon;
        int charLevel = DataCache.CurrentPlayerInfo.m_charLevel[(int)SelectCharacterType];
        int charHp = (int)m_selectCharacter.GetComponent<Actor>().GetActorAttr(Attribute.AttributeEnum.MaxHP);
        // Stays 0 when no next level exists. The cost label then reads "0" while its widgets are
        // hidden below.
        int nextCharCost = 0;
        int weaponALevel = DataCache.CurrentPlayerInfo.GetWeaponLevel(SelectCharacterType, Global.WeaponType.Weapon_1);
        int weaponBLevel = DataCache.CurrentPlayerInfo.GetWeaponLevel(SelectCharacterType, Global.WeaponType.Weapon_2);
        // A weapon's shown attack is its table attack at its current level plus the attack of the
        // equipped or prepared weapon item in that slot.
        int weaponAAtk = (int)DataTables.GetWeaponData(SelectCharacterType, Global.WeaponType.Weapon_1, weaponALevel).m_atkPow;
        int weaponBAtk = (int)DataTables.GetWeaponData(SelectCharacterType, Global.WeaponType.Weapon_2, weaponBLevel).m_atkPow;
        int nextWeaponACost = 0;
        int nextWeaponBCost = 0;

        // A missing row for level + 1 means the weapon is at its last level. The cost, icon and
        // upgrade texts are hidden and the max text is shown.
        WeaponData data1 = DataTables.GetWeaponData(SelectCharacterType, Global.WeaponType.Weapon_1, weaponALevel + 1);
        if (data1 != null) {
            nextWeaponACost = data1.m_cost;
        }
        else {
            m_weaponAMoneyText.Hide(true);
            m_weaponAMoneyIcon.Hide(true);
            m_weaponAUpgradText.Hide(true);
            m_weaponAMaxText.Hide(false);
        }
        WeaponData data2 = DataTables.GetWeaponData(SelectCharacterType, Global.WeaponType.Weapon_2, weaponBLevel + 1);
        if (data2 != null) {
            nextWeaponBCost = data2.m_cost;
        }
        else {
            m_weaponBMoneyIcon.Hide(true);
            m_weaponBMoneyText.Hide(true);
            m_weaponBUpgradText.Hide(true);
            m_weaponBMaxText.Hide(false);
        }

        //Attack 加上武器转化的攻击。
        weaponAAtk += GetCharacterWeaponAtk(Global.WeaponType.Weapon_1);
        weaponBAtk += GetCharacterWeaponAtk(Global.WeaponType.Weapon_2);


        // The same lookup at charLevel + 1 decides whether the character level-up button stays
        // usable.
        CharacterData nextCharLevelData = DataTables.GetCharacterData(SelectCharacterType, charLevel + 1);
        if (nextCharLevelData != null) {
            nextCharCost = nextCharLevelData.m_cost;
        }
        else {
            m_CharacterLevelUpButton.controlIsEnabled = false;
            m_CharacterLevelUpMaxText.Hide(false);
            m_CharacterLevelUpMoneyIcon.Hide(true);
            m_CharacterLevelUpMoneyText.Hide(true);
            m_CharacterLevelUpUpgradText.Hide(true);

        }

        if (m_Money_num_1.Text != softCurrency.ToString()) {
            m_Money_num_1.Text = softCurrency.ToString();
        }

        if (m_Money_num_2.Text != hardCurrency.ToString()) {
            m_Money_num_2.Text = hardCurrency.ToString();
        }

        // The label text is the localized level caption followed directly by the number, with no
        // separator added here.
        if (m_CharacterLevelText.Text != DataTables.GetTextDataByID((int)TextDataEnum.LEVEL, LanguageType) + charLevel.ToString()) {
            m_CharacterLevelText.Text = DataTables.GetTextDataByID((int)TextDataEnum.LEVEL, LanguageType) + charLevel.ToString();
        }

        if (m_CharacterHpText.Text != DataTables.GetTextDataByID((int)TextDataEnum.HP, LanguageType) + charHp.ToString()) {
            m_CharacterHpText.Text = DataTables.GetTextDataByID((int)TextDataEnum.HP, LanguageType) + charHp.ToString();
        }

        if (m_CharacterLevelUpMoneyText.Text != nextCharCost.ToString()) {
            m_CharacterLevelUpMoneyText.Text = nextCharCost.ToString();
            // Centres the coin icon against the new cost text. For example, a width of 48 moves
            // the icon by -24 on x.
            int newWidth = (int)m_CharacterLevelUpMoneyText.GetScreenWidth(m_CharacterLevelUpMoneyText.Text);
            m_CharacterLevelUpMoneyIcon.GetComponent<EZScreenPlacement>().PositionOnScreen(-newWidth / 2, 0, 0);
        }

        if (m_weaponALevelText.Text != DataTables.GetTextDataByID((int)TextDataEnum.LEVEL, LanguageType) + weaponALevel.ToString()) {
            m_weaponALevelText.Text = DataTables.GetTextDataByID((int)TextDataEnum.LEVEL, LanguageType) + weaponALevel.ToString();
        }

        if (m_weaponBLevelText.Text != DataTables.GetTextDataByID((int)TextDataEnum.LEVEL, LanguageType) + weaponBLevel.ToString()) {
            m_weaponBLevelText.Text = DataTables.GetTextDataByID((int)TextDataEnum.LEVEL, LanguageType) + weaponBLevel.ToString();
        }

        if (m_weaponAAtkText.Text != DataTables.GetTextDataByID((int)TextDataEnum.ATTACK, LanguageType) + weaponAAtk.ToString()) {
            m_weaponAAtkText.Text = DataTables.GetTextDataByID((int)TextDataEnum.ATTACK, LanguageType) + weaponAAtk.ToString();
        }

        if (m_weaponBAtkText.Text != DataTables.GetTextDataByID((int)TextDataEnum.ATTACK, LanguageType) + weaponBAtk.ToString()) {
            m_weaponBAtkText.Text = DataTables.GetTextDataByID((int)TextDataEnum.ATTACK, LanguageType) + weaponBAtk.ToString();
        }

        if (m_weaponAMoneyText.Text != nextWeaponACost.ToString()) {
            m_weaponAMoneyText.Text = nextWeaponACost.ToString();
            int newWidth = (int)m_weaponAMoneyText.GetScreenWidth(m_weaponAMoneyText.Text);
            m_weaponAMoneyIconSP.PositionOnScreen(-newWidth / 2, 0, 0);
        }

        if (m_weaponBMoneyText.Text != nextWeaponBCost.ToString()) {
            m_weaponBMoneyText.Text = nextWeaponBCost.ToString();
            int newWidth = (int)m_weaponBMoneyText.GetScreenWidth(m_weaponBMoneyText.Text);
            m_weaponBMoneyIconSP.PositionOnScreen(-newWidth / 2, 0, 0);
        }
    }


    /// <summary>
    /// Scans the selected character's weapon names in list order. It returns the attack power of
    /// the first Equipped or Prepared one whose prefab has an Equipment component. A name
    /// containing "_A_" counts for Weapon_1 and "_B_" for Weapon_2. Returns 0 when nothing matches.
    /// </summary>
    private int GetCharacterWeaponAtk(Global.WeaponType type) {
        List<string> equipedWeapon = DataCache.m_stringWeapon[(int)SelectCharacterType];

        for (int i = 0; i < equipedWeapon.Count; ++i) {
            string name = equipedWeapon[i];
            PlayerInfo.EquipmentStatus status = DataCache.CurrentPlayerInfo.GetEquipStatus(name);
            if (status == PlayerInfo.EquipmentStatus.Equipped || status == PlayerInfo.EquipmentStatus.Prepared) {
                GameObject perfabObj = Actor.GetEquipPerfabObject(name, Actor.EquipEnum.Weapon, SelectCharacterType);

                if (perfabObj) {
                    Equipment comp = perfabObj.GetComponent<Equipment>();
                    if (comp) {
                        // The fractional part of m_attackPower is dropped by the int cast.
                        if (name.Contains("_A_") && type == Global.WeaponType.Weapon_1) {
                            return (int)comp.m_attackPower;
                        } else if (name.Contains("_B_") && type == Global.WeaponType.Weapon_2) {
                            return (int)comp.m_attackPower;
                        }

                    }

                }
            }
        }
        return 0;
    }


    /// <summary>
    /// Returns the HP of the first Equipped item in the Hat, Pants or Upper list of the selected
    /// character. Prepared items are not counted here, unlike the weapon lookup. Any other slot, or
    /// no match, gives 0.
    /// </summary>
    private int GetCharacterOutfitesHp(Actor.EquipEnum type) {
        List<string> datacasheArray = null;

        switch (type) {
            case Actor.EquipEnum.Hat:
                datacasheArray = DataCache.m_stringArmor[(int)SelectCharacterType, (int)Armor.Category.Hat];
                break;
            case Actor.EquipEnum.Pants:
                datacasheArray = DataCache.m_stringArmor[(int)SelectCharacterType, (int)Armor.Category.Pants];
                break;
            case Actor.EquipEnum.Upper:
                datacasheArray = DataCache.m_stringArmor[(int)SelectCharacterType, (int)Armor.Category.Upper];
                break;
        }

        if (datacasheArray != null) {
            for (int i = 0; i < datacasheArray.Count; ++i) {
                string name = datacasheArray[i];
                PlayerInfo.EquipmentStatus status = DataCache.CurrentPlayerInfo.GetEquipStatus(name);
                if (status == PlayerInfo.EquipmentStatus.Equipped) {
                    GameObject perfabObj = Actor.GetEquipPerfabObject(name, type, SelectCharacterType);
                    if (perfabObj) {
                        Equipment comp = perfabObj.GetComponent<Equipment>();
                        if (comp) {
                            return (int)comp.m_hp;
                        }
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Finds the first Equipped or Prepared item name in the list for the slot. Trinkets come from
    /// one list shared by all characters. Weapons also need "_A_" for Weapon_1 or "_B_" for
    /// Weapon_2, and type is ignored for other slots.
    /// </summary>
    private string GetCharacterDatacasheCurEquipName(Actor.EquipEnum equipEnum, Global.WeaponType type) {
        List<string> datacasheArray = null;

        switch (equipEnum) {
            case Actor.EquipEnum.Hat:
                datacasheArray = DataCache.m_stringArmor[(int)SelectCharacterType, (int)Armor.Category.Hat];
                break;
            case Actor.EquipEnum.Trinket:
                datacasheArray = DataCache.m_stringTrinket;
                break;
            case Actor.EquipEnum.Pants:
                datacasheArray = DataCache.m_stringArmor[(int)SelectCharacterType, (int)Armor.Category.Pants];
                break;
            case Actor.EquipEnum.Upper:
                datacasheArray = DataCache.m_stringArmor[(int)SelectCharacterType, (int)Armor.Category.Upper];
                break;
            case Actor.EquipEnum.Weapon:
                datacasheArray = DataCache.m_stringWeapon[(int)SelectCharacterType];
                break;
            default:
                // Unsupported slots return string.Empty, while a supported slot with no match
                // returns null, so callers must handle both.
                return string.Empty;

        }

        for (int i = 0; i < datacasheArray.Count; ++i) {
            string name = datacasheArray[i];
            PlayerInfo.EquipmentStatus status = DataCache.CurrentPlayerInfo.GetEquipStatus(name);
            if (status == PlayerInfo.EquipmentStatus.Equipped || status == PlayerInfo.EquipmentStatus.Prepared) {
                if (equipEnum == Actor.EquipEnum.Weapon) {
                    if (name.Contains("_A_") && type == Global.WeaponType.Weapon_1) {
                        return name;
                    } else if (name.Contains("_B_") && type == Global.WeaponType.Weapon_2) {
                        return name;
                    }
                }
                else {
                    return name;
                }
            }
        }

        return null;
    }


    #endregion

    #region Tap Function

    /// <summary>
    /// Does nothing if Bank is already current. Otherwise it logs the tab event, marks Bank current
    /// and leaves the panel swap to UpdatePanelAniamtion. It does not close submenus itself, so
    /// callers that need that call HideSubMenu after it.
    /// </summary>
    private void TapBank() {
        if (m_curTap != TapState.BANK) {

            FlurryManager.LogEventWithPara("EnterShopTab", "Bank", "TabName");

            m_curTap = TapState.BANK;
            changeTapButtonColor(m_bankText);

            m_IsNeedPlayPanelAnim = true;

            // The five tab toggles are set so that only the chosen one is on.
            m_bankPanelTap.Value = true;
            m_skillsPanelTap.Value = false;
            m_weaponPanelTap.Value = false;
            m_outfitsPanelTap.Value = false;
            m_facilitiesPanelTap.Value = false;
        }

    }

    /// <summary>
    /// Same flow as TapBank, but open submenus are also closed before the panel animation is
    /// flagged.
    /// </summary>
    private void TapWeapon() {
        if (m_curTap != TapState.WEAPON) {

            FlurryManager.LogEventWithPara("EnterShopTab", "Weapon", "TabName");

            m_curTap = TapState.WEAPON;
            changeTapButtonColor(m_weaponText);
            HideSubMenu(SubMenuType.ALL);
            m_IsNeedPlayPanelAnim = true;

            m_bankPanelTap.Value = false;
            m_skillsPanelTap.Value = false;
            m_weaponPanelTap.Value = true;
            m_outfitsPanelTap.Value = false;
            m_facilitiesPanelTap.Value = false;
        }

    }

    private void TapOutFits() {
        if (m_curTap != TapState.OUTFITS) {

            FlurryManager.LogEventWithPara("EnterShopTab", "Outfit", "TabName");

            m_curTap = TapState.OUTFITS;
            changeTapButtonColor(m_outfitsText);
            HideSubMenu(SubMenuType.ALL);
            m_IsNeedPlayPanelAnim = true;

            m_bankPanelTap.Value = false;
            m_skillsPanelTap.Value = false;
            m_weaponPanelTap.Value = false;
            m_outfitsPanelTap.Value = true;
            m_facilitiesPanelTap.Value = false;
        }
    }

    /// <summary>
    /// Like TapBank, this tab switch leaves open submenus as they are.
    /// </summary>
    private void TapSkill() {
        if (m_curTap != TapState.SKILLS) {

            FlurryManager.LogEventWithPara("EnterShopTab", "Skill", "TabName");

            m_curTap = TapState.SKILLS;
            changeTapButtonColor(m_skillsText);
            m_IsNeedPlayPanelAnim = true;

            m_bankPanelTap.Value = false;
            m_skillsPanelTap.Value = true;
            m_weaponPanelTap.Value = false;
            m_outfitsPanelTap.Value = false;
            m_facilitiesPanelTap.Value = false;
        }
    }

    private void TapFacilites() {
        if (m_curTap != TapState.FACILITIES) {

            FlurryManager.LogEventWithPara("EnterShopTab", "Facilities", "TabName");

            m_curTap = TapState.FACILITIES;
            changeTapButtonColor(m_facilitiesText);
            HideSubMenu(SubMenuType.ALL);
            m_IsNeedPlayPanelAnim = true;

            m_bankPanelTap.Value = false;
            m_skillsPanelTap.Value = false;
            m_weaponPanelTap.Value = false;
            m_outfitsPanelTap.Value = false;
            m_facilitiesPanelTap.Value = true;
        }
    }

    //--------------------------------------------------------------------
    // 颜色设置

    // 当用户点击一个菜单按钮时，改变相应文字的颜色

    private void changeTapButtonColor(GameObject selectText) {

        // Entries that are null or have no SpriteText are skipped. The selected label turns
        // yellow, every other label turns blue, and labels already in the right colour are left
        // alone.
        for (int i = 0; i < m_buttonTapTextList.Count; i++) {
            GameObject go = m_buttonTapTextList[i];
            if (go) {
                SpriteText spriteText = go.GetComponent<SpriteText>();
                if (go && spriteText != null) {
                    if (go == selectText) {
                        if (spriteText.Color != MenuColorYellow) {
                            spriteText.Color = MenuColorYellow;      // 点击颜色
                            spriteText.Text = spriteText.Text;      // 更新文字,防止乱码
                        }
                    }
                    else {
                        if (spriteText.Color != MenuColorBlue) {
                            spriteText.Color = MenuColorBlue;            // 默认颜色
                            spriteText.Text = spriteText.Text;                  // 更新文字,防止乱码
                        }
                    }
                }
            }
        }
    }


    #endregion

    #region SubMenu Tap Function

    private void TapCharacterLevelUpButton() {
        ShowCharacterLevelUpMenu();
    }

    /// <summary>
    /// TapBank switches tabs first, then every submenu is closed.
    /// </summary>
    private void HideCharacterSubMenuAndGoToBank() {
        TapBank();
        HideSubMenu(SubMenuType.ALL);
    }

    private void HideWeaponPreviewSubMenuAndGoToBank() {
        TapBank();
        HideSubMenu(SubMenuType.ALL);
    }

    #endregion

    #region Operator

    /// <summary>
    /// Fills and shows the character level-up submenu. It needs a selected character plus table
    /// rows for both the current and the next level. At the max level nothing is shown.
    /// </summary>
    private void ShowCharacterLevelUpMenu() {
        if (m_selectCharacter == null) {
            return;
        }

        UIScrollList scroll = m_SimpleLevelUpSubmenu.transform.FindChild("ScorllList").GetComponent<UIScrollList>();

        IUIListObject obj = scroll.GetItem(0);
        if (obj != null) {
            SpriteText theText = obj.gameObject.transform.GetComponent<SpriteText>();
            // The first list item gets a fixed text entry from the text table.
            theText.Text = DataTables.GetTextDataByID(184, LanguageType);
        }


        int curCharLevel = DataCache.CurrentPlayerInfo.m_charLevel[(int)SelectCharacterType];
        int nextCharLevel = curCharLevel + 1;
        int curCharHp = (int)m_selectCharacter.GetComponent<Actor>().GetActorAttr(Attribute.AttributeEnum.MaxHP);
        CharacterData theCurCharLevelData = DataTables.GetCharacterData(SelectCharacterType, curCharLevel);
        CharacterData theNextCharLevelData = DataTables.GetCharacterData(SelectCharacterType, nextCharLevel);
        if (theCurCharLevelData != null && theNextCharLevelData != null) {
            PlayShowSubMenuAnimation(m_SimpleLevelUpSubmenu);
            // The preview adds the table HP step to the actor's real max HP. For example, table HP
            // 100→130 with an actual max HP of 150 shows 150 → 180.
            int hpIncrese = (int)(theNextCharLevelData.m_hp - theCurCharLevelData.m_hp);
            int nextCharHp = curCharHp + hpIncrese;
            string title = DataTables.GetTextDataByID((int)TextDataEnum.HP, LanguageType);


            // Gunner gets one text entry for the level label and every other character gets
            // another.
            if (SelectCharacterType == Global.CharIndex.Gunner) {
                m_SimpleLevelUpSubmenuLvText.Text = DataTables.GetTextDataByID(92, LanguageType);
            }
            else {
                m_SimpleLevelUpSubmenuLvText.Text = DataTables.GetTextDataByID(91, LanguageType);
            }

            InitSimpleLevelUpSubmenu(nextCharLevel, title, curCharHp, nextCharHp, theNextCharLevelData.m_cost);
            // Records that the open upgrade submenu is for a character level, not another upgrade
            // type.
            m_curSelectUpgradeType = UpgradeType.CHARACTER_LEVEL;

            scroll.RepositionItems();
            scroll.ScrollToItem(0, 0);
        }
    }

    /// <summary>
    /// Activates the level-up submenu and fills its HP row and cost. The upgrade button is enabled
    /// only when Gold covers the cost; otherwise the cost turns red and blinks.
    /// </summary>
    private void InitSimpleLevelUpSubmenu(int level, string title, int num1, int num2, int cost) {
        m_SimpleLevelUpSubmenu.SetActiveRecursively(true);
        processRecodeShow(m_SimpleLevelUpSubmenuRecode, title, num1, num2, false);

        m_SimpleLevelUpSubmenuMoneyText.Text = cost.ToString();

        PackedSprite lineUp = m_SimpleLevelUpSubmenu.transform.FindChild("LineUp").GetComponent<PackedSprite>();
        PackedSprite theTextBlack = m_SimpleLevelUpSubmenu.transform.FindChild("TextBlack").GetComponent<PackedSprite>();
        PackedSprite theBg = m_SimpleLevelUpSubmenu.transform.FindChild("BG").GetComponent<PackedSprite>();

       
        if (DataCache.CurrentPlayerInfo.Gold >= cost) {
            m_SimpleLevelUpSubmenuUpgradeButton.controlIsEnabled = true;
            m_SimpleLevelUpSubmenuMoneyText.SetColor(MenuColorWhite);
            m_SimpleLevelUpSubmenuUpgradeText.SetColor(MenuColorWhite);
            m_SimpleLevelUpSubmenuMoneyText.gameObject.animation.Play(Global.Animation_Static, PlayMode.StopAll);
        }
        else {
            m_SimpleLevelUpSubmenuUpgradeButton.controlIsEnabled = false;
            m_SimpleLevelUpSubmenuMoneyText.SetColor(MenuColorRed);
            m_SimpleLevelUpSubmenuUpgradeText.SetColor(MenuColorRed);
            m_SimpleLevelUpSubmenuMoneyText.gameObject.animation.Play(Global.Animation_Blink, PlayMode.StopAll);
        }


        EZScreenPlacement comp = m_SimpleLevelUpSubmenuUpgradeIcon.GetComponent<EZScreenPlacement>();
        int newWidth = (int)m_SimpleLevelUpSubmenuMoneyText.GetScreenWidth(m_SimpleLevelUpSubmenuMoneyText.Text);
        // Centres the coin icon on the cost text: a 60-wide cost shifts it by -30.
        comp.PositionOnScreen(-newWidth / 2, 0, 0);

        m_SimpleLevelUpSubmenuBgLight.Hide(true);
    }


    /// <summary>
    /// Stores the highlight sprite and its path for PlaySubMenuBgLightAnim, which must be called
    /// after this to animate it.
    /// </summary>
    private void SetCurSubLight(PackedSprite light, Vector3 startV, Vector3 endV) {
        m_CurSubMenuBgLight = light;
        m_CurSubMenuBgLightStartV = startV;
        m_CurSubMenuBgLightEndV = endV;
    }

    /// <summary>
    /// Lays out one comparison row. The up icon shows when num2 &gt; num1, the down icon when num2
    /// &lt; num1, and num2 is hidden when they are equal. The numbers are placed around the up
    /// icon's screen x.
    /// </summary>
    private void processRecodeShow(GameObject recode, string title, float num1, float num2, bool isPercent) {


        PackedSprite iconDown = recode.transform.FindChild("DOWN_ICON").GetComponent<PackedSprite>();
        EZScreenPlacement iconDownPlacement = recode.transform.FindChild("DOWN_ICON").GetComponent<EZScreenPlacement>();
        PackedSprite iconUp = recode.transform.FindChild("UP_ICON").GetComponent<PackedSprite>();
        EZScreenPlacement iconUpPlacement = recode.transform.FindChild("UP_ICON").GetComponent<EZScreenPlacement>();

        SpriteText titleText = recode.transform.FindChild("TITLE_TEXT").GetComponent<SpriteText>();
        EZScreenPlacement titleTextPlace = recode.transform.FindChild("TITLE_TEXT").GetComponent<EZScreenPlacement>();
        SpriteText num1Text = recode.transform.FindChild("Num1_TEXT").GetComponent<SpriteText>();
        EZScreenPlacement num1Place = recode.transform.FindChild("Num1_TEXT").GetComponent<EZScreenPlacement>();
        SpriteText num2Text = recode.transform.FindChild("Num2_TEXT").GetComponent<SpriteText>();
        EZScreenPlacement num2Place = recode.transform.FindChild("Num2_TEXT").GetComponent<EZScreenPlacement>();

        if (num2 > num1) {
            iconUp.Hide(false);
            iconDown.Hide(true);
            num2Text.Hide(false);
        }
        else if (num2 == num1) {
            iconUp.Hide(true);
            iconDown.Hide(true);
            num2Text.Hide(true);
        }
        else {
            iconUp.Hide(true);
            iconDown.Hide(false);
            num2Text.Hide(false);
        }


        // Percent values come in as fractions: 0.25 and 0.3 are shown as "25%" and "30%".
        if (isPercent) {
            num1 = num1 * 100;
            num2 = num2 * 100;
            num1Text.Text = num1 + "%";
            num2Text.Text = num2 + "%";
        }
        else {
            num1Text.Text = num1.ToString();
            num2Text.Text = num2.ToString();
        }
        titleText.Text = title;


        float iconWidth = iconUp.width;
        float num1Width = num1Text.TotalScreenWidth;
        float space1 = 10;
        float num2Width = num2Text.TotalScreenWidth;
        float space2 = 30;
        float titleWidth = titleText.TotalScreenWidth;
        float total = iconWidth + num1Width + space1 + num2Width + space2 + titleWidth;
        float centerX = iconUpPlacement.screenPos.x;
        // With the icon at x = 200 and 20 wide, num1 goes to 160 and num2 to 240. The title's x is
        // 200 minus num1's width minus 10.
        num1Place.PositionOnScreen(new Vector3(centerX - iconWidth * 2, num1Place.screenPos.y, num1Place.screenPos.z));
        num2Place.PositionOnScreen(new Vector3(centerX + iconWidth * 2, num2Place.screenPos.y, num2Place.screenPos.z));
        titleTextPlace.PositionOnScreen(new Vector3(centerX - num1Width - space1, titleTextPlace.screenPos.y, titleTextPlace.screenPos.z));
    }


    //--------------------------------------------

    private void UpdateSubMenuBgLigt() {
        // Hides the highlight once its position animation has set AnimatePositionFinish. This is
        // meant to be polled each frame after PlaySubMenuBgLightAnim.
        if (m_CurSubMenuBgLight) {
            if (m_CurSubMenuBgLight.AnimatePositionFinish) {
                m_CurSubMenuBgLight.Hide(true);
            }
        }
    }

    private void HideSimpleLevelUpMenu() {
        PlayHideSubMenuAnimation(m_SimpleLevelUpSubmenu);
    }

    /// <summary>
    /// Buys one character level with Gold. It reads the level from the Actor, not from DataCache.
    /// The level is raised only when SubGold succeeds. Then max HP is recalculated, the level data
    /// is copied into the player info and saved, the submenu closes and the spend is logged.
    /// </summary>
    private void procesCharacterLevelUp() {
        Actor actor = m_selectCharacter.GetComponent<Actor>();
        if (actor) {
            CharacterData theCurCharLevelData = DataTables.GetCharacterData(actor.m_characterType, actor.m_level);
            CharacterData theNextCharLevelData = DataTables.GetCharacterData(actor.m_characterType, actor.m_level + 1);
            if (theCurCharLevelData != null && theNextCharLevelData != null) {
                if (DataCache.CurrentPlayerInfo.Gold < theNextCharLevelData.m_cost) {
                    // When Gold is short, only a screen message is added and the submenu stays
                    // open.
                    ScreenInfo.AddInfo("You Have Not Enough SoftCurrency!");
                }
                else {
                    if (DataCache.CurrentPlayerInfo.SubGold(theNextCharLevelData.m_cost)) {
                        actor.m_level++;
                        actor.RecoutMaxHp();
                        //存储经验
                        DataCache.CurrentPlayerInfo.CopyLevelExp(actor.m_characterType);
                        DataCache.CurrentPlayerInfo.SaveLevelExp();
                        HideSimpleLevelUpMenu();

                        FlurryManager.LogEventWithPara("SpendCoins", string.Empty + theNextCharLevelData.m_cost, "CharacterLevelUp");
                    }
                }
            }
        }
    }

    public void ShowBankSubMenuBuy(int type) {

    }

    /// <summary>
    /// Shows the stored highlight and moves it linearly from its start to its end vector over 0.5
    /// seconds. PositionFinish is called when the move ends.
    /// </summary>
    private void PlaySubMenuBgLightAnim() {
        if (m_CurSubMenuBgLight != null) {
            m_CurSubMenuBgLight.Hide(false);
            AnimatePosition.Do(m_CurSubMenuBgLight.gameObject, EZAnimation.ANIM_MODE.FromTo, m_CurSubMenuBgLightStartV, m_CurSubMenuBgLightEndV,
                                                                                                    EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear),
                                                                                                    .5f, 0, null, m_CurSubMenuBgLight.PositionFinish);


            // The finish flag is cleared after the move starts, so UpdateSubMenuBgLigt keeps the
            // highlight visible until PositionFinish runs.
            m_CurSubMenuBgLight.AnimatePositionFinish = false;
        }
    }

    private void HideBankSubMenuBuy() {
        m_curSelectBankButtonType = BankButtonType.NONE;
    }

    /// <summary>
    /// Opening the exchange submenu always starts from zero on both sides and hides its highlight.
    /// </summary>
    public void ShowBankSubMenuExchange() {
        m_bankExchangeSubMenuLeftNum.Text = "0";
        m_bankExchangeSubMenuRightNum.Text = "0";
        m_bankExchangeNum = 0;
        m_bankExchangeSubMenuBgLight.Hide(true);
        PlayShowSubMenuAnimation(m_bankExchangeSubMenu);
        m_bankExchangeSubMenu.SetActiveRecursively(true);
    }

    public void HideBankSubMenuExchange() {
        PlayHideSubMenuAnimation(m_bankExchangeSubMenu);
    }

    /// <summary>
    /// Adds one unit and clamps it to MAX_EXCHANGE_NUM and then to the current Silicon balance.
    /// With Silicon 3, repeated taps stop at 3. The right label shows the amount times
    /// HARD_TO_SOFT_RATE.
    /// </summary>
    public void AddExchangeNum() {

        m_bankExchangeNum++;
        if (m_bankExchangeNum > MAX_EXCHANGE_NUM) {
            m_bankExchangeNum = MAX_EXCHANGE_NUM;
        }

        if (m_bankExchangeNum > DataCache.CurrentPlayerInfo.Silicon) {
            m_bankExchangeNum = DataCache.CurrentPlayerInfo.Silicon;
        }

        m_bankExchangeSubMenuLeftNum.Text = m_bankExchangeNum.ToString();
        m_bankExchangeSubMenuRightNum.Text = (m_bankExchangeNum * HARD_TO_SOFT_RATE).ToString();
    }

    /// <summary>
    /// Removes one unit with a floor of 0 and updates both labels the same way.
    /// </summary>
    public void SubExchangeNum() {

        m_bankExchangeNum--;
        if (m_bankExchangeNum < 0) {
            m_bankExchangeNum = 0;
        }

        m_bankExchangeSubMenuLeftNum.Text = m_bankExchangeNum.ToString();
        m_bankExchangeSubMenuRightNum.Text = (m_bankExchangeNum * HARD_TO_SOFT_RATE).ToString();
    }


    /// <summary>
    /// The amount is checked against the balance again here, because Silicon may have changed since
    /// it was chosen. Gold is added only after SubSilicon succeeds. The labels are then refreshed,
    /// the submenu closes and the spend is logged.
    /// </summary>
    public void ExchangeHardToSoft() {
        if (m_bankExchangeNum <= DataCache.CurrentPlayerInfo.Silicon) {
            if (DataCache.CurrentPlayerInfo.SubSilicon(m_bankExchangeNum)) {
                DataCache.CurrentPlayerInfo.AddGold(m_bankExchangeNum * HARD_TO_SOFT_RATE);
                UpdateText();
                HideBankSubMenuExchange();
                FlurryManager.LogEventWithPara("SpendGems", string.Empty + m_bankExchangeNum, "ExchangeSoft");
            }
        }
    }

    #endregion

 
 
}
