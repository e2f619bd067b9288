/*
 * Builds and drives the shop screen's panels. The init methods locate child widgets by path, cache
 * them in fields and fill them with localized text from DataTables, so later methods depend on
 * them having run first. InitPanels must precede InitBankPanel and DisActiveAll, because those use
 * the panel fields it sets. InitCharacterLevelUp must precede InitCharacter, which writes
 * m_CharacterHpText. InitCharacter sets m_selectCharacter, which UpdateCharacter reads each frame
 * without a null check. UpdatePanelGroup moves between panel groups as a small state machine that
 * waits for each animation to finish before starting the next.
 */
#undef SHOP_DEBUG_LEVEL
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public partial class UIShop : MonoBehaviour
{
	#region Bank Functions

	/// <summary>
	/// Fills m_bankList by array index and turns each typed entry into a button in the upper or
	/// lower scroll list. Index 0 is the exchange button. Indices 1–6 are the soft tiers, with
	/// amounts from CoinNumber[i - 1], so i = 3 gives SOFT_3 and CoinNumber[2]. Indices 8–13 are
	/// the hard tiers, with amounts from GemNumber[i - 8], so i = 9 gives HARD_2 and GemNumber[1].
	/// Any other index keeps the type a fresh BankStruct starts with.
	/// </summary>
	private void InitBankPanel()
	{
		// The icon collection stays hidden; it serves only as a source of sprite UVs for the
		// generated buttons.
		m_bankIconCollect.SetActiveRecursively(false);

		m_curSelectBankButtonType = BankButtonType.NONE;

		for (int i = 0; i < m_bankList.Length; ++i) {
			m_bankList[i] = new BankStruct();
			switch (i) {
			case 0:
				m_bankList[i].m_type = BankButtonType.EXCHANGE;
				m_bankList[i].m_iconName = "Exchange";
				m_bankList[i].m_num = 0;
				break;
			case 8:
				m_bankList[i].m_type = BankButtonType.HARD_1;
				m_bankList[i].m_iconName = "Hard_1";
				m_bankList[i].m_num = PurchaseManager.GemNumber[i - 8];
				break;
			case 9:
				m_bankList[i].m_type = BankButtonType.HARD_2;
				m_bankList[i].m_iconName = "Hard_2";
				m_bankList[i].m_num = PurchaseManager.GemNumber[i - 8];
				break;
			case 10:
				m_bankList[i].m_type = BankButtonType.HARD_3;
				m_bankList[i].m_iconName = "Hard_3";
				m_bankList[i].m_num = PurchaseManager.GemNumber[i - 8];
				break;
			case 11:
				m_bankList[i].m_type = BankButtonType.HARD_4;
				m_bankList[i].m_iconName = "Hard_4";
				m_bankList[i].m_num = PurchaseManager.GemNumber[i - 8];
				break;
			case 12:
				m_bankList[i].m_type = BankButtonType.HARD_5;
				m_bankList[i].m_iconName = "Hard_5";
				m_bankList[i].m_num = PurchaseManager.GemNumber[i - 8];
				break;
			case 13:
				m_bankList[i].m_type = BankButtonType.HARD_6;
				m_bankList[i].m_iconName = "Hard_6";
				m_bankList[i].m_num = PurchaseManager.GemNumber[i - 8];
				break;
			case 1:
				m_bankList[i].m_type = BankButtonType.SOFT_1;
				m_bankList[i].m_iconName = "Soft_1";
				m_bankList[i].m_num = PurchaseManager.CoinNumber[i - 1];
				break;
			case 2:
				m_bankList[i].m_type = BankButtonType.SOFT_2;
				m_bankList[i].m_iconName = "Soft_2";
				m_bankList[i].m_num = PurchaseManager.CoinNumber[i - 1];
				break;
			case 3:
				m_bankList[i].m_type = BankButtonType.SOFT_3;
				m_bankList[i].m_iconName = "Soft_3";
				m_bankList[i].m_num = PurchaseManager.CoinNumber[i - 1];
				break;
			case 4:
				m_bankList[i].m_type = BankButtonType.SOFT_4;
				m_bankList[i].m_iconName = "Soft_4";
				m_bankList[i].m_num = PurchaseManager.CoinNumber[i - 1];
				break;
			case 5:
				m_bankList[i].m_type = BankButtonType.SOFT_5;
				m_bankList[i].m_iconName = "Soft_5";
				m_bankList[i].m_num = PurchaseManager.CoinNumber[i - 1];
				break;
			case 6:
				m_bankList[i].m_type = BankButtonType.SOFT_6;
				m_bankList[i].m_iconName = "Soft_6";
				m_bankList[i].m_num = PurchaseManager.CoinNumber[i - 1];
				break;
			}
		}

		PackedSprite itemBgUp = m_BankPanelUp.transform.FindChild("ItemBG").GetComponent<PackedSprite>();
		PackedSprite itemBgDown = m_BankPanelDown.transform.FindChild("ItemBG").GetComponent<PackedSprite>();

		m_bankUpScroll = m_BankPanelUp.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
		m_bankDownScroll = m_BankPanelDown.transform.FindChild("ScrollList").GetComponent<UIScrollList>();

		for (int i = 0; i < m_bankList.Length; ++i) {
			// Entries left as NONE get no button object, so their m_bankButton stays unset;
			// UpdateNewPrice checks for that before touching them.
			if (m_bankList[i].m_type == BankButtonType.NONE) {
				continue;
			}
			m_bankList[i].m_bankButton = (GameObject)Instantiate(m_bankButtonPerfab);

			EZScreenPlacement screen = m_bankList[i].m_bankButton.GetComponent<EZScreenPlacement>();

			UIButton button = m_bankList[i].m_bankButton.transform.FindChild("Button").GetComponent<UIButton>();
			PackedSprite icon = m_bankList[i].m_bankButton.transform.FindChild("Icon").GetComponent<PackedSprite>();
			SpriteText buttonText = m_bankList[i].m_bankButton.transform.FindChild("ButtonText").GetComponent<SpriteText>();
			SpriteText numText = m_bankList[i].m_bankButton.transform.FindChild("NumText").GetComponent<SpriteText>();

			// The entry's icon name must match a child of the collection, otherwise FindChild
			// returns null and GetComponent throws. The UVs are copied so every button shares one
			// prefab but shows its own tier's art.
			PackedSprite collectIcon = m_bankIconCollect.transform.FindChild(m_bankList[i].m_iconName).GetComponent<PackedSprite>();
			icon.SetUVs(collectIcon.GetUVs());

			// The enum value rides on the button as an int, so one click handler can tell which
			// bank entry was pressed.
			button.ButtonParam = (int)m_bankList[i].m_type;

			if (m_bankList[i].m_type == BankButtonType.EXCHANGE) {
				buttonText.Text = DataTables.GetTextDataByID(9, LanguageType);
				numText.Text = string.Empty;
			}
			else if (m_bankList[i].m_type == BankButtonType.FREE) {
				buttonText.Text = DataTables.GetTextDataByID(10, LanguageType);
				numText.Text = DataTables.GetTextDataByID(12, LanguageType);
			}
			else {
				// Until a non-empty price has been stored, the label shows text 11 instead.
				// UpdateNewPrice later replaces it once a price arrives.
				if (m_bankList[i].m_price != null && m_bankList[i].m_price != string.Empty) {
					buttonText.Text = m_bankList[i].m_price;
				}
				else {
					buttonText.Text = DataTables.GetTextDataByID(11, LanguageType);
				}
				numText.Text = m_bankList[i].m_num.ToString();
			}

			// Depends on enum order: every type ordered below HARD_1 (exchange and the soft tiers)
			// goes to the upper list, and the hard tiers go to the lower one.
			if (m_bankList[i].m_type < BankButtonType.HARD_1) {
				m_bankUpScroll.AddItem(screen.gameObject);
			}
			else {
				m_bankDownScroll.AddItem(screen.gameObject);
			}
		}

		// Both lists are reset to their first item after all buttons have been added.
		m_bankDownScroll.ScrollToItem(0, 0);
		m_bankUpScroll.ScrollToItem(0, 0);
		
		InitBankSubMenu();
	}

	/// <summary>
	/// Refreshes the price labels on existing bank buttons. Exchange and free buttons are skipped
	/// because their labels are fixed text. A label changes only when the stored price differs and
	/// is non-empty, so a blank price never erases one already shown. For example, a label showing
	/// text 11 with m_price set to "1.99" becomes "1.99".
	/// </summary>
	private void UpdateNewPrice()
	{
		if (m_bankList != null) {
			for (int i = 0; i < m_bankList.Length; ++i) {
				if ((m_bankList[i].m_type != BankButtonType.EXCHANGE) &&
				    (m_bankList[i].m_type != BankButtonType.FREE)) {
					if (m_bankList[i].m_bankButton) {
						SpriteText buttonText = m_bankList[i].m_bankButton.transform.FindChild("ButtonText").GetComponent<SpriteText>();
						if (buttonText != null) {
							string lastT = buttonText.Text;
							string newT = m_bankList[i].m_price;
							if (lastT != newT) {
								if ((newT != null) && (newT != string.Empty)) {
									buttonText.Text = newT;
								}
							}
						}
					}
				}
			}
			// The lists are repositioned after the label changes and then scrolled back to the
			// top, the same ending as InitBankPanel. This assumes InitBankPanel has already
			// assigned both scroll lists.
			m_bankDownScroll.RepositionItems();
			m_bankUpScroll.RepositionItems();
			
			m_bankDownScroll.ScrollToItem(0, 0);
			m_bankUpScroll.ScrollToItem(0, 0);
		}
	}

	/// <summary>
	/// Prepares the bank overlays: it sets the loading label, hides the loading and purchase-result
	/// objects, and sets up the exchange sub-menu's light, number fields and titles. It then
	/// deactivates the sub-menu so it stays hidden until it is opened.
	/// </summary>
	private void InitBankSubMenu()
	{
		// load sub menu 
		
		//Loading...
		SpriteText textLoading = m_bankLoading.transform.FindChild("Text").GetComponent<SpriteText>();
		textLoading.Text = DataTables.GetTextDataByID(249,UICharacterSelect.LanguageType);
		
		m_bankLoading.SetActiveRecursively(false);
		m_IapReslut.SetActiveRecursively(false);
		
		//exchange
		
		InitSubMenuBgLight(m_bankExchangeSubMenu, ref m_bankExchangeSubMenuBgLight, ref m_bankExchangeSubMenuLightStarV, ref m_bankExchangeSubMenuLightEndV, 10, 12);

		// These two fields keep references to the exchange sub-menu's number texts for code that
		// fills them when the menu opens.
		m_bankExchangeSubMenuLeftNum = m_bankExchangeSubMenu.transform.FindChild("IconLeftNum").GetComponent<SpriteText>();
		m_bankExchangeSubMenuRightNum = m_bankExchangeSubMenu.transform.FindChild("IconLRightNum").GetComponent<SpriteText>();

		SpriteText buttonText = m_bankExchangeSubMenu.transform.FindChild("ButtonText").GetComponent<SpriteText>();
		SpriteText titleText = m_bankExchangeSubMenu.transform.FindChild("TitleText").GetComponent<SpriteText>();

		buttonText.Text = DataTables.GetTextDataByID(9, LanguageType);
		titleText.Text = DataTables.GetTextDataByID(9, LanguageType);

		// black board 
		InitSubMenuBlackH(m_bankExchangeSubMenu, 0.46f);
		// Deactivated last, so the text and light setup above runs on active children first.
		m_bankExchangeSubMenu.SetActiveRecursively(false);
	}

	#endregion

	#region Character

	/// <summary>
	/// Caches the level-up widgets and sets their state from the next level's data. If DataTables
	/// has CharacterData for level charLv + 1, the button is enabled and shows the cost. Otherwise
	/// the character is treated as maxed: the button is disabled and only the max text is visible.
	/// It also prepares the simple level-up sub-menu and leaves it hidden.
	/// </summary>
	private void InitCharacterLevelUp() {
		m_CharacterLevelUpMoneyText = m_CharacterLevelUpCollect.transform.FindChild("Button/MoneyNumText").GetComponent<SpriteText>();
		m_CharacterLevelUpUpgradText = m_CharacterLevelUpCollect.transform.FindChild("Button/UpgradeText").GetComponent<SpriteText>();
		m_CharacterLevelUpMaxText = m_CharacterLevelUpCollect.transform.FindChild("Button/MaxText").GetComponent<SpriteText>();
		m_CharacterLevelUpButton = m_CharacterLevelUpCollect.transform.FindChild("Button").GetComponent<UIButton>();

		m_CharacterLevelUpMaxText.Text = DataTables.GetTextDataByID(7,LanguageType);
		m_CharacterLevelUpMoneyIcon = m_CharacterLevelUpCollect.transform.FindChild("Button/MoneyIcon").GetComponent<PackedSprite>();
		m_CharacterLevelText = m_CharacterLevelUpCollect.transform.FindChild("LevelText").GetComponent<SpriteText>();
		m_CharacterHpText = m_CharacterLevelUpCollect.transform.FindChild("HpText").GetComponent<SpriteText>();
		m_CharacterLevelUpUpgradText.Text = DataTables.GetTextDataByID((int)TextDataEnum.UPGRADE, LanguageType);
		
		m_characterPanel = m_CharacterLevelUpCollect.GetComponent<UIPanel>();

		// The level comes from the cached player info, indexed by the selected character type.
		int charLv = DataCache.CurrentPlayerInfo.m_charLevel[(int)SelectCharacterType];

		m_CharacterLevelText.Text = DataTables.GetTextDataByID((int)TextDataEnum.LEVEL, LanguageType) + charLv.ToString();
		CharacterData charData = DataTables.GetCharacterData(SelectCharacterType, charLv + 1);
		// A null result for the next level is the only test for max level. Exactly one of the two
		// label sets is visible after this branch.
		if (charData != null) {
			m_CharacterLevelUpButton.controlIsEnabled = true;
			
			m_CharacterLevelUpMoneyIcon.Hide(false);
			m_CharacterLevelUpMoneyText.Hide(false);
			m_CharacterLevelUpUpgradText.Hide(false);
			m_CharacterLevelUpMaxText.Hide(true);
			
			m_CharacterLevelUpMoneyText.Text = charData.m_cost.ToString();
			// The money icon is offset left by half the rendered cost width, so the icon and
			// number stay grouped. For example, a width of 60 places the icon at x = -30.
			int moneyWith = (int)m_CharacterLevelUpMoneyText.GetScreenWidth(m_CharacterLevelUpMoneyText.Text);
			m_CharacterLevelUpMoneyIcon.GetComponent<EZScreenPlacement>().PositionOnScreen(-moneyWith / 2, 0, 0.0f);
		}
		else {
			m_CharacterLevelUpButton.controlIsEnabled = false;
			m_CharacterLevelUpMaxText.Hide(false);
			
			m_CharacterLevelUpMoneyIcon.Hide(true);
			m_CharacterLevelUpMoneyText.Hide(true);
			m_CharacterLevelUpUpgradText.Hide(true);
		}

		//chracter sub panel
		m_SimpleLevelUpSubmenuBankText = m_SimpleLevelUpSubmenu.transform.FindChild("BankButton/BankText").GetComponent<SpriteText>();
		// The bank button label is two localized lines, BACK and REFUND, joined by a newline.
		m_SimpleLevelUpSubmenuBankText.Text = DataTables.GetTextDataByID((int)TextDataEnum.BACK, LanguageType) + "\n" + DataTables.GetTextDataByID((int)TextDataEnum.REFUND, LanguageType);
		
		//Light
		InitSubMenuBgLight(m_SimpleLevelUpSubmenu, ref m_SimpleLevelUpSubmenuBgLight, ref m_SimpleLevelUpSubmenuLightStarV, ref m_SimpleLevelUpSubmenuLightEndV, 10, 12);
		
		m_SimpleLevelUpSubmenuLvText = m_SimpleLevelUpSubmenu.transform.FindChild("LV_TEXT").GetComponent<SpriteText>();
		m_SimpleLevelUpSubmenuRecode = m_SimpleLevelUpSubmenu.transform.FindChild("Recoder").gameObject;
		m_SimpleLevelUpSubmenuMoneyText = m_SimpleLevelUpSubmenu.transform.FindChild("UpgradButton/MoneyNumText").GetComponent<SpriteText>();
		m_SimpleLevelUpSubmenuUpgradeButton = m_SimpleLevelUpSubmenu.transform.FindChild("UpgradButton").GetComponent<UIButton>();
		m_SimpleLevelUpSubmenuUpgradeText = m_SimpleLevelUpSubmenu.transform.FindChild("UpgradButton/UpgradeText").GetComponent<SpriteText>();
		m_SimpleLevelUpSubmenuUpgradeText.Text = DataTables.GetTextDataByID((int)TextDataEnum.UPGRADE, LanguageType);
		m_SimpleLevelUpSubmenuUpgradeIcon = m_SimpleLevelUpSubmenu.transform.FindChild("UpgradButton/MoneyIcon").GetComponent<PackedSprite>();
		
		// Hidden after setup; it is shown only when the sub-menu is opened.
		m_SimpleLevelUpSubmenu.SetActiveRecursively(false);
	}

	#endregion
	
	#region Init

	/// <summary>
	/// Looks up every shop panel under m_panels and resets the selection state. Both the previous
	/// and current selection lists are cleared and seeded with the weapon pair, and both tab states
	/// are set to WEAPON, so the screen starts on the weapon tab with nothing to switch from.
	/// </summary>
	private void InitPanels()
	{
		m_BankPanelDown = m_panels.transform.FindChild("BankPanel/BankPanelDown").GetComponent<UIPanel>();
		m_BankPanelUp = m_panels.transform.FindChild("BankPanel/BankPanelUp").GetComponent<UIPanel>();
		m_FacilitiesPanel = m_panels.transform.FindChild("FacilitiesPanel/FacilitiesPanel").GetComponent<UIPanel>();
		m_OutfitsPanelDown = m_panels.transform.FindChild("OutfitsPanel/OutfitsPanelDown").GetComponent<UIPanel>();
		m_OutfitsPanelUp = m_panels.transform.FindChild("OutfitsPanel/OutfitsPanelUp").GetComponent<UIPanel>();
		m_SkillsPanel = m_panels.transform.FindChild("SkillsPanel/SkillsPanel").GetComponent<UIPanel>();
		m_WeaponPanelDown = m_panels.transform.FindChild("WeaponPanel/WeaponPanelDown").GetComponent<UIPanel>();
		m_WeaponPanelUp = m_panels.transform.FindChild("WeaponPanel/WeaponPanelUp").GetComponent<UIPanel>();
		m_ButtonPanel = m_panels.transform.FindChild("ButtonPanel").GetComponent<UIPanel>();

		// Clearing first keeps repeated calls from piling up duplicate panel entries.
		m_lastSelectPanels.Clear ();
		m_curSelectPanels.Clear ();
		m_lastSelectPanels.Add (m_WeaponPanelUp);
		m_lastSelectPanels.Add (m_WeaponPanelDown);

		m_curSelectPanels.Add (m_WeaponPanelUp);
		m_curSelectPanels.Add (m_WeaponPanelDown);
		
		m_curTap = UIShop.TapState.WEAPON;
		m_lastTap = UIShop.TapState.WEAPON;

		m_IsNeedPlayPanelAnim = false;


	}

	/// <summary>
	/// Caches the money panels and the two number texts that later money updates write to.
	/// </summary>
	private void InitMoneyPanelPerfab()
	{
		m_MoneyBGPanel = m_Money_BG.GetComponent<UIPanel>();
		m_MoneyFGPanel = m_Money_FG.GetComponent<UIPanel>();
		m_Money_num_1 = m_Money_FG.transform.FindChild("Store_Money_ScreenFG/Money_num_1").GetComponent<SpriteText>();
		m_Money_num_2 = m_Money_FG.transform.FindChild("Store_Money_ScreenFG/Money_num_2").GetComponent<SpriteText>();
	}
	/// <summary>
	/// Caches the five tab controls and their labels, localizes the labels and builds
	/// m_buttonTapTextList in the order bank, skills, weapon, outfits, facilities. It also shows or
	/// hides the "new" badges on the skills and facilities tabs for the selected character.
	/// </summary>
	private void InitButtonTapPanelPerfab()
	{
		m_bankPanelTap 		= m_buttonTapPanel.transform.FindChild ("Bank").GetComponent<UIPanelTab> ();
		m_skillsPanelTap 	= m_buttonTapPanel.transform.FindChild("Skills").GetComponent<UIPanelTab> ();
		m_weaponPanelTap 	= m_buttonTapPanel.transform.FindChild ("Weapon").GetComponent<UIPanelTab> ();
		m_outfitsPanelTap 	= m_buttonTapPanel.transform.FindChild ("Outfits").GetComponent<UIPanelTab> ();
		m_facilitiesPanelTap = m_buttonTapPanel.transform.FindChild ("Facilities").GetComponent<UIPanelTab> ();

		m_bankText = m_buttonTapPanel.transform.FindChild ("Bank/BankText").gameObject;
		m_skillsText = m_buttonTapPanel.transform.FindChild ("Skills/SkillsText").gameObject;
		m_weaponText = m_buttonTapPanel.transform.FindChild ("Weapon/WeaponText").gameObject;
		m_outfitsText = m_buttonTapPanel.transform.FindChild ("Outfits/OutfitsText").gameObject;
		m_facilitiesText = m_buttonTapPanel.transform.FindChild ("Facilities/FacilitiesText").gameObject;
		
		m_bankText.GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(1, UICharacterSelect.LanguageType);
		m_weaponText.GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(2, UICharacterSelect.LanguageType);
		m_outfitsText.GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(3, UICharacterSelect.LanguageType);
		m_skillsText.GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(4, UICharacterSelect.LanguageType);
		m_facilitiesText.GetComponent<SpriteText>().Text = DataTables.GetTextDataByID(5, UICharacterSelect.LanguageType);

		// The list is cleared before refilling so repeated calls keep exactly five entries; any
		// code that indexes it relies on this order.
		m_buttonTapTextList.Clear ();
		m_buttonTapTextList.Add (m_bankText);
		m_buttonTapTextList.Add (m_skillsText);
		m_buttonTapTextList.Add (m_weaponText);
		m_buttonTapTextList.Add (m_outfitsText);
		m_buttonTapTextList.Add (m_facilitiesText);
		
		PackedSprite skillPS = m_buttonTapPanel.transform.FindChild("Skills/New_BG").GetComponent<PackedSprite>();
		SpriteText skillST = m_buttonTapPanel.transform.FindChild("Skills/New_Text").GetComponent<SpriteText>();
		skillST.Text = DataTables.GetTextDataByID(44, LanguageType);
		
		List<short> newSkillList = DataCache.CurrentPlayerInfo.GetNewSkill(UICharacterSelect.SelectCharacterType);
		// The badge is shown only when the player info returns a non-null, non-empty list of new
		// skills. A null list counts as none.
		if ((newSkillList != null) && (newSkillList.Count > 0)) {
			skillPS.Hide(false);
			skillST.Hide(false);
		}
		else {
			skillPS.Hide(true);
			skillST.Hide(true);
		}


		PackedSprite facilPS = m_buttonTapPanel.transform.FindChild("Facilities/New_BG").GetComponent<PackedSprite>();
		SpriteText facilST = m_buttonTapPanel.transform.FindChild("Facilities/New_Text").GetComponent<SpriteText>();
		facilST.Text = DataTables.GetTextDataByID(44, LanguageType);
		
		// The same local list is reused for the facilities check.
		newSkillList = DataCache.CurrentPlayerInfo.GetNewFacilities(UICharacterSelect.SelectCharacterType);
		if ((newSkillList != null) && (newSkillList.Count > 0)) {
			facilPS.Hide(false);
			facilST.Hide(false);
		}
		else {
			facilPS.Hide(true);
			facilST.Hide(true);
		}
	}

	/// <summary>
	/// Sets up the preview only after the level has finished creating its characters. Each
	/// character with both CharacterAi and Actor is turned to the default yaw, placed at screen
	/// point (150, 50) while keeping its own z, and becomes m_selectCharacter. If several match,
	/// the last one wins. The main camera gets a fixed pose.
	/// </summary>
	private void InitCharacter()
	{
		if (LevelInfo.Active && LevelInfo.m_createDone) {
			GameObject[] characters = LevelInfo.Active.m_currentCharObjects.ToArray();
			foreach (GameObject chaObj in characters)
			{
				CharacterAi ai = chaObj.GetComponent<CharacterAi>();
				Actor actor = chaObj.GetComponent<Actor>();
				if (ai && actor)
				{
					chaObj.transform.eulerAngles = new Vector3(0, m_characterDefaultAngles, 0);

					m_isInitCharacter = true;

					PlayBeginBGAnimation();

					m_selectCharacter = chaObj;
					
					m_CharacterHpText.Text = DataTables.GetTextDataByID((int)TextDataEnum.HP, LanguageType) + actor.GetActorAttr(Attribute.AttributeEnum.MaxHP).ToString();
					
					Vector3 pos = Camera.mainCamera.ScreenToWorldPoint(new Vector3(150f, 50f, 3.6f));

					pos.z = chaObj.transform.position.z;
					
					chaObj.transform.position = pos;

					m_selectCharacterStarPos = pos;
					// The end position is the start moved 10 units along -x; these two positions
					// are the endpoints for later movement code.
					m_selectCharacterEndPos = new Vector3(pos.x - 10f, pos.y, pos.z);

					Camera.mainCamera.transform.position = new Vector3(2.384119f, 1.859081f, -1.3f);
					Camera.mainCamera.transform.eulerAngles = new Vector3(7.887604f, 344.1582f, 1.605523f);
					Camera.mainCamera.fieldOfView = 26f;

					// A clone is made for the secondary view camera and placed at screen (100,
					// 150) at depth 7. Its BaseCharacterAi.Start is run once before the AI is
					// disabled, so the copy is initialized but does not think on its own.
					m_selectCharacterCopy = (GameObject)Instantiate(chaObj);
					pos = m_ViewScrennCamara.ScreenToWorldPoint(new Vector3(100, 150, 7));

					m_selectCharacterCopy.transform.position = pos;
					m_selectCharacterCopy.GetComponent<BaseCharacterAi>().Start();
					
					m_selectCharacterCopy.GetComponent<BaseCharacterAi>().enabled = false;

					// The dummy is placed at screen (370, 50) at depth 7.5 but at the clone's
					// height, then registered in the level's enemy list.
					pos = m_ViewScrennCamara.ScreenToWorldPoint(new Vector3(370, 50, 7.5f));
					pos.y = m_selectCharacterCopy.transform.position.y;

					m_dummy.transform.position = pos;
					LevelInfo.Active.m_currentEnemyObjects.Add(m_dummy);

					m_ViewScrennCamara.transform.position = new Vector3(-2788.808f, 1.4968f, 1.8235f);
					m_ViewScrennCamara.transform.eulerAngles = new Vector3(52.2234f, 2.038812f, 351.0827f);
					m_ViewScrennCamara.fieldOfView = 36.2f;

					// The view camera is posed and then disabled, so it does not render until
					// something enables it.
					m_ViewScrennCamara.enabled = false;

					UpdateText();
				}
			}
		}
	}

	/// <summary>
	/// Sets which characters LevelInfo will create, then activates its object. All four flags are
	/// cleared first, and only Gunner and Explode set one. Any other selected character leaves all
	/// four false.
	/// </summary>
	private void InitLevelInfo()
	{
		if(m_levelInfoObj) {
			var levelInfoComponent = m_levelInfoObj.GetComponent<LevelInfo>();
			if(levelInfoComponent != null) {
				levelInfoComponent.m_isCreateWarrior = false;
				levelInfoComponent.m_isCreateMedic = false;
				levelInfoComponent.m_isCreateGunner = false;
				levelInfoComponent.m_isCreateExplode = false;
				
				switch (UICharacterSelect.SelectCharacterType) {
				case Global.CharIndex.Gunner:
					levelInfoComponent.m_isCreateGunner = true;
					break;
				case Global.CharIndex.Explode:
					levelInfoComponent.m_isCreateExplode = true;
					break;
				}
				m_levelInfoObj.SetActiveRecursively(true);			
			}
		}
	}

	#endregion

	#region Show/Hide

	/// <summary>
	/// Deactivates the bank, facilities, outfits and skills panels and both selection panels. The
	/// weapon panels and the button panel are not touched here.
	/// </summary>
	private void DisActiveAll()
	{
		m_BankPanelDown.gameObject.SetActiveRecursively(false);
		m_BankPanelUp.gameObject.SetActiveRecursively(false);
		m_FacilitiesPanel.gameObject.SetActiveRecursively(false);
		m_OutfitsPanelDown.gameObject.SetActiveRecursively(false);
		m_OutfitsPanelUp.gameObject.SetActiveRecursively(false);
		m_SkillsPanel.gameObject.SetActiveRecursively(false);
		m_selectSkillPanel.gameObject.SetActiveRecursively(false);
		m_selectFacilitiesPanel.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Fades the begin background's alpha from 1 to 0 linearly over one second with no delay. Only
	/// the alpha channel changes; the sprite's RGB is kept. Completion calls DistroyBeginBg.
	/// </summary>
	private void PlayBeginBGAnimation()
	{
		if(m_BeginBg) {
			var bg = m_BeginBg.GetComponent<SimpleSprite>();
			if(bg) {
				
				Color from = bg.Color;
				Color to = bg.Color;
				
				from.a = 1.0f;
				to.a = 0.0f;
				
				
				FadeSprite.Do(bg, EZAnimation.ANIM_MODE.FromTo, from, to, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 1.0f, 0.0f, null, new EZAnimation.CompletionDelegate(DistroyBeginBg));
			}
		}
	}

	/// <summary>
	/// Animation completion callback. It destroys the faded background and unlocks UI input.
	/// </summary>
	private void DistroyBeginBg(EZAnimation anim)
	{
		Destroy(m_BeginBg);

		UIManager.instance.UnlockInput();
	}

	/// <summary>
	/// Runs every frame. It drags the preview character's yaw, springs it back to the default angle
	/// when released and keeps each character's breath/release animations looping. Yaw is read once
	/// at the start as a truncated int and used as the base for the drag.
	/// </summary>
	private void UpdateCharacter()
	{
		m_characterSelectAngles = (int )m_selectCharacter.transform.eulerAngles.y;

		if (GameInput.OnPressed(0)) {
			Ray ray = Camera.main.ScreenPointToRay(GameInput.GetMousePoint(0));
			
			RaycastHit hit;
			// Rotation starts only when the press ray hits something on the character layer;
			// presses elsewhere leave m_RotateCharacter false.
			if (Physics.Raycast(ray,out hit,Mathf.Infinity,1 << LayerMask.NameToLayer(Global.Char_Layer))) {
				m_RotateCharacter = true;
				m_lastPressPos = GameInput.GetMousePoint(0);

				m_characterSelectDragMove = 0;
			}
		}

		if (m_RotateCharacter && GameInput.OnHeld(0)) {
			Vector3 downPos = GameInput.GetMousePoint(0);
			// The offset is the horizontal movement since the previous frame, so the drag adds to
			// the current yaw step by step. For example, moving from x = 200 to x = 190 gives +10
			// degrees.
			int moveOfsX = (int)(m_lastPressPos.x - downPos.x);
			m_characterSelectDragMove = moveOfsX;
			m_lastPressPos = downPos;
			if (m_selectCharacter) {
				m_selectCharacter.transform.eulerAngles = new Vector3(0,m_characterSelectAngles + m_characterSelectDragMove,0);
			}
		}

		if (GameInput.OnReleased(0)) {
			m_RotateCharacter = false;			
		}

		// While not dragging, the yaw steps 10 degrees per frame toward the default and is clamped
		// so it never overshoots. For example, with a default of 180, 205 goes to 195, then 185,
		// then 180. The direction comes from a plain numeric comparison of yaw in the 0–360 range.
		if (m_RotateCharacter == false) {
			if (m_selectCharacter) {
				
				int beginAngles = (int)m_selectCharacter.transform.eulerAngles.y;
				int defaultAngles = (int)m_characterDefaultAngles;
				if (beginAngles != defaultAngles) {
					float angles = m_selectCharacter.transform.eulerAngles.y;
					if (beginAngles > defaultAngles) {
						angles -= 10f;
						if (angles < defaultAngles) {
							angles = defaultAngles;
						}
					}
					if (beginAngles < defaultAngles) {
						angles += 10f;
						if (angles > defaultAngles) {
							angles = defaultAngles;
						}
					}
					m_selectCharacter.transform.eulerAngles = new Vector3(0,angles,0);
				}
			}
		}

		GameObject[] characters = LevelInfo.Active.m_currentCharObjects.ToArray();
		foreach (GameObject go in characters) {
			Actor actor = go.GetComponent<Actor>();
			if (actor) {
				// m_playAnimationStats is a per-type latch. At 0, the Breath clip is started (plus
				// the queued Breath and Release calls) and the latch moves to 1.
				if (m_playAnimationStats[(int)actor.m_characterType] == 0) {
					if (!AnimationManager.IsPlaying(go.transform, Global.Animation_Breath)) {
						AnimationManager.PlayAnimation(go.transform, Global.Animation_Breath);
						AnimationManager.PlayAnimation(go.transform, Global.Animation_Breath, true);
						AnimationManager.PlayAnimation(go.transform, Global.Animation_Release, true);
						m_playAnimationStats[(int)actor.m_characterType] = 1;
					}
				}
				// When neither clip is still playing, the latch returns to 0 so the cycle restarts
				// on a later frame.
				if (m_playAnimationStats[(int)actor.m_characterType] == 1) {
					if ((!AnimationManager.IsPlaying(go.transform, Global.Animation_Breath)) && 
					    (!AnimationManager.IsPlaying(go.transform, Global.Animation_Release))) {
						m_playAnimationStats[(int)actor.m_characterType] = 0;
					}
				}
			}
		}
	}

	/// <summary>
	/// Advances panel-group transitions one step per frame. GROUP1TO2 waits for the current panels'
	/// animations, then hides the first group, shows the skill panel and moves to
	/// SHOW_RETURN_BUTTON. That state waits for the skill panel to stop transitioning before
	/// showing the return button. GROUP2TO1 waits for the first group's animation and then shows
	/// the current panels. GROUP2TO3 and GROUP3TO2 do nothing here. Every finished path ends in
	/// WAIT.
	/// </summary>
	private void UpdatePanelGroup()
	{
		switch (m_panelGroupState) {
		case PanelGroupState.GROUP1TO2:
			if (IsCurSelectPanelAnimOk())
			{
				//缩起第一组动画出现
				PlayFirstPanelGroundHide();
				//角色技能动画出现
				PlaySelectSkillShow();
				m_panelGroupState = PanelGroupState.SHOW_RETURN_BUTTON;
			}
			break;
		case PanelGroupState.SHOW_RETURN_BUTTON:
			if (m_selectSkillPanel.IsTransitioning == false) {
				returnGroupButton.SetActiveRecursively(true);
				m_panelGroupState = PanelGroupState.WAIT;
			}
			break;
		case PanelGroupState.GROUP2TO3:
			break;
		case PanelGroupState.GROUP3TO2:
			break;
		case PanelGroupState.GROUP2TO1:
			if (IsPlayFirstPanelAnimIsOK())
			{
				//切换到显示第一组动画
				PlayCurSelectPanelShow();
				m_panelGroupState = PanelGroupState.WAIT;
			}
			break;
		case PanelGroupState.WAIT:
			break;
		}
	}
	#endregion
}
