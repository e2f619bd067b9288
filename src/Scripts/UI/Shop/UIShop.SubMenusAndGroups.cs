/*
 * Builds the shop's upgrade popups for facilities and skills, moves between the shop's three panel
 * groups, edits equipped skill and facility slots, and runs the quit-game dialog. The two
 * Show*Submenu methods read the selected character's current level, look up table rows for that
 * level and the next, fill the popup and open it through PlayShowSubMenuAnimation, which also
 * limits input to the foreground layer until PlayHideSubMenuAnimation releases it.
 * FacilitiesUpgrade and SkillLevelUp spend gold first and raise the level only if the spend
 * succeeds, then refresh the buttons and text. NextGroup and ReturnGroup share NextCount (0, 1 or
 * 2) as the index of the visible group, and each step starts the matching panel transitions and
 * records m_panelGroupState.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class UIShop : MonoBehaviour
{
	/// <summary>
	/// Clears Active when this shop component is destroyed, so code reading it afterwards finds
	/// null instead of a destroyed shop.
	/// </summary>
	public void OnDestroy()
	{
		Active = null;
	}
	
	//---------------------------------------------
	// show all submenu
	//---------------------------------------------
	#region submenu
	/// <summary>
	/// play show motion.
	/// </summary>
	public void PlayShowSubMenuAnimation(GameObject subMenu)
	{
		// A missing GameObject or one without a UIPanel is ignored entirely, so no blur change or
		// input-layer change happens either.
		if (subMenu)
		{
			UIPanel panel = subMenu.GetComponent<UIPanel>();
			
			if (panel)
			{
				// Input is restricted to the foreground layer only once the transition actually
				// starts; PlayHideSubMenuAnimation undoes this, so every shown submenu needs a
				// matching hide call.
				panel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
				SetBgBlur(true);
				
				//hide all things in the foreground
				UIManager.instance.SetSpecialCheckLayer(Global.UIFG_Layer);
			}
		}
	}
	
	/// <summary>
	/// play hide motion.
	/// </summary>
	public void PlayHideSubMenuAnimation(GameObject subMenu)
	{
		if (subMenu)
		{
			UIPanel panel = subMenu.GetComponent<UIPanel>();
			
			if (panel)
			{
				// Mirrors PlayShowSubMenuAnimation step for step, dismissing the panel and
				// releasing the special input layer it set.
				panel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
				SetBgBlur(false);
				
				//startup all things in the foreground
				UIManager.instance.UnSetSpecialCheckLayer();
			}
		}
	}
	
	/// <summary>
	/// Sets the bg blur.
	/// </summary>
	public void SetBgBlur(bool value)
	{
	}
	
	#endregion
	
	//---------------------------------------------
	//			now show facilities
	//---------------------------------------------
	private void ShowFacilitiesSubmenu(int type)
	{
		// Looks up the facility prefab for this type and reads its FacilitiesBase for the unlock
		// level, icon name and text ids that fill the popup.
		GameObject obj = FacilitiesManager.Active.GetFacilitiesPerfab(type);
		if (obj)
		{
			FacilitiesBase fBase = obj.GetComponent<FacilitiesBase>();
			if (fBase)
			{
				// A facility whose unlock level is above the selected character's wave level opens
				// nothing and gets no feedback; for example wave level 3 with unlockLevel 5
				// returns here.
				if (DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType) < fBase.unlockLevel)
				{
					return;
				}
				
				FlurryManager.LogEventWithPara("PreviewFacilities", "" + obj.name, "FacilitiesName");
				
				int curLevel = DataCache.CurrentPlayerInfo.GetFacilitiesLevel(type, (int)UICharacterSelect.SelectCharacterType);
				int nextLevel = curLevel + 1;
				
				FacilitiesData curData = DataTables.GetFacilitiesData(type, curLevel);
				FacilitiesData nextData = DataTables.GetFacilitiesData(type, nextLevel);
				
				// If the table has no row for either the current or the next level, nothing is
				// shown, so there is no popup offering an upgrade with no data behind it.
				if (curData == null || nextData == null)
				{
					return;
				}

				GameObject ui = m_facilitiesSubMenu;
				
				GameObject facilitiesIconCollect = m_facilitiesIconCollect;
				
				// Activating the whole popup tree also activates both Recoder slots; the loop at
				// the end of the method deactivates the ones left unfilled, so it has to run after
				// this call.
				ui.SetActiveRecursively(true);
				
				SpriteText BankButtonText = ui.transform.FindChild("BankButton/BankText").GetComponent<SpriteText>();
				SpriteText DescribeText = ui.transform.FindChild("ScrollList/Mover/DescribeTxt").GetComponent<SpriteText>();
				UIScrollList scrollList = ui.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
				SpriteText LevelText = ui.transform.FindChild("LevelTxt").GetComponent<SpriteText>();
				SpriteText NameText = ui.transform.FindChild("NameTxt").GetComponent<SpriteText>();
				
				PackedSprite IconSprite = ui.transform.FindChild("ICON").GetComponent<PackedSprite>();
				EZScreenPlacement IconScreenPlacement = ui.transform.FindChild("ICON").GetComponent<EZScreenPlacement>();
				
				UIButton upgradeButton = ui.transform.FindChild("UpgradButton").GetComponent<UIButton>();

				PackedSprite FlagSprite = upgradeButton.transform.FindChild("MoneyIcon").GetComponent<PackedSprite>();
				EZScreenPlacement FlagScreenPlacement = upgradeButton.transform.FindChild("MoneyIcon").GetComponent<EZScreenPlacement>();
				
				SpriteText FlagText = upgradeButton.transform.FindChild("MoneyNumText").GetComponent<SpriteText>();
				SpriteText UpgradText = upgradeButton.transform.FindChild("UpgradeText").GetComponent<SpriteText>();

				// The icon is copied by UV coordinates from the hidden icon collection, so
				// fBase.iconName must match a child of m_facilitiesIconCollect exactly or
				// FindChild returns null.
				PackedSprite iconPacked = facilitiesIconCollect.transform.FindChild(fBase.iconName).GetComponent<PackedSprite>();
				EZScreenPlacement iconScreenPlace = facilitiesIconCollect.transform.FindChild(fBase.iconName).GetComponent<EZScreenPlacement>();
				IconSprite.SetUVs(iconPacked.GetUVs());
				
				//Buttons
				BankButtonText.Text = DataTables.GetTextDataByID((int)TextDataEnum.BACK, LanguageType) + "\n" +
										DataTables.GetTextDataByID((int)TextDataEnum.REFUND, LanguageType);
				DescribeText.Text = DataTables.GetTextDataByID(fBase.DescribeTextId, LanguageType);
				// Re-lays out the scroll list after the description text changes, then jumps to
				// the first item with zero duration so a long description always opens at the top.
				scrollList.RepositionItems();
				scrollList.ScrollToItem(0, 0.0f);
				NameText.Text = DataTables.GetTextDataByID(fBase.NameTextId, LanguageType);
				LevelText.Text = DataTables.GetTextDataByID((int)TextDataEnum.LEVEL, LanguageType) + curLevel;
				// Stores the facility type on the upgrade button for whatever handles its press.
				upgradeButton.ButtonParam = type;
				FlagText.Text = nextData.m_upgradeCost.ToString();
				
				int FlagTextWidth = (int)FlagText.GetScreenWidth(FlagText.Text);

				// Offsets the money icon by half the rendered width of the cost text; a width of
				// 41 gives -41 / 2 = -20 because integer division truncates toward zero.
				FlagScreenPlacement.PositionOnScreen(-FlagTextWidth / 2, 0, 0.0f);
				UpgradText.Text = DataTables.GetTextDataByID((int)TextDataEnum.UPGRADE, LanguageType);
				//Add Recoder
				GameObject RecoderOBJ1 = ui.transform.FindChild("Recoder1").gameObject;
				GameObject RecoderOBJ2 = ui.transform.FindChild("Recoder2").gameObject;
				List<GameObject> DescribeRecoderList = new List<GameObject>();
				// Recoder2 is added first, so the first stat found goes into Recoder2 and the
				// second into Recoder1.
				DescribeRecoderList.Add(RecoderOBJ2);
				DescribeRecoderList.Add(RecoderOBJ1);
				
				// tid counts filled slots; each stat below is shown only if its current value is
				// positive and a slot is still free.
				int tid = 0;
				
				// Stats are taken in fixed order HP, attack count, attack power, interval, radius,
				// and at most two fit; a facility with HP, attack count and attack power all
				// positive shows HP and attack count only.
				if (curData.m_hp > 0 && tid < DescribeRecoderList.Count)
				{
					processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.HP, LanguageType), curData.m_hp, nextData.m_hp, false);
					tid++;
				}
				
				if (curData.m_attackNum > 0 && tid < DescribeRecoderList.Count)
				{
					processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.DAMAGE_DURATION, LanguageType), curData.m_attackNum, nextData.m_attackNum, false);
					tid++;
				}
				
				if (curData.m_attackPow > 0 && tid < DescribeRecoderList.Count)
				{
					processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.ATTACK, LanguageType), curData.m_attackPow, nextData.m_attackPow, false);
					tid++;
				}
				
				if (curData.m_attackInterval > 0.0f && tid < DescribeRecoderList.Count)
				{
					processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.ATTACK_INTERVAL, LanguageType), curData.m_attackInterval, nextData.m_attackInterval, false);
					tid++;
				}
				
				if (curData.m_radius > 0.0f && tid < DescribeRecoderList.Count)
				{
					processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.ATTACK_RANGE, LanguageType), curData.m_radius, nextData.m_radius, false);
					tid++;
				}
				
 				// Gold exactly equal to the cost is enough: 500 gold against a cost of 500 enables
 				// the button, while 499 disables it and turns the cost red and blinking.
 				if (DataCache.CurrentPlayerInfo.Gold < nextData.m_upgradeCost)
				{
					upgradeButton.controlIsEnabled = false;
					FlagText.SetColor(MenuColorRed);
					FlagText.gameObject.animation.Play(Global.Animation_Blink, PlayMode.StopAll);
					UpgradText.SetColor(MenuColorRed);
				}
				else
				{
					upgradeButton.controlIsEnabled = true;
					FlagText.SetColor(MenuColorWhite);
					FlagText.gameObject.animation.Play(Global.Animation_Static, PlayMode.StopAll);
					UpgradText.SetColor(MenuColorWhite);
				}
				
				m_facilitiesSubMenuBgLight.Hide(true);
				
				PlayShowSubMenuAnimation(ui);
				
				// Slots with index below tid were filled above and stay visible; the rest are
				// hidden so no values left over from an earlier facility are shown.
				for(int i = 0; i < DescribeRecoderList.Count; i++)
				{
					if (i < tid)
					{
						DescribeRecoderList[i].SetActiveRecursively(true);
					}
					else
					{
						DescribeRecoderList[i].SetActiveRecursively(false);
					}
				}
				
			}
		}
	}
	
	private void HideFacilitiesUpgrade()
	{
		// Only dismisses the popup when it is active, so PlayHideSubMenuAnimation, and with it the
		// release of the input layer, is not run for a popup that is already closed.
		if (m_facilitiesSubMenu.active)
		{
			PlayHideSubMenuAnimation(m_facilitiesSubMenu);
		}
	}
	
	private void FacilitiesUpgrade(int type)
	{
		int curLevel = DataCache.CurrentPlayerInfo.GetFacilitiesLevel(type, (int)UICharacterSelect.SelectCharacterType);
		
		FacilitiesData curData = DataTables.GetFacilitiesData(type, curLevel);
		FacilitiesData nextData = DataTables.GetFacilitiesData(type, curLevel + 1);
		// SubGold is evaluated last, so gold is taken only when both level rows exist, and the
		// level rises only when SubGold reports success.
		if (curData != null && nextData != null &&
			DataCache.CurrentPlayerInfo.SubGold(nextData.m_upgradeCost))
		{
			// The level is raised before the button and text refresh so that those updates read
			// the new level and the new gold total.
			DataCache.CurrentPlayerInfo.FacilitiesUpLevel(type, (int)UICharacterSelect.SelectCharacterType);
			UpdateFacilitiesButton(type);
			UpdateText();
			HideFacilitiesUpgrade();
			FlurryManager.LogEventWithPara("SpendCoins", "" + nextData.m_upgradeCost, "FacilityLevelUp");
		}
	}
	
	//---------------------------------------------
	//			now show skills
	//---------------------------------------------
	private void ShowSkillSubmenu(string skillName)
	{
		// Mirrors ShowFacilitiesSubmenu, but the stats come from SkillData and there are four stat
		// slots.
		GameObject obj = Actor.GetSkillPerfabObject(skillName);
		
		if (obj)
		{
			Skill skill = obj.GetComponent<Skill>();
			
			if (skill)
			{
				// A locked skill returns silently, the same way a locked facility does.
				if (DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType) < skill.m_unlockLevel)
				{
					return;
				}
				
				FlurryManager.LogEventWithPara("PreviewSkill", skillName, "SkillName");
				
				int curLevel = DataCache.CurrentPlayerInfo.GetSkillLevel((int)skill.m_skillType, (int)UICharacterSelect.SelectCharacterType);
				int nextLevel = curLevel + 1;
				
				SkillData curData = DataTables.GetSkillData((int)skill.m_skillType, curLevel);
				SkillData nextData = DataTables.GetSkillData((int)skill.m_skillType, nextLevel);
				
				if (curData == null || nextData == null)
				{
					return;
				}
				
				GameObject ui = m_skillSubMenu;
	
				GameObject skillIconCollect = m_skillCollect;
				
				ui.SetActiveRecursively(true);
				
				SpriteText BankButtonText = ui.transform.FindChild("BankButton/BankText").GetComponent<SpriteText>();
				SpriteText DescribeText = ui.transform.FindChild("ScrollList/Mover/DescribeTxt").GetComponent<SpriteText>();
				SpriteText LevelText = ui.transform.FindChild("LevelTxt").GetComponent<SpriteText>();
				SpriteText NameText = ui.transform.FindChild("NameTxt").GetComponent<SpriteText>();
				
				PackedSprite IconSprite = ui.transform.FindChild("ICON").GetComponent<PackedSprite>();
				EZScreenPlacement IconScreenPlacement = ui.transform.FindChild("ICON").GetComponent<EZScreenPlacement>();
				
				UIButton upgradeButton = ui.transform.FindChild("UpgradButton").GetComponent<UIButton>();

				PackedSprite FlagSprite = upgradeButton.transform.FindChild("MoneyIcon").GetComponent<PackedSprite>();
				EZScreenPlacement FlagScreenPlacement = upgradeButton.transform.FindChild("MoneyIcon").GetComponent<EZScreenPlacement>();
				
				SpriteText FlagText = upgradeButton.transform.FindChild("MoneyNumText").GetComponent<SpriteText>();
				SpriteText UpgradText = upgradeButton.transform.FindChild("UpgradeText").GetComponent<SpriteText>();
				
				UIScrollList scrollList = ui.transform.FindChild("ScrollList").GetComponent<UIScrollList>();

				// Skill icons sit one level deeper than facility icons, under a child named by
				// skill.UI_NAME, and the popup icon takes both the UVs and the x and y position of
				// that source.
				PackedSprite iconCollectPacked = skillIconCollect.transform.FindChild(skill.UI_NAME).FindChild("SkillIcon").GetComponent<PackedSprite>();
				EZScreenPlacement iconScreenPlace = skillIconCollect.transform.FindChild(skill.UI_NAME).FindChild("SkillIcon").GetComponent<EZScreenPlacement>();
					
				IconSprite.SetUVs(iconCollectPacked.GetUVs());
				// Keeps the popup icon's own z value and copies only x and y, so its depth order
				// against the popup does not change.
				IconScreenPlacement.PositionOnScreen((int)iconScreenPlace.screenPos.x, (int)iconScreenPlace.screenPos.y, (int)IconScreenPlacement.screenPos.z);
				
				//Information
				BankButtonText.Text = DataTables.GetTextDataByID((int)TextDataEnum.BACK, LanguageType) + "\n" +
										DataTables.GetTextDataByID((int)TextDataEnum.REFUND, LanguageType);
				DescribeText.Text = DataTables.GetTextDataByID(skill.m_describeId, LanguageType);
				NameText.Text = DataTables.GetTextDataByID(skill.m_nameTextId, LanguageType);
				LevelText.Text = DataTables.GetTextDataByID((int)TextDataEnum.LEVEL, LanguageType) + curLevel;
				scrollList.RepositionItems();
				scrollList.ScrollToItem(0, 0.0f);
				// Skills are identified on the upgrade button by name in ButtonStrParam, not by an
				// integer in ButtonParam as facilities are.
				upgradeButton.ButtonStrParam = skillName;
				FlagText.Text = nextData.m_upgrade_cost.ToString();
				int FlagTextWidth = (int)FlagText.GetScreenWidth(FlagText.Text);
				FlagScreenPlacement.PositionOnScreen(-FlagTextWidth / 2, 0, 0.0f);
				UpgradText.Text = DataTables.GetTextDataByID((int)TextDataEnum.UPGRADE, LanguageType);
				
				//Add Recoder
				GameObject RecoderOBJ1 = ui.transform.FindChild("Recoder1").gameObject;
				GameObject RecoderOBJ2 = ui.transform.FindChild("Recoder2").gameObject;
				GameObject RecoderOBJ3 = ui.transform.FindChild("Recoder3").gameObject;
				GameObject RecoderOBJ4 = ui.transform.FindChild("Recoder4").gameObject;
				
				List<GameObject> DescribeRecoderList = new List<GameObject>();
				// Slots are filled from Recoder4 down to Recoder1, so the first stat found appears
				// in Recoder4.
				DescribeRecoderList.Add(RecoderOBJ4);
				DescribeRecoderList.Add(RecoderOBJ3);
				DescribeRecoderList.Add(RecoderOBJ2);
				DescribeRecoderList.Add(RecoderOBJ1);
				
				int tid = 0;
				
				// Up to four of nine possible stats are shown, in fixed priority order; any
				// positive stat after the fourth filled slot is dropped.
				if (curData.m_duration > 0 && tid < DescribeRecoderList.Count)
				{
					processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.SKILL_DURATION, LanguageType), curData.m_duration, nextData.m_duration, false);
					tid++;
				}
				
				if (curData.m_energy_orb_number > 0 && tid < DescribeRecoderList.Count)
				{
					processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.PLAYER_ENERGY_ORB_NUMBER, LanguageType), curData.m_energy_orb_number, nextData.m_energy_orb_number, false);
					tid++;
				}
				
				if (curData.m_valkyrie_number > 0 && tid < DescribeRecoderList.Count)
				{
					processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.VALKYRIE_NUMBER, LanguageType), curData.m_valkyrie_number, nextData.m_valkyrie_number, false);
					tid++;
				}
				
				if (curData.m_attack_power > 0 && tid < DescribeRecoderList.Count)
				{
					int curAttack = curData.m_attack_power;
					int nextAttack = nextData.m_attack_power;
					
					// For the adrenaline skill on the Explode character, the displayed attack is
					// scaled by Global.ExploaderFixAttack and truncated; with a factor of 1.5, an
					// attack of 25 shows as 37.
					if (skill.m_skillType == Skill.SKILL_TYPE.ADRENALINE && UICharacterSelect.SelectCharacterType == Global.CharIndex.Explode)
					{
						curAttack = (int)(curAttack * Global.ExploaderFixAttack);
						nextAttack = (int)(nextAttack * Global.ExploaderFixAttack);
					}
					
					processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.ATTACK, LanguageType), curAttack, nextAttack, false);
					tid++;
				}
				
				if (curData.m_attack_interval > 0.0f && tid < DescribeRecoderList.Count)
				{
					// The interval, slow-time and cooldown rows pass true as the last argument to
					// processRecodeShow, while every other row passes false.
					processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.SKILL_ATTACK_INTERVAL, LanguageType), curData.m_attack_interval, nextData.m_attack_interval, true);
					tid++;
				}
				
				if (curData.m_radius > 0.0f && tid < DescribeRecoderList.Count)
				{
					// Black hole and vacuum skills label their radius with the gravitation text,
					// and every other skill labels it as attack range.
					if (skill.m_skillType == Skill.SKILL_TYPE.BLACK_HOLE || skill.m_skillType == Skill.SKILL_TYPE.VACUUM)
					{
						processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.SKILL_GRAVITATION, LanguageType), curData.m_radius, nextData.m_radius, false);
					}
					else
					{
						processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.ATTACK_RANGE, LanguageType), curData.m_radius, nextData.m_radius, false);
					}
					tid++;
				}
				
				if (curData.m_slowTime > 0.0f && tid < DescribeRecoderList.Count)
				{
					processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.SKILL_ATTACK_INTERVAL, LanguageType), curData.m_slowTime, nextData.m_slowTime, true);
					tid++;
				}
				
				if (curData.m_shieldHp > 0 && tid < DescribeRecoderList.Count)
				{
					processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.SHIELD_HP, LanguageType), curData.m_shieldHp, nextData.m_shieldHp, false);
					tid++;
				}
				
				if (curData.m_skillCd > 0.0f && tid < DescribeRecoderList.Count)
				{
					processRecodeShow(DescribeRecoderList[tid], DataTables.GetTextDataByID((int)TextDataEnum.SKILL_INTERVAL, LanguageType), curData.m_skillCd, nextData.m_skillCd, true);
					tid++;
				}
				
 				// Same affordability rule as for facilities, compared against m_upgrade_cost.
 				if (DataCache.CurrentPlayerInfo.Gold < nextData.m_upgrade_cost)
				{
					upgradeButton.controlIsEnabled = false;
					FlagText.SetColor(MenuColorRed);
					FlagText.gameObject.animation.Play(Global.Animation_Blink, PlayMode.StopAll);
					UpgradText.SetColor(MenuColorRed);
				}
				else
				{
					upgradeButton.controlIsEnabled = true;
					FlagText.SetColor(MenuColorWhite);
					FlagText.gameObject.animation.Play(Global.Animation_Static, PlayMode.StopAll);
					UpgradText.SetColor(MenuColorWhite);
				}
				
				m_skillSubMenuBgLight.Hide(true);
				
				
				
				PlayShowSubMenuAnimation(ui);
				
				// Hides the Recoder slots beyond the number filled, undoing the full activation
				// done when the popup opened.
				for(int i = 0; i < DescribeRecoderList.Count; i++)
				{
					if (i < tid)
					{
						DescribeRecoderList[i].SetActiveRecursively(true);
					}
					else
					{
						DescribeRecoderList[i].SetActiveRecursively(false);
					}
				}
				
			}
		}
	}
	
	private void SkillLevelUp(string skillName)
	{
		// The popup is closed before any checks, so it closes even when the lookup or the gold
		// spend below fails.
		HideSkillUpdrade();

		GameObject obj = Actor.GetSkillPerfabObject(skillName);
		if (obj)
		{
			Skill skill = obj.GetComponent<Skill>();
			if (skill)
			{
				int curLevel = DataCache.CurrentPlayerInfo.GetSkillLevel((int)skill.m_skillType, (int)UICharacterSelect.SelectCharacterType);
				int nextLevel = curLevel + 1;
				
				SkillData nextData = DataTables.GetSkillData((int)skill.m_skillType, nextLevel);
				
				// Unlike FacilitiesUpgrade, only the next level's row is required here; the
				// current level's row is not looked up.
				if (nextData != null &&
					DataCache.CurrentPlayerInfo.SubGold(nextData.m_upgrade_cost))
				{
					DataCache.CurrentPlayerInfo.SkillLevelUp((int)skill.m_skillType, (int)UICharacterSelect.SelectCharacterType);
					
					// Logged after SkillLevelUp, so the reported level is the new, raised level.
					FlurryManager.LogEventWithPara("UpgradeSkill", "" + DataCache.CurrentPlayerInfo.GetSkillLevel((int)skill.m_skillType, (int)UICharacterSelect.SelectCharacterType), skillName);
						
					UpdateSkillButton(skillName);
					UpdateText();
					FlurryManager.LogEventWithPara("SpendCoins", "" + nextData.m_upgrade_cost, "SkillLevelUp");
				}
			}
		}
	}
	
	//隐藏技能升级
	private void HideSkillUpdrade()
	{
		if (m_skillSubMenu.active)
		{
			PlayHideSubMenuAnimation(m_skillSubMenu);
		}
	}

	#region MAINMENU_GROUP
	/// <summary>
	/// Brings in the four panels of the first group together: buttons, the two money panels and the
	/// character panel.
	/// </summary>
	private void PlayFirstPanelGroundShow()
	{
		m_ButtonPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		m_MoneyFGPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		m_MoneyBGPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
		m_characterPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}
	
	private void PlayFirstPanelGroundHide()
	{
		m_ButtonPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		m_MoneyFGPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		m_MoneyBGPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
		m_characterPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	}
	
	private void PlaySelectSkillShow()
	{
		m_selectSkillPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}
	
	/// <summary>
	/// Dismisses the skill-select panel forward when returning to group 1.
	/// </summary>
	private void PlaySelectSkill2TO1()
	{
		m_selectSkillPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	}
	
	/// <summary>
	/// Dismisses the skill-select panel backward when moving on to group 3.
	/// </summary>
	private void PlaySelectSkill2TO3()
	{
		m_selectSkillPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissBack);
	}
	
	private void PlaySelectFacilitiesShow()
	{
		m_selectFacilitiesPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}
	
	private void PlaySelectFacilitiesHide()
	{
		m_selectFacilitiesPanel.StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	}

	/// <summary>
	/// Returns true only when none of the four first-group panels is in a transition.
	/// </summary>
	private bool IsPlayFirstPanelAnimIsOK()
	{
		bool res = true;
		if (m_ButtonPanel.IsTransitioning || m_MoneyFGPanel.IsTransitioning ||
			m_MoneyBGPanel.IsTransitioning || m_characterPanel.IsTransitioning)
		{
			res = false;
		}
		
		return res;
	}
	
	/// <summary>
	/// Group 1 to 2: records the state and hides the current selection panel.
	/// </summary>
	private void StarGroup1To2()
	{
		m_panelGroupState = PanelGroupState.GROUP1TO2;
		
		PlayCurSelectPanelHide();
	}
	
	/// <summary>
	/// Group 2 to 3: the skill panel leaves backward, the facilities panel comes in, and the
	/// background fades to black.
	/// </summary>
	private void StarGroup2To3()
	{
		m_panelGroupState = PanelGroupState.GROUP2TO3;
		
		PlaySelectSkill2TO3();
		PlaySelectFacilitiesShow();

		playGroup2To3Anim();
	}
	
	/// <summary>
	/// Group 2 to 1: brings back the first-group panels and dismisses the skill panel forward.
	/// </summary>
	private void StarGroup2To1()
	{
		m_panelGroupState = PanelGroupState.GROUP2TO1;
		
		PlayFirstPanelGroundShow();
		PlaySelectSkill2TO1();
	}
	
	/// <summary>
	/// Reverses StarGroup2To3; the state is recorded after the transitions start rather than
	/// before.
	/// </summary>
	private void StarGroup3To2()
	{
		PlaySelectFacilitiesHide();
		PlaySelectSkillShow();

		playGroup3To2Anim();
		m_panelGroupState = PanelGroupState.GROUP3TO2;
	}
	
	private void playGroup2To3Anim()
	{
		// The fade starts only when AnimateAlphaFinish is set; it is cleared below and
		// m_menuBG.AlphaFinish is given as the fade's finish delegate, so any request made while
		// it is clear leaves the background and character where they are.
		if (m_menuBG.AnimateAlphaFinish)
		{
			Color startC = m_menuBGColor;
			Color endC = Color.black;
			
			// Fades the menu background from its stored colour to black over 0.5 seconds with no
			// delay, while the character moves from its start position to its end position over
			// the same time.
			FadeSprite.Do(m_menuBG, EZAnimation.ANIM_MODE.FromTo, startC, endC,
				EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear),
				0.5f, 0.0f, null, m_menuBG.AlphaFinish);
			
			AnimatePosition.Do(m_selectCharacter, EZAnimation.ANIM_MODE.FromTo, m_selectCharacterStarPos, m_selectCharacterEndPos,
				EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear),
				0.5f, 0.0f, null, null);
			
			m_menuBG.AnimateAlphaFinish = false;
		}
	}
	
	private void playGroup3To2Anim()
	{
		if (m_menuBG.AnimateAlphaFinish)
		{
			// Runs the same 0.5 second fade and move as playGroup2To3Anim in reverse: black back
			// to m_menuBGColor, and the character from its end position back to its start.
			Color startC = Color.black;
			Color endC = m_menuBGColor;
			
			FadeSprite.Do(m_menuBG, EZAnimation.ANIM_MODE.FromTo, startC, endC,
				EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear),
				0.5f, 0.0f, null, m_menuBG.AlphaFinish);
			
			AnimatePosition.Do(m_selectCharacter, EZAnimation.ANIM_MODE.FromTo, m_selectCharacterEndPos, m_selectCharacterStarPos,
				EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear),
				0.5f, 0.0f, null, null);

			m_menuBG.AnimateAlphaFinish = false;
		}
	}
	
	
	private void MoreGames()
	{
		// Content is requested and the notifier cleared only when the manager exists; the wrapper
		// call below runs in either case.
		if (PlayHavenManager.Active)
		{
			PlayHavenManager.Active.RequestContent("more_games");
			
			if (m_notifierView)
			{
				m_notifierView.Clear();
			}
		}
		
		WiGameWrapper.onGamePage();
	}
	
	/// <summary>
	/// NextCount goes 0 to 1 to 2; at 1 the facilities group is entered only when facilities are
	/// unlocked, otherwise the game starts straight from the skill group.
	/// </summary>
	private void NextGroup()
	{
		if (NextCount == 0)
		{
			NextCount++;
			StarGroup1To2();
		}
		else if (NextCount == 1)
		{
			if (isFacilitiesUnlock)
			{
				NextCount++;
				StarGroup2To3();
			}
			else
			{
				GoToGame();
			}
		}
		else if (NextCount == 2)
		{
			GoToGame();
		}
	}
	
	/// <summary>
	/// OnExit runs before the scene load; the cheat flag chooses between the level-select scene and
	/// the next level.
	/// </summary>
	private void GoToGame()
	{
		OnExit();
		if (Cheat.IsCanSelectLevel)
		{
			Global.LoadScene(Global.LevelSelectSceneName);
		}
		else 
		{
			Global.LoadNextLevel();
		}
		// The new-skill and new-facility markers for the selected character are cleared only on
		// this path into the game, not when leaving through ReturnGroup.
		DataCache.CurrentPlayerInfo.ClearNewSkill(UICharacterSelect.SelectCharacterType);
		DataCache.CurrentPlayerInfo.ClearNewFacilities(UICharacterSelect.SelectCharacterType);
	}
	
	/// <summary>
	/// Reverses NextGroup; at 0 there is no earlier group, so the shop is exited to the character
	/// scene.
	/// </summary>
	private void ReturnGroup()
	{
		if (NextCount == 0)
		{
			//toggle game
			OnExit();
			Global.LoadScene(Global.CharacterSceneName);
		}
		else if (NextCount == 1)
		{
			NextCount -= 1;
			StarGroup2To1();
		}
		else if (NextCount == 2)
		{
			NextCount -= 1;
			StarGroup3To2();
		}
	}
#endregion

	private void EquipSkill(string name)
	{
		// skillCount is read before the change, so it is the count from before this equip.
		int skillCount = DataCache.CurrentPlayerInfo.GetEquippedSkillCount(SelectCharacterType);
		
		// A selected index inside the equipped range replaces that slot; an index at or past the
		// end appends the skill instead.
		if (m_CurSelectSkillIndex < skillCount)
		{
			DataCache.CurrentPlayerInfo.SetEquippedSkill(SelectCharacterType, m_CurSelectSkillIndex, name);
		}
		else
		{
			DataCache.CurrentPlayerInfo.AddEquippedSkill(SelectCharacterType, name);
		}
		
		// Advances the selection to the next slot only while the old count is below
		// MAX_EQUIPPED_SKILL - 1; if MAX_EQUIPPED_SKILL were 3, a count of 1 advances the
		// selection and a count of 2 leaves it in place.
		if (skillCount < Global.MAX_EQUIPPED_SKILL - 1)
		{
			SetSelectSkillActiveButton(m_CurSelectSkillIndex + 1);
		}
		
		UpdateSelectSkillAllButton();
	}
	
	private void CancelEquipSkill(int index)
	{
		// The count is read after the removal, so curCount is the index just past the last
		// equipped skill, which becomes the selected slot.
		DataCache.CurrentPlayerInfo.DelEquippedSkill(SelectCharacterType, index);
		
		int curCount = DataCache.CurrentPlayerInfo.GetEquippedSkillCount(SelectCharacterType);
		
		// With 3 skills equipped and one removed, curCount is 2 and slot 2 is selected, provided 2
		// is below MAX_EQUIPPED_SKILL - 1.
		if (curCount < Global.MAX_EQUIPPED_SKILL - 1)
		{
			SetSelectSkillActiveButton(curCount);
		}
		
		UpdateSelectSkillAllButton();
	}
	
	private void SelectEquipSkillPos(int index)
	{
		SetSelectSkillActiveButton(index);
		UpdateSelectSkillAllButton();
	}

	private void SelectFacilitiesPos(int index)
	{
		SetSelectFacilitiesActiveButton(index);
	}
	
	private void EquipFacilities(int type)
	{
		// Writes the facility type into the currently selected position, redraws all positions,
		// then reselects the same position.
		DataCache.CurrentPlayerInfo.SetFacilitiesPosType(m_CurSelectFacilitiesIndex, type, (int)UICharacterSelect.SelectCharacterType);
		
		UpdateSelectFacilities();
		SetSelectFacilitiesActiveButton(m_CurSelectFacilitiesIndex);
	}

	private void CancelFacilities(int index)
	{
		// Type -1 marks the position as empty.
		DataCache.CurrentPlayerInfo.SetFacilitiesPosType(index, -1 , (int)UICharacterSelect.SelectCharacterType);

		UpdateSelectFacilities();
		
		// If the cleared position was the selected one, FindFacilitiesActiveButton chooses which
		// position to select; otherwise the current selection is simply reapplied after the
		// redraw.
		if (m_CurSelectFacilitiesIndex == index)
		{
			FindFacilitiesActiveButton();
		}
		else
		{
			SetSelectFacilitiesActiveButton(m_CurSelectFacilitiesIndex);
		}
	}
	
#region enum
	/// <summary>
	/// Kinds of shop submenu, numbered from ALL = 0.
	/// </summary>
	public enum SubMenuType
	{
		ALL = 0,
		SimpleLevelUp,
		BankBuy,
		BankExchange,
		WeaponPreview,
		FacilitiesUpgrade,
		SkillUpgrade
	}
	
	/// <summary>
	/// Shop tabs, numbered from BANK = 0.
	/// </summary>
	public enum TapState
	{
		BANK = 0,
		OUTFITS,
		FACILITIES,
		SKILLS,
		WEAPON
	}
	
	public enum UpgradeType
	{
		NONE = 0,
		CHARACTER_LEVEL,
		WEAPONA,
		WEAPONB
	}
	
	/// <summary>
	/// Phases of the group navigation; the four GROUP values are written by the StarGroup methods
	/// as each transition starts.
	/// </summary>
	public enum PanelGroupState
	{
		WAIT = 0,
		GROUP1TO2,
		GROUP2TO3,
		GROUP3TO2,
		GROUP2TO1,
		SHOW_RETURN_BUTTON
	}
	
	/// <summary>
	/// NONE is -1 so it stays outside the button range; MAX_NUM is 14, one past HARD_6, which
	/// equals the number of entries from EXCHANGE through HARD_6.
	/// </summary>
	public enum BankButtonType
	{
		NONE = -1,
		EXCHANGE = 0,
		SOFT_1,
		SOFT_2,
		SOFT_3,
		SOFT_4,
		SOFT_5,
		SOFT_6,
		FREE,
		HARD_1,
		HARD_2,
		HARD_3,
		HARD_4,
		HARD_5,
		HARD_6,
		MAX_NUM,
	}
	
	/// <summary>
	/// One bank entry: its button type, icon name, amount, price text and the button object that
	/// shows it.
	/// </summary>
	public class BankStruct
	{
		public BankButtonType m_type = BankButtonType.NONE;
		public string m_iconName = null;
		public int m_num = 0;
		public string m_price = "";
		public GameObject m_bankButton;
	}
#endregion
	
	private void InitQuitGameSubMenu()
	{
		// Creates one hidden copy of the quit dialog prefab; it must run before
		// ShowQuitGameSubmenu or QuitGameCancell, which both use m_quieGameSubmenuObj.
		m_quieGameSubmenuObj = (GameObject)Instantiate(m_quieGameSubmenu);
	
		m_quieGameSubmenuObj.SetActiveRecursively(false);
	}
	
	public void QuitGameCancell()
	{
		// Releases the foreground-only input layer set by ShowQuitGameSubmenu before hiding the
		// dialog.
		UIManager.instance.UnSetSpecialCheckLayer();
	
		m_quieGameSubmenuObj.SetActiveRecursively(false);
	}
	
	public void ShowQuitGameSubmenu()
	{
		// Acts only when the dialog is hidden, so repeated calls do not set the input layer again
		// or refill the text.
		if (!m_quieGameSubmenuObj.active)
		{
			m_quieGameSubmenuObj.SetActiveRecursively(true);
			//submenu layer
			UIManager.instance.SetSpecialCheckLayer(Global.UIFG_Layer);
			
			SpriteText DescribeText = m_quieGameSubmenuObj.transform.FindChild("BG/Text").GetComponent<SpriteText>();
			SpriteText YesText = m_quieGameSubmenuObj.transform.FindChild("Yes/Text").GetComponent<SpriteText>();
			SpriteText NoText = m_quieGameSubmenuObj.transform.FindChild("No/Text").GetComponent<SpriteText>();
			
			// The message and both button labels are filled on every showing, using the language
			// from UICharacterSelect.
			DescribeText.Text = DataTables.GetTextDataByID((int)TextDataEnum.QUIT_MSG, UICharacterSelect.LanguageType);                 
			YesText.Text = DataTables.GetTextDataByID((int)TextDataEnum.YES, UICharacterSelect.LanguageType);
			NoText.Text = DataTables.GetTextDataByID((int)TextDataEnum.NO, UICharacterSelect.LanguageType);
		}
	}
}
