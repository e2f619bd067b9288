/*
 * Runs the shop's purchase flows: bank taps turn into store purchases on mobile, store prices are
 * copied onto bank items, and loading and result panels wrap a purchase while input is locked. It
 * also shows weapon level-up menus that spend gold, plus weapon and outfit previews that dress the
 * selected character and its copy and then buy with hard currency (Silicon) or soft currency
 * (Gold). Show methods store the state that later calls read: m_curSelectUpgradeType for
 * PorcessUpgrade, m_curPreviewWeaponName for BuyWeapon, and m_curPreviewOutfitsName and
 * m_curEquipOutfitsName for BuyOutfites and HideOutfitesSubmenu. Because of this, a Show call must
 * come before its Buy or process call.
 */
using UnityEngine;
using StriveEnums;

public partial class UIShop : MonoBehaviour {

	/// <summary>
	/// The int is cast to BankButtonType for the NONE and EXCHANGE checks, but it also serves as an
	/// index into m_bankList, and the product comes from that item's own m_type. Example: type 2 on
	/// Android with six items reads m_bankList[2]; if its m_type is HARD_3, showWiGameBuyItem sends
	/// "hard_3".
	/// </summary>
	public void TapBankButton(int type) {
		FlurryManager.LogEventWithPara( "TapBankButton", ( (BankButtonType) type ).ToString(), "BankButton" );
		
		// NONE only records the selection; the analytics event above has already been logged.
		if ((BankButtonType)type == BankButtonType.NONE) {
			m_curSelectBankButtonType = (BankButtonType)type;
			return;
		}
		else if ((BankButtonType)type == BankButtonType.EXCHANGE) {
			// EXCHANGE opens the exchange submenu in place of a store purchase.
			ShowBankSubMenuExchange();
			m_curSelectBankButtonType = (BankButtonType)type;
			return;
		}
		
		// Store purchases run only on the Android and iPhone players.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			// An out-of-range index starts no purchase, but the selection is still recorded at the
			// end of the method.
			if(type >= 0 && type < m_bankList.Length) {
				// Bank items whose type is neither HARD_n nor SOFT_n start no purchase.
				switch(m_bankList[type].m_type) {
				case BankButtonType.HARD_1:
				case BankButtonType.HARD_2:
				case BankButtonType.HARD_3:
				case BankButtonType.HARD_4:
				case BankButtonType.HARD_5:
				case BankButtonType.HARD_6:	
					showWiGameBuyItem(m_bankList[type].m_type);					
					break;
				case BankButtonType.SOFT_1:
				case BankButtonType.SOFT_2:
				case BankButtonType.SOFT_3:
				case BankButtonType.SOFT_4:
				case BankButtonType.SOFT_5:
				case BankButtonType.SOFT_6:
					showWiGameBuyItem(m_bankList[type].m_type);					
					break;
				}
			}
		}
		else {
			// On other platforms the failure result panel is shown in place of a purchase.
			ShowBuyResult(false, DataTables.GetTextDataByID(57, LanguageType));
		}
		// The selection is recorded even after a purchase request has been sent.
		m_curSelectBankButtonType = (BankButtonType)type;
	}
	/// <summary>
	/// Maps each HARD_n or SOFT_n value to the product id "hard_n" or "soft_n" with a quantity of
	/// 1; any other value sends nothing.
	/// </summary>
	public void showWiGameBuyItem(BankButtonType type){
		switch (type) {
			case BankButtonType.HARD_1:
				WiGameWrapper.BuyItem("hard_1", 1);		
			break;
			case BankButtonType.HARD_2:
				WiGameWrapper.BuyItem("hard_2", 1);		
			break;
			case BankButtonType.HARD_3:
				WiGameWrapper.BuyItem("hard_3", 1);		
			break;
			case BankButtonType.HARD_4:
				WiGameWrapper.BuyItem("hard_4", 1);		
			break;
			case BankButtonType.HARD_5:
				WiGameWrapper.BuyItem("hard_5", 1);		
			break;
			case BankButtonType.HARD_6:
				WiGameWrapper.BuyItem("hard_6", 1);		
			break;
			case BankButtonType.SOFT_1:
				WiGameWrapper.BuyItem("soft_1", 1);		
			break;
			case BankButtonType.SOFT_2:
				WiGameWrapper.BuyItem("soft_2", 1);		
			break;
			case BankButtonType.SOFT_3:
				WiGameWrapper.BuyItem("soft_3", 1);		
			break;
			case BankButtonType.SOFT_4:
				WiGameWrapper.BuyItem("soft_4", 1);		
			break;
			case BankButtonType.SOFT_5:
				WiGameWrapper.BuyItem("soft_5", 1);		
			break;
			case BankButtonType.SOFT_6:
				WiGameWrapper.BuyItem("soft_6", 1);		
			break;
		}	
	}
	
	/// <summary>
	/// Runs only on Android. Each HARD item matches when producttype equals PurchaseManager.Gem,
	/// and each SOFT item when it equals PurchaseManager.Coin, as long as number equals the item's
	/// m_num. Example: Gem with number 100 sets the price string on every HARD item whose m_num is
	/// 100. UpdateNewPrice runs once after the loop.
	/// </summary>
	public void RefreshPrice(string producttype, int number, string price) {
		if (Application.platform == RuntimePlatform.Android) {
			foreach(var item in m_bankList) {
				switch(item.m_type) {
				case BankButtonType.HARD_1:
				case BankButtonType.HARD_2:
				case BankButtonType.HARD_3:
				case BankButtonType.HARD_4:
				case BankButtonType.HARD_5:
				case BankButtonType.HARD_6:
					// A number that matches no item leaves every price unchanged.
					if(producttype == PurchaseManager.Gem && number == item.m_num)
					{
						item.m_price = price;
					}					
					break;
				case BankButtonType.SOFT_1:
				case BankButtonType.SOFT_2:
				case BankButtonType.SOFT_3:
				case BankButtonType.SOFT_4:
				case BankButtonType.SOFT_5:
				case BankButtonType.SOFT_6:
					if(producttype == PurchaseManager.Coin && number == item.m_num)
					{
						item.m_price = price;
					}						
					break;
				}
			}
			
			UpdateNewPrice();
		}
	}
	
    /// <summary>
    /// Locks UI input while the loading panel is up, so taps can't reach the shop mid-purchase;
    /// HideConnectingIAP undoes both the lock and the panel.
    /// </summary>
    public void ShowConnectingIAP() {
		// If there is no UIManager instance, the loading panel still shows but input is not
		// locked.
		if (UIManager.instance) {
			UIManager.instance.LockInput();
		}
		PlayShowSubMenuAnimation(m_bankLoading);
		m_bankLoading.SetActiveRecursively(true);
	}
	
	public void HideConnectingIAP() {
		if (UIManager.instance) {
			UIManager.instance.UnlockInput();
		}
		m_bankLoading.SetActiveRecursively(false);
	}
	
	public void ShowBuyResult(bool value, string text) {
		// Hiding the loading panel first also unlocks input before the result appears.
		HideConnectingIAP();
		PlayShowSubMenuAnimation(m_IapReslut);
		m_IapReslut.SetActiveRecursively(true);
		string str = string.Empty;
		// The result message comes from text entry 194 when value is true and 195 when it is
		// false.
		if (value) {
			str = DataTables.GetTextDataByID(194, LanguageType);
		}
		else {
			str = DataTables.GetTextDataByID(195, LanguageType);
		}
		
		m_IapReslut.transform.FindChild("ResultStr").GetComponent<SpriteText>().Text = str;
		UpdateText();
	}
	
	public void HideBuyResult() {
		m_IapReslut.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Each submenu is hidden in turn. The weapon and outfit preview hides act only while their
	/// panel is active, and they put the character's real equipment back.
	/// </summary>
	public void HideSubMenu(SubMenuType type) {
		HideBankSubMenuBuy();
		HideSimpleLevelUpMenu();
		HideBankSubMenuExchange();
		HideWeaponPreview();
		HideOutfitesSubmenu();
		
		HideFacilitiesUpgrade();
		HideSkillUpdrade();
	}
	
	/// <summary>
	/// Shows the attack range from the current weapon level to the next. Each level's m_atkPow is
	/// added to the slot base from GetCharacterWeaponAtk. Example: current 40, next 55, base 10
	/// shows 50 to 65 at nextData.m_cost. It also records WEAPONA or WEAPONB so PorcessUpgrade
	/// knows what to level.
	/// </summary>
	public void ShowWeaponLevelUp( Global.WeaponType weaponType ) {
		if (null == m_selectCharacter) {
			return;
		}
		
		SpriteText propertyAText = null;
		// The first list item carries the property label; if there is no item, the label is
		// skipped.
		UIScrollList upScroll = m_SimpleLevelUpSubmenu.transform.FindChild("ScorllList").GetComponent<UIScrollList>();
		IUIListObject obj = upScroll.GetItem(0);
		if (null != obj) {
			propertyAText = obj.gameObject.transform.GetComponent<SpriteText>();
		}
		
		int currentLevel = DataCache.CurrentPlayerInfo.GetWeaponLevel(SelectCharacterType, weaponType);
		int nextLevel = currentLevel + 1;
		
		int minAtk = 0;
		int maxAtk = 0;
		WeaponData curData = DataTables.GetWeaponData(SelectCharacterType, weaponType, currentLevel);
		WeaponData nextData = DataTables.GetWeaponData(SelectCharacterType, weaponType, nextLevel);
		// When the table has no entry for the next level, nothing is shown and the upgrade type is
		// not changed.
		if (null != curData && null != nextData) {
			PlayShowSubMenuAnimation(m_SimpleLevelUpSubmenu);
			
			minAtk = (int)curData.m_atkPow;
			maxAtk = (int)nextData.m_atkPow;
			
			int baseAtk = this.GetCharacterWeaponAtk(weaponType);
			minAtk += baseAtk;
			maxAtk += baseAtk;
			
			
			InitSimpleLevelUpSubmenu(nextLevel, DataTables.GetTextDataByID((int)TextDataEnum.ATTACK, LanguageType),
					minAtk, maxAtk, nextData.m_cost);
			// The level caption and property label depend on the slot, and the label also differs
			// for the Gunner character.
			if (weaponType == Global.WeaponType.Weapon_1) {
				m_SimpleLevelUpSubmenuLvText.Text = DataTables.GetTextDataByID(251, LanguageType);
				m_curSelectUpgradeType = UpgradeType.WEAPONA;
				 
				if (null != propertyAText) {
					if (SelectCharacterType == Global.CharIndex.Gunner) {
						propertyAText.Text = DataTables.GetTextDataByID(185 , LanguageType);
					}						
					else {
						propertyAText.Text = DataTables.GetTextDataByID(187 , LanguageType);
					}
				}
			}
			else {
				m_SimpleLevelUpSubmenuLvText.Text = DataTables.GetTextDataByID(252, LanguageType);
				m_curSelectUpgradeType = UpgradeType.WEAPONB;
				if (null != propertyAText) {
					if (SelectCharacterType == Global.CharIndex.Gunner) {
						propertyAText.Text = DataTables.GetTextDataByID(186 , LanguageType);
					}						
					else {
						propertyAText.Text = DataTables.GetTextDataByID(188 , LanguageType);
					}
				}
			}
			
			// Items are repositioned after the label text changes, and the list is scrolled back
			// to the first item.
			upScroll.RepositionItems();
			upScroll.ScrollToItem(0, 0);
		}
	}
	
	public void ShowWeaponALevelUp() {
		this.ShowWeaponLevelUp(Global.WeaponType.Weapon_1);
	}
	
	public void ShowWeaponBLevelUp() {
		this.ShowWeaponLevelUp(Global.WeaponType.Weapon_2);
	}
	
	/// <summary>
	/// Dispatches on the upgrade type stored by the last Show call. Any other value only refreshes
	/// the text.
	/// </summary>
	public void PorcessUpgrade() {
		switch (m_curSelectUpgradeType) {
			case UpgradeType.CHARACTER_LEVEL:
			{
				this.procesCharacterLevelUp();
			}
			break;
			
			case UpgradeType.WEAPONA:
			{
				this.processWeaponLevelUp(Global.WeaponType.Weapon_1);
			}
			break;
			
			case UpgradeType.WEAPONB:
			{
				this.processWeaponLevelUp(Global.WeaponType.Weapon_2);
			}
			break;
		}
		
		UpdateText();
	}
	
	/// <summary>
	/// Reads the levels again from the data cache instead of reusing the menu's values, then spends
	/// gold and levels the weapon up. On failure nothing changes and the menu stays open.
	/// </summary>
	public void processWeaponLevelUp(Global.WeaponType weaponType) {
		int currentLevel	=	DataCache.CurrentPlayerInfo.GetWeaponLevel(SelectCharacterType, weaponType);
		int nextLevel = currentLevel + 1;
		
		WeaponData curData = DataTables.GetWeaponData(SelectCharacterType, weaponType, currentLevel);
		WeaponData nextData = DataTables.GetWeaponData(SelectCharacterType, weaponType, nextLevel);

		// The conditions short-circuit, so SubGold is called, and gold deducted, only after both
		// data entries exist and the balance covers the cost.
		if (null != curData && null != nextData &&
			DataCache.CurrentPlayerInfo.Gold >= nextData.m_cost &&
			DataCache.CurrentPlayerInfo.SubGold(nextData.m_cost)) {
			DataCache.CurrentPlayerInfo.LevelUpWeaponLevel(SelectCharacterType, weaponType);
			
			HideSimpleLevelUpMenu();
			UpdateText();	
			// The cost is logged as a string with the analytics event.
			FlurryManager.LogEventWithPara( "SpendCoins", "" + nextData.m_cost, "WeaponLevelUp");
		}
	}
	
	/// <summary>
	/// Opens the weapon preview and stores m_curPreviewWeaponName for BuyWeapon. It prices the
	/// weapon, checks whether it is affordable, and swaps the weapon onto the character and its
	/// copy. It then computes the attack range and starts the copy attacking in the preview camera.
	/// </summary>
	public void ShowWeaponPreview(string WeaponName) {
		PlayerInfo.EquipmentStatus status = DataCache.CurrentPlayerInfo.GetEquipStatus(WeaponName);
		PlayShowSubMenuAnimation(m_weaponPrevieSubmenu);
		
		FlurryManager.LogEventWithPara( "PreviewWeapon", WeaponName, "WeaponName");
		
		m_curPreviewWeaponName = WeaponName;
		m_weaponPrevieSubmenu.SetActiveRecursively(true);
		
		SimpleSprite viewScreenSprite = m_weaponPrevieSubmenu.transform.FindChild("ViewScreen").GetComponent<SimpleSprite>();
		PackedSprite bankSprite = m_weaponPrevieSubmenu.transform.FindChild("BG").GetComponent<PackedSprite>();
		SpriteText previewText = m_weaponPrevieSubmenu.transform.FindChild("PerviewText").GetComponent<SpriteText>();
		previewText.Text = DataTables.GetTextDataByID(16, LanguageType);
		// The target view size is the BG width minus 20 and 52% of the BG height. Example: a
		// 300x200 BG gives 280x104, and a different current size triggers the truncate.
		int screenWidth = (int)(bankSprite.width - 20);
		int screenHeight = (int)(bankSprite.height * 0.52f);
		if (viewScreenSprite.width != screenWidth || viewScreenSprite.height != screenHeight) {
			viewScreenSprite.TruncateTopAndButton(0.9f);
		}
		
		UIButton infoButton = m_weaponPrevieSubmenu.transform.FindChild("BankButton").GetComponent<UIButton>();
		SpriteText infoText = infoButton.transform.FindChild("BankText").GetComponent<SpriteText>();
	
		UIButton buyButton = m_weaponPrevieSubmenu.transform.FindChild("BuyAndEquipButton").GetComponent<UIButton>();
		SpriteText buyNumText = buyButton.transform.FindChild("MoneyNumText").GetComponent<SpriteText>();
		PackedSprite buyNumIcon = buyButton.transform.FindChild("MoneyIcon").GetComponent<PackedSprite>();
		PackedSprite buyNumIcon1 = buyButton.transform.FindChild("HardMoneyIcon").GetComponent<PackedSprite>();
		
		
		SpriteText equipedText = m_weaponPrevieSubmenu.transform.FindChild("EquipedText").GetComponent<SpriteText>();
		equipedText.Text = DataTables.GetTextDataByID(14, LanguageType);
		
		
		SpriteText equipAndBuyTest = buyButton.transform.FindChild("BuyText").GetComponent<SpriteText>();
		
		GameObject recoder = m_weaponPrevieSubmenu.transform.FindChild("Recoder").gameObject;
		
		SpriteText weaponName = m_weaponPrevieSubmenu.transform.FindChild("WeaponName").GetComponent<SpriteText>();
		GameObject equipPerbaf = Actor.GetEquipPerfabObject(WeaponName, Actor.EquipEnum.Weapon, SelectCharacterType);
		Equipment equip = equipPerbaf.GetComponent<Equipment>();
		weaponName.Text = DataTables.GetTextDataByID(equip.m_nameTextId, LanguageType);
		
		equipAndBuyTest.Text = DataTables.GetTextDataByID(47, LanguageType);
		infoText.Text = DataTables.GetTextDataByID((int)TextDataEnum.BACK, LanguageType) + '\n' +DataTables.GetTextDataByID((int)TextDataEnum.REFUND, LanguageType);
		bool buyResult = false;
		// A hard price takes precedence over a soft one. If both are zero, the number text is left
		// as it was and the buy button stays disabled.
		if (equip.m_hardCurrency > 0) {
			buyNumText.Text = equip.m_hardCurrency.ToString();
			buyNumIcon.Hide(true);
			buyNumIcon1.Hide(false);
			
			if (DataCache.CurrentPlayerInfo.Silicon >= equip.m_hardCurrency) {
				buyResult = true;
			}			
		}
		else if (equip.m_softCurrency > 0) {
			buyNumText.Text = equip.m_softCurrency.ToString();
			buyNumIcon.Hide(false);
			buyNumIcon1.Hide(true);
			
			if (DataCache.CurrentPlayerInfo.Gold >= equip.m_softCurrency) {
				buyResult = true;
			}
		}
		
		// Both icons are shifted left by half the price text's width, using integer division.
		// Example: text 41 wide gives an offset of -20.
		int screenWidth1 = (int)buyNumText.GetScreenWidth(buyNumText.Text);
		buyNumIcon1.GetComponent<EZScreenPlacement>().PositionOnScreen(-screenWidth1 / 2, 0, 0);
		buyNumIcon.GetComponent<EZScreenPlacement>().PositionOnScreen(-screenWidth1 / 2, 0, 0);
		
		// An affordable price shows in white and static with the button enabled; otherwise it is
		// red and blinking and the button is disabled.
		if (buyResult) {
			buyButton.controlIsEnabled = true;
			buyNumText.SetColor(UIShop.MenuColorWhite);
			buyNumText.gameObject.animation.Play(Global.Animation_Static, PlayMode.StopSameLayer);
			equipAndBuyTest.SetColor(UIShop.MenuColorWhite);
		}
		else {
			buyButton.controlIsEnabled = false;
			buyNumText.SetColor(UIShop.MenuColorRed);
			equipAndBuyTest.SetColor(UIShop.MenuColorRed);
			buyNumText.gameObject.animation.Play(Global.Animation_Blink, PlayMode.StopSameLayer);
		}
		
		// Equipped or Prepared weapons show the equipped label in place of the buy and back
		// buttons.
		if (status == PlayerInfo.EquipmentStatus.Equipped ||
			status == PlayerInfo.EquipmentStatus.Prepared) {
			buyButton.gameObject.SetActiveRecursively(false);
			infoButton.gameObject.SetActiveRecursively(false);
			equipedText.gameObject.SetActiveRecursively(true);
		}
		else {
			buyButton.gameObject.SetActiveRecursively(true);
			infoButton.gameObject.SetActiveRecursively(true);
			equipedText.gameObject.SetActiveRecursively(false);
		}

		// The previewed weapon goes on both the copy and the main character with the false flag.
		// HideWeaponPreview later restores only the main character.
		m_selectCharacterCopy.GetComponent<Actor>().ChangeEquip(WeaponName, Actor.EquipEnum.Weapon, false);
		m_selectCharacter.GetComponent<Actor>().ChangeEquip(WeaponName, Actor.EquipEnum.Weapon, false);		
		
		int minAtk = 0;
		int maxAtk = 0;
		int	levelAtk1	=	DataCache.CurrentPlayerInfo.GetWeaponLevel(SelectCharacterType, Global.WeaponType.Weapon_1);
		int levelAtk2	=	DataCache.CurrentPlayerInfo.GetWeaponLevel(SelectCharacterType, Global.WeaponType.Weapon_2);
		int atk1 = (int)DataTables.GetWeaponData(SelectCharacterType, Global.WeaponType.Weapon_1, levelAtk1).m_atkPow;
		int atk2 = (int)DataTables.GetWeaponData(SelectCharacterType, Global.WeaponType.Weapon_2, levelAtk2).m_atkPow;
		// The maximum is the previewed weapon's m_attackPower plus the slot's level attack. The
		// minimum is the slot base plus the same level attack. Example: an "_A_" name with base
		// 30, atk1 12 and preview power 50 shows 42 to 62.
		maxAtk = (int)equip.m_attackPower;
		
		// Names containing "_A_" count as slot Weapon_1 and all others as Weapon_2.
		// m_weaponPrevieType keeps this choice for HideWeaponPreview.
		if (WeaponName.Contains("_A_")) {
			minAtk = GetCharacterWeaponAtk(Global.WeaponType.Weapon_1);
			minAtk += atk1;
			maxAtk += atk1;
			m_weaponPrevieType = Global.WeaponType.Weapon_1;
		}
		else {
			minAtk = GetCharacterWeaponAtk(Global.WeaponType.Weapon_2);
			minAtk += atk2;
			maxAtk += atk2;	
			m_weaponPrevieType = Global.WeaponType.Weapon_2;
		}
		
		this.processRecodeShow(recoder, DataTables.GetTextDataByID((int)TextDataEnum.ATTACK, LanguageType),
				minAtk, maxAtk, false);

		m_weaponPrevieSubMenuBgLight.Hide( true );
		
		// Enabling the copy's AI and m_isNeedAttack lets it attack inside the view screen camera;
		// HideWeaponPreview turns both off again.
		m_selectCharacterCopy.GetComponent<Actor>().PreviewAttackCoolDown();
		m_selectCharacterCopy.GetComponent<BaseCharacterAi>().enabled = true;
		m_isNeedAttack	=	true;
		m_ViewScrennCamara.enabled	=	true;
	}
	
	/// <summary>
	/// Acts only while the preview is active. It stops the copy, puts the slot's currently equipped
	/// weapon back on the main character, and disables the preview camera. An empty equipped name
	/// leaves the previewed weapon on.
	/// </summary>
	private void HideWeaponPreview() {
		if (m_weaponPrevieSubmenu.active) {
			m_isNeedAttack	=	false;
			m_selectCharacterCopy.GetComponent<BaseCharacterAi>().enabled = false;

			string curEquipWeaponName = this.GetCharacterDatacasheCurEquipName(Actor.EquipEnum.Weapon, m_weaponPrevieType);
			if (curEquipWeaponName != null && curEquipWeaponName != string.Empty) {
				m_selectCharacter.GetComponent<Actor>().ChangeEquip(curEquipWeaponName, Actor.EquipEnum.Weapon, false);
			}			
			PlayHideSubMenuAnimation( m_weaponPrevieSubmenu );
			m_ViewScrennCamara.enabled	=	false;
		}
	}
	
	/// <summary>
	/// Buys m_curPreviewWeaponName, the weapon stored by the last ShowWeaponPreview. The hard price
	/// is checked before the soft one, and the weapon is marked Equipped only if the subtraction
	/// succeeds. As long as the prefab exists, the preview closes and the list refreshes whether or
	/// not payment went through.
	/// </summary>
	private void BuyWeapon() {
		GameObject equipPerbaf = Actor.GetEquipPerfabObject(m_curPreviewWeaponName, Actor.EquipEnum.Weapon, SelectCharacterType);
		if (equipPerbaf) {
			Equipment equip = equipPerbaf.GetComponent<Equipment>();
			if (equip) {
				
				if (equip.m_hardCurrency > 0) {
					if (DataCache.CurrentPlayerInfo.SubSilicon(equip.m_hardCurrency)) {
						DataCache.CurrentPlayerInfo.SetWeaponStatus(SelectCharacterType, m_curPreviewWeaponName, PlayerInfo.EquipmentStatus.Equipped);	
						FlurryManager.LogEventWithPara( "SpendGems", "" + equip.m_hardCurrency, "BuyWeapon");
					}
				}
				else if (equip.m_softCurrency > 0) {
					if (DataCache.CurrentPlayerInfo.SubGold(equip.m_softCurrency)) {
						DataCache.CurrentPlayerInfo.SetWeaponStatus(SelectCharacterType, m_curPreviewWeaponName, PlayerInfo.EquipmentStatus.Equipped);
						FlurryManager.LogEventWithPara( "SpendCoins", "" + equip.m_softCurrency, "BuyWeapon");
					}
				}
				
			}
			HideWeaponPreview();
			UpdateWeaponList(m_curPreviewWeaponName);
			UpdateText();
		}
	}
	
	/// <summary>
	/// Names containing "_A_" use the upper scroll and all others the lower. Every item is
	/// refreshed by its StrParam, the list is repositioned, and the equip animation plays on the
	/// item whose StrParam matches.
	/// </summary>
	private void UpdateWeaponList(string WeaponName) {
		UIScrollList scrollList = null;
		if (WeaponName.Contains("_A_")) {
			scrollList = m_weaponUpScroll;
		}
		else {
			scrollList = m_weaponDownScroll;
		}

		if (scrollList != null) {
			GameObject go = null;
			for (int i = 0; i < scrollList.Count; ++i ) {
				UpdateEquipItem(scrollList.GetItem(i).gameObject,
						scrollList.GetItem(i).gameObject.GetComponent<UIListItemContainer>().StrParam);
				// If several items share the name, the last one wins; with no match, go stays null
				// and no animation plays.
				if (WeaponName == scrollList.GetItem(i).gameObject.GetComponent<UIListItemContainer>().StrParam) {
					go = scrollList.GetItem(i).gameObject;
				}
			}			
			
			scrollList.PositionItems();
			PlayEquipAnimation(go);
		}
	}
	
	/// <summary>
	/// Each animation starts only when present and idle, so repeated equips don't restart a running
	/// effect.
	/// </summary>
	private void PlayEquipAnimation(GameObject go) {
		if (go) {
			PackedSprite icon = go.transform.FindChild("EquipIcon").GetComponent<PackedSprite>();
			PackedSprite star = go.transform.FindChild("OwnEffect").GetComponent<PackedSprite>();
			
			Animation anim;
			anim = icon.GetComponent<Animation>();
			if ((null != anim) && !anim.isPlaying) {
				anim.Play("Equip anim Light");
			}
			anim = star.GetComponent<Animation>();
			if ((null != anim) && !anim.isPlaying) {
				anim.Play("Equip anim Star");
			}
		}
	}
	
	/// <summary>
	/// Hat and Upper share the upper outfit scroll and Pants use the lower one. Any other type
	/// leaves scrollList null, so nothing is refreshed.
	/// </summary>
	private void UpdateOutfitesList(string equipName) {
		UIScrollList scrollList = null;
		Actor.EquipEnum eType = GetEquipTypeWithName(equipName);
		switch(eType) {
			case Actor.EquipEnum.Hat:
			case Actor.EquipEnum.Upper:
			{
				scrollList = m_outfitsUpScroll;
			}
			break;
			
			case Actor.EquipEnum.Pants:
				scrollList = m_outfitsDownScroll;
			break;
		}
		
		if (scrollList != null) {
			GameObject go = null;
			for (int i = 0; i < scrollList.Count; ++i ) {
				UpdateEquipItem(scrollList.GetItem(i).gameObject,
						scrollList.GetItem(i).gameObject.GetComponent<UIListItemContainer>().StrParam);
				if (equipName == scrollList.GetItem(i).gameObject.GetComponent<UIListItemContainer>().StrParam) {
					go = scrollList.GetItem(i).gameObject;
				}
			}			
			
			scrollList.PositionItems();
			PlayEquipAnimation(go);
		}
	}
	
	/// <summary>
	/// The timer gates repeated equips: a call while m_equipWeaponfitsTime is above zero is
	/// ignored. A successful equip sets the timer to m_equipCoolDownTime and passes true to
	/// ChangeEquip, unlike the preview calls.
	/// </summary>
	private void EquipWeapon(string weaponName) {
		if (weaponName != null && weaponName != string.Empty && m_equipWeaponfitsTime <= 0.0f) {
			m_selectCharacter.GetComponent<Actor>().ChangeEquip(weaponName, Actor.EquipEnum.Weapon, true);
			UpdateWeaponList(weaponName);
			UpdateText();	
			m_equipWeaponfitsTime = m_equipCoolDownTime;		
		}
	}
	
	/// <summary>
	/// Opens the outfit preview when both the prefab and the selected character exist. It prices
	/// the outfit, shows the HP change, and stores both the currently equipped item and the
	/// previewed one so the hide and buy steps can restore or commit.
	/// </summary>
	private void ShowOutfitesSubMenu(string outfitesName) {
		FlurryManager.LogEventWithPara( "PreviewOutfit", outfitesName, "OutfitName");
		
		Actor.EquipEnum eType = GetEquipTypeWithName(outfitesName);
		GameObject equipPerbaf = Actor.GetEquipPerfabObject(outfitesName, eType, SelectCharacterType);
		if (equipPerbaf && m_selectCharacter) {
			Equipment equip = equipPerbaf.GetComponent<Equipment>();
			if (equip) {
				m_outfitesSubmenu.SetActiveRecursively(true);
				UIButton statusButton = m_outfitesSubmenu.transform.FindChild("BankButton").GetComponent<UIButton>();
				SpriteText statusText = statusButton.transform.FindChild("BankText").GetComponent<SpriteText>();
				statusText.Text = DataTables.GetTextDataByID((int)TextDataEnum.BACK, LanguageType) + '\n' +  DataTables.GetTextDataByID((int)TextDataEnum.REFUND, LanguageType);
				
				UIButton buyButton = m_outfitesSubmenu.transform.FindChild("BuyButton").GetComponent<UIButton>();
				 SpriteText buyButtonText = buyButton.transform.FindChild("BuyText").GetComponent<SpriteText>();
				buyButtonText.Text = DataTables.GetTextDataByID(47, LanguageType);
				PackedSprite buyNumIcon1 = buyButton.transform.FindChild("HardMoneyIcon").GetComponent<PackedSprite>();
				PackedSprite buyNumIcon = buyButton.transform.FindChild("MoneyIcon").GetComponent<PackedSprite>();
				SpriteText buyNumText = buyButton.transform.FindChild("MoneyNumText").GetComponent<SpriteText>();
				
				PackedSprite equipIcon = m_outfitesSubmenu.transform.FindChild("icon").GetComponent<PackedSprite>();
				GameObject recoder = m_outfitesSubmenu.transform.FindChild("Recoder").gameObject;
				
				bool buyResult = false;
				int currency = 0;
				// Here buyResult means the player cannot afford the item, the opposite of its
				// sense in ShowWeaponPreview. With no price at all, currency stays 0 and the
				// button is enabled.
				if (equip.m_hardCurrency > 0) {
					if (DataCache.CurrentPlayerInfo.Silicon < equip.m_hardCurrency) {
						buyResult = true;
					}
					
					currency = equip.m_hardCurrency;
					buyNumIcon.Hide(true);
					buyNumIcon1.Hide(false);
				}
				else if (equip.m_softCurrency > 0) {
					if (DataCache.CurrentPlayerInfo.Gold < equip.m_softCurrency) {
						buyResult = true;
					}
					
					currency = equip.m_softCurrency;
					buyNumIcon.Hide(false);
					buyNumIcon1.Hide(true);
				}
				buyNumText.Text = currency.ToString();
				int screenWidth = (int)buyNumText.GetScreenWidth(buyNumText.Text);
				buyNumIcon1.GetComponent<EZScreenPlacement>().PositionOnScreen(-screenWidth / 2, 0, 0);
				buyNumIcon.GetComponent<EZScreenPlacement>().PositionOnScreen(-screenWidth / 2, 0, 0);
				if (buyResult) {
					buyNumText.SetColor(MenuColorRed);
					buyNumText.gameObject.animation.Play(Global.Animation_Blink, PlayMode.StopSameLayer);
					buyButtonText.SetColor(MenuColorRed);
					buyButton.controlIsEnabled = false;
				}
				else {
					buyNumText.SetColor(MenuColorWhite);
					buyNumText.gameObject.animation.Play(Global.Animation_Static, PlayMode.StopSameLayer);
					buyButtonText.SetColor(MenuColorWhite);
					buyButton.controlIsEnabled = true;
				}
				
				// The icon copies its UVs from the child of m_outfitsCollect named by the
				// equipment's m_IconName.
				equipIcon.SetUVs(m_outfitsCollect.transform.FindChild(equip.m_IconName).GetComponent<PackedSprite>().GetUVs());
				
				int baseHp = this.GetCharacterOutfitesHp(eType);
				int outfitsHp = (int)equip.m_hp;
				int baseMaxHp = (int)m_selectCharacter.GetComponent<Actor>().GetActorAttr(Attribute.AttributeEnum.MaxHP);
				// The new maximum swaps the slot's current HP bonus for the outfit's. Example: max
				// 500, slot bonus 40 and outfit 70 show 500 to 530.
				int maxHp = baseMaxHp + (outfitsHp - baseHp);
				this.processRecodeShow(recoder, DataTables.GetTextDataByID((int)TextDataEnum.HP, LanguageType), baseMaxHp, maxHp, false);
				
				m_outfitesSubMenuBgLight.Hide( true );
				
				// The slot's equipped item is saved so HideOutfitesSubmenu can put it back;
				// Weapon_1 is passed as the weapon argument even for outfits.
				m_curEquipOutfitsName = GetCharacterDatacasheCurEquipName(eType, Global.WeaponType.Weapon_1);
				m_curPreviewOutfitsName = outfitesName;
				Actor selectActor = m_selectCharacter.GetComponent<Actor>();
				selectActor.ChangeEquip(outfitesName, eType, false);
				// The current weapon from the data cache is applied again after the outfit change,
				// as in each of the other outfit methods.
				selectActor.ChangeEquip(DataCache.CurrentPlayerInfo.GetCurrentWeapon(SelectCharacterType), Actor.EquipEnum.Weapon, false);
				PlayShowSubMenuAnimation(m_outfitesSubmenu);
			}
		}
	}

	/// <summary>
	/// Acts only while the panel is active. It re-applies m_curEquipOutfitsName, which after a
	/// successful purchase already holds the bought outfit.
	/// </summary>
	public void HideOutfitesSubmenu() {
		if (m_outfitesSubmenu.active) {
			Actor selectActor = m_selectCharacter.GetComponent<Actor>();
			selectActor.ChangeEquip(m_curEquipOutfitsName, GetEquipTypeWithName(m_curEquipOutfitsName), false);
			selectActor.ChangeEquip(DataCache.CurrentPlayerInfo.GetCurrentWeapon(SelectCharacterType), Actor.EquipEnum.Weapon, false);
			
			PlayHideSubMenuAnimation(m_outfitesSubmenu);
		}		
	}
	
	/// <summary>
	/// The equip type is mapped to an armor category, which stays Hat for any unlisted type. On
	/// successful payment the outfit is marked Equipped and becomes m_curEquipOutfitsName, so the
	/// hide below keeps it on. The list is refreshed and the copy is dressed too.
	/// </summary>
	private void BuyOutfites() {
		Actor.EquipEnum eType = GetEquipTypeWithName(m_curPreviewOutfitsName);
		Armor.Category armorType = Armor.Category.Hat;
		switch(eType) {
			case Actor.EquipEnum.Hat:
				armorType = Armor.Category.Hat;
			break;
			
			case Actor.EquipEnum.Upper:
				armorType = Armor.Category.Upper;
			break;
			
			case Actor.EquipEnum.Pants:
				armorType = Armor.Category.Pants;
			break;
		}
		GameObject equipPerbaf = Actor.GetEquipPerfabObject(m_curPreviewOutfitsName, 
				GetEquipTypeWithName(m_curPreviewOutfitsName), SelectCharacterType);
		if (equipPerbaf) {
			Equipment equip = equipPerbaf.GetComponent<Equipment>();
			if (equip) {
				
				if (equip.m_hardCurrency > 0) {
					if (DataCache.CurrentPlayerInfo.SubSilicon(equip.m_hardCurrency)) {
						DataCache.CurrentPlayerInfo.SetArmorStatus(SelectCharacterType, armorType, 
								m_curPreviewOutfitsName, PlayerInfo.EquipmentStatus.Equipped);	
						FlurryManager.LogEventWithPara( "SpendGems", "" + equip.m_hardCurrency, "BuyOutfits");
						m_curEquipOutfitsName = m_curPreviewOutfitsName;
						UpdateOutfitesList(m_curPreviewOutfitsName);
						if (m_selectCharacterCopy) {
							Actor SelectActor = m_selectCharacterCopy.GetComponent<Actor>();
							SelectActor.ChangeEquip(m_curPreviewOutfitsName, eType, false);
							SelectActor.ChangeEquip(DataCache.CurrentPlayerInfo.GetCurrentWeapon(SelectCharacterType), Actor.EquipEnum.Weapon, false);
						}
					}
				}
				else if (equip.m_softCurrency > 0) {
					if (DataCache.CurrentPlayerInfo.SubGold(equip.m_softCurrency)) {
						DataCache.CurrentPlayerInfo.SetArmorStatus(SelectCharacterType, armorType, 
								m_curPreviewOutfitsName, PlayerInfo.EquipmentStatus.Equipped);	
						if (m_selectCharacterCopy) {
							Actor SelectActor = m_selectCharacterCopy.GetComponent<Actor>();
							SelectActor.ChangeEquip(m_curPreviewOutfitsName, eType, false);
							SelectActor.ChangeEquip(DataCache.CurrentPlayerInfo.GetCurrentWeapon(SelectCharacterType), Actor.EquipEnum.Weapon, false);
						}
						
						m_curEquipOutfitsName = m_curPreviewOutfitsName;
						UpdateOutfitesList(m_curPreviewOutfitsName);
						FlurryManager.LogEventWithPara( "SpendCoins", "" + equip.m_softCurrency, "BuyOutfits");
					}
				}
				
			}
			
			// The hide runs even when payment failed, which puts the previously equipped outfit
			// back on.
			HideOutfitesSubmenu();
			UpdateText();
		}
	}
	
	/// <summary>
	/// Uses the same cooldown gate as EquipWeapon but with m_equipOutfitsTime. The main character
	/// equips with the true flag and the copy with false, and the current weapon is re-applied on
	/// each.
	/// </summary>
	private void EquipOutfites(string outfitesName) {
		if (outfitesName != null && outfitesName != string.Empty && m_equipOutfitsTime <= 0.0f) {
			Actor.EquipEnum eType = GetEquipTypeWithName(outfitesName);
			Actor selectActor = m_selectCharacter.GetComponent<Actor>();
			selectActor.ChangeEquip(outfitesName, eType, true);
			selectActor.ChangeEquip(DataCache.CurrentPlayerInfo.GetCurrentWeapon(SelectCharacterType), Actor.EquipEnum.Weapon, false);
			
			if (m_selectCharacterCopy) {
				selectActor = m_selectCharacterCopy.GetComponent<Actor>();
				selectActor.ChangeEquip(outfitesName, eType, false);
				selectActor.ChangeEquip(DataCache.CurrentPlayerInfo.GetCurrentWeapon(SelectCharacterType), Actor.EquipEnum.Weapon, false);
			}
			
			UpdateOutfitesList(outfitesName);
			UpdateText();
			m_equipOutfitsTime	=	m_equipCoolDownTime;			
		}
	}
	
}
