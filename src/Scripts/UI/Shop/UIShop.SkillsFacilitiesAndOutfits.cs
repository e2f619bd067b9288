/*
 * Builds and refreshes the shop's skill, facility and outfit lists, plus the three facility slots,
 * for the selected character. The Init methods instantiate a hidden icon-collection prefab and
 * then fill one scroll-list row per item. Each row's icon is a UV copy taken from that collection,
 * so the collection must exist before rows are filled. The Update methods later find rows again
 * through the id stored on each row's button, and refresh the level, price and max-level parts.
 * Lock state compares an item's unlock level with the player's wave level for the character. The
 * slot highlight is kept in m_CurSelectFacilitiesIndex, which SetSelectFacilitiesActiveButton
 * writes and UpdateSelectFacilitiesPosButton reads.
 */
using UnityEngine;

/// <summary>
/// 商店二级菜单
/// </summary>
public partial class UIShop : MonoBehaviour {

	/// <summary>
	/// 查找选择装备按钮
	/// </summary>
	private void FindFacilitiesActiveButton()
	{
		// Slot 0 is the fallback when no slot holds a facility. Otherwise the first occupied slot
		// wins: slot types [-1, 2, 1] select index 1.
		int activeIndex = 0;
		for(int i = 0; i < 3; ++i)
		{
			// A type of -1 is treated as an empty slot here and in UpdateSelectFacilities.
			int activeType = DataCache.CurrentPlayerInfo.GetFacilitiesPosType(i, (int)UICharacterSelect.SelectCharacterType);
			if(activeType != -1)
			{
				activeIndex = i;
				break;
			}
		}
		// The highlight matches on each slot button's ButtonParam, which
		// UpdateSelectFacilitiesPosButton sets to the slot index.
		SetSelectFacilitiesActiveButton(activeIndex);
	}

	/// <summary>
	/// 更新选择装备
	/// </summary>
	private void UpdateSelectFacilities()
	{
		// 更新选择装备列表
		for(int i = 0; i < m_selectFacilitiesScrollList.Count; ++i)
		{
			// Null rows are skipped.
			IUIListObject item = m_selectFacilitiesScrollList.GetItem(i);
			if(item != null)
			{
				// ButtonParam holds the facility type written by UpdateSelectFacilitiesButton, so
				// the row's prefab can be fetched again on every refresh.
				UIButton btn = item.transform.FindChild("Button").GetComponent<UIButton>();
				GameObject obj = FacilitiesManager.Active.GetFacilitiesPerfab(btn.ButtonParam);
				if(obj != null)
				{
					FacilitiesBase script = obj.GetComponent<FacilitiesBase>();
					if(script != null)
					{
						UpdateSelectFacilitiesButton(script, item.gameObject);
					}
				}
			}
		}
		// Re-lays the list after the hide and show changes made to each row.
		m_selectFacilitiesScrollList.PositionItems();

		// 更新选择按钮
		for(int i = 0; i < m_selectPosList.Count; ++i)
		{
			GameObject obj = m_selectPosList[i];
			if(obj != null)
			{
				FacilitiesBase script = null;
				// When no prefab comes back for the stored type, script stays null and the slot is
				// drawn as empty.
				int type = DataCache.CurrentPlayerInfo.GetFacilitiesPosType(i, (int)UICharacterSelect.SelectCharacterType);
				GameObject FacilitiesObj = FacilitiesManager.Active.GetFacilitiesPerfab(type);
				if(FacilitiesObj != null)
				{
					script = FacilitiesObj.GetComponent<FacilitiesBase>();
				}
				UpdateSelectFacilitiesPosButton(script, obj, i);
			}
		}
	}

	/// <summary>
	/// 设置选择装备按钮
	/// </summary>
	private void SetSelectFacilitiesActiveButton(int index)
	{
		// An index outside 0..2 is ignored, and m_CurSelectFacilitiesIndex keeps its old value.
		if(index >= 0 && index < 3)
		{
			m_CurSelectFacilitiesIndex = index;
			for(int i = 0; i < m_selectPosList.Count; ++i)
			{
				GameObject obj = m_selectPosList[i];
				if(obj != null)
				{
					UIButton btn = obj.transform.FindChild("Button").GetComponent<UIButton>();
					PackedSprite activeBg = obj.transform.FindChild("Active").GetComponent<PackedSprite>();
					PackedSprite noActiveBg = obj.transform.FindChild("NoActive").GetComponent<PackedSprite>();

					// Only the slot whose ButtonParam equals the current index shows its Active
					// sprite. Every other slot shows NoActive.
					if(btn.ButtonParam == m_CurSelectFacilitiesIndex)
					{
						activeBg.Hide(false);
						noActiveBg.Hide(true);
					}
					else
					{
						activeBg.Hide(true);
						noActiveBg.Hide(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// 更新选择装备按钮
	/// </summary>
	private void UpdateSelectFacilitiesButton(FacilitiesBase script, GameObject go)
	{
		if(script == null || go == null)
			return;

		// Uses the same unlock rule as InitFacilitiesButton. With unlockLevel 5, wave 5 unlocks
		// the item and wave 4 keeps it locked.
		bool isLocked = true;
		if(script.unlockLevel <= DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType))
			isLocked = false; 

		bool isEquip = DataCache.CurrentPlayerInfo.IsFacilitiesEquip((int)script.m_type, (int)UICharacterSelect.SelectCharacterType);

		UIButton btn = go.transform.FindChild("Button").GetComponent<UIButton>();
		PackedSprite icon = go.transform.FindChild("ICON").GetComponent<PackedSprite>();
		// The named icon is looked up in m_facilitiesIconCollect, so InitFacilities must already
		// have created that object.
		PackedSprite normalIcon = m_facilitiesIconCollect.transform.FindChild(script.iconName).GetComponent<PackedSprite>();
		PackedSprite unlockIcon = m_facilitiesIconCollect.transform.FindChild("Unlock").GetComponent<PackedSprite>();
		SpriteText text = go.transform.FindChild("Text").GetComponent<SpriteText>();
		PackedSprite selectedFB = go.transform.FindChild("Selected").GetComponent<PackedSprite>();

		// The type is stored back on the button so that UpdateSelectFacilities can fetch this
		// row's prefab next time.
		btn.ButtonParam = (int)script.m_type;
		// Locked takes precedence over equipped. Only an unlocked, unequipped row is left
		// clickable.
		if(isLocked)
		{
			// UVs are copied only when they differ from the current ones.
			if(icon.GetUVs() != unlockIcon.GetUVs())
				icon.SetUVs(unlockIcon.GetUVs());
			text.Text = DataTables.GetTextDataByID(15, LanguageType);
			text.SetHideForScroll(false);	// 显示不能使用文字
			selectedFB.SetHideForScroll(true); // 隐藏选择标志
			btn.controlIsEnabled = false;	// 不能点击
		} 
		else if(isEquip)
		{
			// An equipped row shows its normal icon with the Selected marker, and it stays
			// disabled like a locked one.
			if(icon.GetUVs() != normalIcon.GetUVs())
				icon.SetUVs(normalIcon.GetUVs());
			text.Text = DataTables.GetTextDataByID(69, LanguageType);
			text.SetHideForScroll(false); // 显示选择文字
			selectedFB.SetHideForScroll(false); // 显示选择文字
			btn.controlIsEnabled = false; // 不能点击
		}
		else
		{
			if(icon.GetUVs() != normalIcon.GetUVs())
				icon.SetUVs(normalIcon.GetUVs());
			text.SetHideForScroll(true); // 隐藏选择文字
			selectedFB.SetHideForScroll(true); // 隐藏选择文字
			btn.controlIsEnabled = true; // 可以点击
		}
	}

	/// <summary>
	/// 更新选择装备位置按钮
	/// </summary>
	private void UpdateSelectFacilitiesPosButton(FacilitiesBase script, GameObject go, int posType)
	{
		// No null check is made on go here; UpdateSelectFacilities passes only non-null slot
		// objects.
		UIButton btn = go.transform.FindChild("Button").GetComponent<UIButton>();
		UIButton cancelBtn = go.transform.FindChild("CancelButton").GetComponent<UIButton>();
		PackedSprite activeBg = go.transform.FindChild("Active").GetComponent<PackedSprite>();
		PackedSprite noActiveBg = go.transform.FindChild("NoActive").GetComponent<PackedSprite>();
		PackedSprite icon = go.transform.FindChild("Icon").GetComponent<PackedSprite>();

		// Both the slot button and its cancel button carry the slot index, so either click can
		// tell which slot it belongs to.
		btn.ButtonParam = posType;
		cancelBtn.ButtonParam = posType;

		// An empty slot is always drawn inactive and without a cancel button, whatever
		// m_CurSelectFacilitiesIndex holds.
		if(script == null) // 隐藏装备图标
		{
			icon.Hide(true);
			activeBg.Hide(true);
			noActiveBg.Hide(false);
			cancelBtn.Hide(true);
		}
		else 	// 显示装备图标
		{
			PackedSprite normalIcon = m_facilitiesIconCollect.transform.FindChild(script.iconName).GetComponent<PackedSprite>();
			if(icon.GetUVs() != normalIcon.GetUVs())
				icon.SetUVs(normalIcon.GetUVs());
			icon.Hide(false);

			// An occupied slot is highlighted only when it is the current selection.
			if(m_CurSelectFacilitiesIndex == posType)
			{
				activeBg.Hide(false);
				noActiveBg.Hide(true);
			}
			else
			{
				activeBg.Hide(true);
				noActiveBg.Hide(false);
			}

			cancelBtn.Hide(false);
		}
	}

	// 初始化下级菜单技能
	private void InitSkillSubmenu()
	{	
		InitSubMenuBlackH(m_skillSubMenu, 0.23f);
		// The light's travel runs from 10 units left of its rest position to 12 units right of it.
		InitSubMenuBgLight(m_skillSubMenu, ref m_skillSubMenuBgLight, ref m_skillSubMenuLightStarV, ref m_skillSubMenuLightEndV, 10, 12);
		m_skillSubMenu.SetActiveRecursively(false);
	}

	// 初始化下级菜单黑色背景
	private void InitSubMenuBlackH(GameObject go, float scale)
	{
 
	}

	// 初始化下级菜单背景光：从左 leftX 处移到右 rightX 处
	private void InitSubMenuBgLight(GameObject go, ref PackedSprite light, ref Vector3 startV, ref Vector3 endV, int leftX, int rightX)
	{
		// Requires a child named BgLight on the submenu. The results are returned through ref, so
		// one method can fill the fields of each submenu.
		light = go.transform.FindChild("BgLight").GetComponent<PackedSprite>();
		// If the light rests at x = 100, startV.x becomes 90 and endV.x becomes 112. y and z keep
		// the light's local values.
		startV = light.transform.localPosition - Vector3.right * leftX;
		endV = light.transform.localPosition + Vector3.right * rightX;
	}

	private void InitSkill()
	{
		m_skillScroll = m_SkillsPanel.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
		// The collection is kept inactive and serves only as a source of icon UVs and screen
		// positions for InitSkillButton and UpdateSkillButton.
		m_skillCollect = Instantiate(m_skillCollectPerfab) as GameObject;
		m_skillCollect.SetActiveRecursively(false);
		System.Collections.Generic.List<string> list = DataCache.m_stringSkill[(int)SelectCharacterType];
		int len = 0;
		// Each row holds two skills, so the row count rounds up: 5 skills give 3 rows.
		if(list.Count % 2 == 0)
		{
			len = list.Count / 2;
		}
		else
		{
			len = list.Count / 2 + 1;
		}
		int iListIndex = 0;
		for(int i = 0; i < len; ++i)
		{
			GameObject obj = Instantiate(m_skillButtonPanel) as GameObject;
			GameObject btnUp = obj.transform.FindChild("SkillButtonUp").gameObject;
			GameObject btnDown = obj.transform.FindChild("SkillButtonDown").gameObject;
			m_skillScroll.AddItem(obj);

			// Skills fill the up button first and then the down button. With 5 skills the rows get
			// (0,1), (2,3) and (4, none).
			if(iListIndex < list.Count)
			{
				InitSkillButton(list[iListIndex], btnUp);
				++iListIndex;
			}

			if(iListIndex < list.Count)
			{
				InitSkillButton(list[iListIndex], btnDown);
				++iListIndex;
			}
			else
			{
				// Only the down button of the last row can be left empty, and that happens only
				// when the skill count is odd.
				btnDown.SetActiveRecursively(false);
			}
		}
		// The list is scrolled back to the first row before the rows are positioned.
		m_skillScroll.ScrollToItem(0, 0f);
		m_skillScroll.PositionItems();
		// The submenu is set up and deactivated after the list is built.
		InitSkillSubmenu();
	}

	private void InitSkillButton(string skillName, GameObject go)
	{
		// If no prefab or no Skill component is found, the button is left untouched.
		GameObject perfab = Actor.GetSkillPerfabObject(skillName);
		if(perfab)
		{
			Skill script = perfab.GetComponent<Skill>();
			if(script)
			{
				int unlockLevel = script.m_unlockLevel;
				bool isLocked = false;
				// Locked when unlockLevel exceeds the wave level, so equal values count as
				// unlocked.
				if(unlockLevel > DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType))
				{
					isLocked = true;
				}
		
				int skillLevel = DataCache.CurrentPlayerInfo.GetSkillLevel((int)script.m_skillType, (int)UICharacterSelect.SelectCharacterType);
				int nextSkillLevel = skillLevel + 1;
				
				SkillData curSkillData = DataTables.GetSkillData((int)script.m_skillType, skillLevel);
				// A null entry for the next level is treated below as the maximum level.
				SkillData nextSkillData = DataTables.GetSkillData((int)script.m_skillType, nextSkillLevel);
				
				PackedSprite icon = go.transform.FindChild("ICON").GetComponent<PackedSprite>();
				EZScreenPlacement iconPlacement = go.transform.FindChild("ICON").GetComponent<EZScreenPlacement>();
				// The row icon is copied from the SkillIcon child under the skill's UI_NAME in the
				// collection.
				PackedSprite normalIcon = m_skillCollect.transform.FindChild(script.UI_NAME).FindChild("SkillIcon").GetComponent<PackedSprite>();
				EZScreenPlacement normalIconPlacement = m_skillCollect.transform.FindChild(script.UI_NAME).FindChild("SkillIcon").GetComponent<EZScreenPlacement>();
				PackedSprite lockIcon = m_skillCollect.transform.FindChild("Skill_Locked").GetComponent<PackedSprite>();
				PackedSprite iconBg = go.transform.FindChild("ICON_BG").GetComponent<PackedSprite>();
				PackedSprite moneyIcon = go.transform.FindChild("MoneyIcon").GetComponent<PackedSprite>();
				EZScreenPlacement moneyIconPlacement = go.transform.FindChild("MoneyIcon").GetComponent<EZScreenPlacement>();
				UIButton btn = go.transform.FindChild("Button").GetComponent<UIButton>();
				// The skill name on the button is the key UpdateSkillButton uses to find this row
				// again.
				btn.ButtonStrParam = skillName;
				
				SpriteText lockText = go.transform.FindChild("LockedText").GetComponent<SpriteText>();
				SpriteText lockText1 = go.transform.FindChild("LockedText1").GetComponent<SpriteText>();
				SpriteText sLV = go.transform.FindChild("LV_TEXT").GetComponent<SpriteText>();
				SpriteText maxText = go.transform.FindChild("MaxText").GetComponent<SpriteText>();
				SpriteText moneyText = go.transform.FindChild("MoneyText").GetComponent<SpriteText>();
				SpriteText upGradeText = go.transform.FindChild("UpGradeText").GetComponent<SpriteText>();

				lockText.Text = DataTables.GetTextDataByID(15, LanguageType);
				sLV.Text = DataTables.GetTextDataByID((int)TextDataEnum.LEVEL, LanguageType) + skillLevel.ToString();
				maxText.Text = DataTables.GetTextDataByID(7, LanguageType);
				upGradeText.Text = DataTables.GetTextDataByID((int)TextDataEnum.UPGRADE, LanguageType);
				// Combines text 42, a space, the unlock level, a line break and text 43. An
				// unlockLevel of 8 gives "<42> 8" on the first line.
				lockText1.Text =DataTables.GetTextDataByID(42, LanguageType) + " " + unlockLevel +"\n"+DataTables.GetTextDataByID(43, LanguageType);
		
				PackedSprite newBG = go.transform.FindChild("New_BG").GetComponent<PackedSprite>();	
				SpriteText newText = go.transform.FindChild("New_Text").GetComponent<SpriteText>();
				newText.Text = DataTables.GetTextDataByID(44, LanguageType);
			
				// A null new-skill list counts as no new skills.
				System.Collections.Generic.List<short> newSkills = DataCache.CurrentPlayerInfo.GetNewSkill(UICharacterSelect.SelectCharacterType);
				bool isNew = false;
				if(newSkills != null)
				{
					if(newSkills.Contains((short)script.m_skillType) == true)
						isNew = true;	
				}
			
				if(isLocked == false)
				{
					if(nextSkillData != null)
					{
						btn.controlIsEnabled = true;
						// The price is the upgrade cost of the next level, not of the current one.
						moneyText.Text = nextSkillData.m_upgrade_cost.ToString();
						int width = (int)moneyText.GetScreenWidth(moneyText.Text);
						// Centres the coin icon by shifting it left by half the price text's
						// width: a 40-pixel price puts it at x = -20.
						moneyIconPlacement.PositionOnScreen(-width / 2, 0, 0);
						
						upGradeText.SetHideForScroll(false);
						moneyIcon.SetHideForScroll(false);
						moneyText.SetHideForScroll(false);
						
						maxText.SetHideForScroll(true);
						btn.controlIsEnabled = true;
					}
					else
					{
						btn.controlIsEnabled = false;
						maxText.SetHideForScroll(false);
						btn.controlIsEnabled = false;
						
						upGradeText.SetHideForScroll(true);
						moneyIcon.SetHideForScroll(true);
						moneyText.SetHideForScroll(true);
					}
				
					if(isNew)
					{
						newBG.SetHideForScroll(false);
						newText.SetHideForScroll(false);	
					}
					else
					{
						newBG.SetHideForScroll(true);
						newText.SetHideForScroll(true);	
					}
						
					sLV.SetHideForScroll(false);
					lockText.SetHideForScroll(true);
					lockText1.SetHideForScroll(true);
					
			 		// The screen x and y are taken from the collection's icon, while the row icon
			 		// keeps its own z.
			 		icon.SetUVs(normalIcon.GetUVs());
					iconPlacement.PositionOnScreen((int)normalIconPlacement.screenPos.x, (int)normalIconPlacement.screenPos.y, (int)iconPlacement.screenPos.z);
				}
				else
				{
					// A locked row hides and disables its button, all level and price parts, and
					// the New marker, showing only the lock texts.
					btn.controlIsEnabled = false;
					btn.SetHideForScroll(true);
					sLV.SetHideForScroll(true);
					upGradeText.SetHideForScroll(true);
					moneyIcon.SetHideForScroll(true);
					moneyText.SetHideForScroll(true);
					maxText.SetHideForScroll(true);
					
					lockText.SetHideForScroll(false);
					lockText1.SetHideForScroll(false);
					
					icon.SetUVs(lockIcon.GetUVs());
					// The lock icon goes to screen position (0, 0, -1), in place of the collection
					// icon's position.
					iconPlacement.PositionOnScreen(0, 0, -1);

					newBG.SetHideForScroll(true);
					newText.SetHideForScroll(true);	
				}
				// ICON_BG is hidden in both the locked and the unlocked branch.
				iconBg.SetHideForScroll(true);
			}
		}
	}

	/// <summary> 更新技能栏Button
 	/// </summary>
	private void UpdateSkillButton(string skillName)
	{
		GameObject perfab = Actor.GetSkillPerfabObject(skillName);
		if(perfab)
		{
			GameObject go = null;
			// Each row's up button is checked before its down button, and the first match ends the
			// search, so a duplicated skill name would update only its first row.
			for(int i = 0; i < m_skillScroll.Count; ++i)
			{
				IUIListObject item = m_skillScroll.GetItem(i);
				if(item != null)
				{
					GameObject btnUp = item.transform.FindChild("SkillButtonUp").gameObject;
					GameObject btnDown = item.transform.FindChild("SkillButtonDown").gameObject;
					
					UIButton btnComponnetUp = btnUp.transform.FindChild("Button").GetComponent<UIButton>();
					UIButton btnComponnetDown = btnDown.transform.FindChild("Button").GetComponent<UIButton>();
					
					if(btnComponnetUp.ButtonStrParam == skillName)
					{
						go = btnUp;
						break;
					}
					
					if(btnComponnetDown.ButtonStrParam == skillName)
					{
						go = btnDown;
						break;
					}
				}
			}
			
			Skill script = perfab.GetComponent<Skill>();
			
			// If no row carries this skill name, go stays null and only the list re-positioning
			// below runs.
			if(script && go)
			{
				int unlockLevel = script.m_unlockLevel;
				bool isLocked = false;
				if(unlockLevel > DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType))
				{
					isLocked = true;
				}
		
				int skillLevel = DataCache.CurrentPlayerInfo.GetSkillLevel((int)script.m_skillType, (int)UICharacterSelect.SelectCharacterType);
				int nextSkillLevel = skillLevel + 1;
				
				SkillData curSkillData = DataTables.GetSkillData((int)script.m_skillType, skillLevel);
				SkillData nextSkillData = DataTables.GetSkillData((int)script.m_skillType, nextSkillLevel);
				
				PackedSprite icon = go.transform.FindChild("ICON").GetComponent<PackedSprite>();
				EZScreenPlacement iconPlacement = go.transform.FindChild("ICON").GetComponent<EZScreenPlacement>();
				PackedSprite normalIcon = m_skillCollect.transform.FindChild(script.UI_NAME).FindChild("SkillIcon").GetComponent<PackedSprite>();
				EZScreenPlacement normalIconPlacement = m_skillCollect.transform.FindChild(script.UI_NAME).FindChild("SkillIcon").GetComponent<EZScreenPlacement>();
				PackedSprite iconBg = go.transform.FindChild("ICON_BG").GetComponent<PackedSprite>();
				PackedSprite moneyIcon = go.transform.FindChild("MoneyIcon").GetComponent<PackedSprite>();
				EZScreenPlacement moneyIconPlacement = go.transform.FindChild("MoneyIcon").GetComponent<EZScreenPlacement>();
				UIButton btn = go.transform.FindChild("Button").GetComponent<UIButton>();
				btn.ButtonStrParam = skillName;
				
				SpriteText lockText = go.transform.FindChild("LockedText").GetComponent<SpriteText>();
				SpriteText lockText1 = go.transform.FindChild("LockedText1").GetComponent<SpriteText>();
				SpriteText sLV = go.transform.FindChild("LV_TEXT").GetComponent<SpriteText>();
				SpriteText maxText = go.transform.FindChild("MaxText").GetComponent<SpriteText>();
											SpriteText moneyText = go.transform.FindChild("MoneyText").GetComponent<SpriteText>();
				SpriteText upGradeText = go.transform.FindChild("UpGradeText").GetComponent<SpriteText>();
				
				// The level text is refreshed whether or not the skill is locked.
				sLV.Text = DataTables.GetTextDataByID((int)TextDataEnum.LEVEL, LanguageType) + skillLevel.ToString();
						
				// Only unlocked rows are changed. A locked row keeps the state InitSkillButton
				// gave it.
				if(isLocked == false)
				{
					if(nextSkillData != null)
					{
						moneyText.Text = nextSkillData.m_upgrade_cost.ToString();
						int width = (int)moneyText.GetScreenWidth(moneyText.Text);
						// Same centring rule as in InitSkillButton: the icon is shifted left by
						// half the price text's width.
						moneyIconPlacement.PositionOnScreen(-width / 2, 0, 0);
						
						upGradeText.SetHideForScroll(false);
						moneyIcon.SetHideForScroll(false);
						moneyText.SetHideForScroll(false);
						
						maxText.SetHideForScroll(true);
						btn.controlIsEnabled = true;
					}
					else
					{
						maxText.SetHideForScroll(false);
						btn.controlIsEnabled = false;
						
						upGradeText.SetHideForScroll(true);
						moneyIcon.SetHideForScroll(true);
						moneyText.SetHideForScroll(true);
					}
				
					sLV.SetHideForScroll(false);
					lockText.SetHideForScroll(true);
					lockText1.SetHideForScroll(true);
				}
			}

			// Runs whenever the prefab was found, even when no row matched.
			m_skillScroll.PositionItems();
		}
	}

	// 初始化物品
	private void InitFacilities() // 08-01-2011
	{
		// Reset here and set to true by InitFacilitiesButton as soon as any built facility is
		// unlocked.
		isFacilitiesUnlock = false;
		m_facilitiesScroll = m_FacilitiesPanel.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
		// Created before any button is filled, because InitFacilitiesButton and
		// UpdateSelectFacilitiesButton copy UVs from it.
		m_facilitiesIconCollect = Instantiate(m_facilitiesIconCollectPerfab) as GameObject;
		m_facilitiesIconCollect.SetActiveRecursively(false);
		
		FacilitiesManager facMag = m_facilitiesManger.GetComponent<FacilitiesManager>();
		// Start is called directly here instead of waiting for Unity's own callback, and this
		// happens before FacilitiesManager.Active is read.
		facMag.Start();
		
		// When Active is null, no facility rows are made, but the submenu is still set up below.
		if(FacilitiesManager.Active != null)
		{
			// Types 1, 2 and 3 are requested, and type 0 is skipped.
			for(int i = 0; i < 4; ++i)
			{
				if( i == 0 )
				{
					continue;
				}

				GameObject perfab = FacilitiesManager.Active.GetFacilitiesPerfab(i);
				if(perfab)
				{
					FacilitiesBase script = perfab.GetComponent<FacilitiesBase>();
					if(script)
					{
						GameObject facilitiesButton = Instantiate(m_facilitiesButton) as GameObject;
						InitFacilitiesButton(script, facilitiesButton);
						m_facilitiesScroll.AddItem(facilitiesButton);
					}
				}
			}
			// Repositioning happens once after all rows are added, followed by a scroll to the
			// first row.
			m_facilitiesScroll.RepositionItems();
			m_facilitiesScroll.ScrollToItem(0, 0f);
		}

		InitSubMenuBlackH(m_facilitiesSubMenu, 0.34f);
		// Gives the facility submenu the same light travel as the skill submenu, 10 left and 12
		// right.
		InitSubMenuBgLight(m_facilitiesSubMenu, ref m_facilitiesSubMenuBgLight, ref m_facilitiesSubMenuLightStarV, ref m_facilitiesSubMenuLightEndV, 10, 12);	
		m_facilitiesSubMenu.SetActiveRecursively(false);
	}

	// 初始化物品按钮
	private void InitFacilitiesButton(FacilitiesBase Scripte, GameObject facilitiesButton)
	{
		if(Scripte == null || facilitiesButton == null)
			return;

		// An item counts as unlocked when wave >= unlockLevel, the same rule as
		// UpdateSelectFacilitiesButton.
		bool isLocked = true;
		int wave		= DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
		int facType = (int)Scripte.m_type;
		if(wave >= Scripte.unlockLevel)
		{
			isLocked = false;
		}

		UIButton btn = facilitiesButton.transform.FindChild("Button").GetComponent<UIButton>();
		// The facility type on the button is what UpdateFacilitiesButton matches against.
		btn.ButtonParam = facType;
		PackedSprite facilitiesIcon = facilitiesButton.transform.FindChild("ICON").GetComponent<PackedSprite>();
		PackedSprite facilitiesMoneyIcon = facilitiesButton.transform.FindChild("MoneyIcon").GetComponent<PackedSprite>();
		EZScreenPlacement facilitiesMoneyIconPlacement = facilitiesMoneyIcon.GetComponent<EZScreenPlacement>();
		SpriteText LV_TEXT = facilitiesButton.transform.FindChild("LV_TEXT").GetComponent<SpriteText>();
		SpriteText facilitiesMaxText = facilitiesButton.transform.FindChild("MaxText").GetComponent<SpriteText>();
		SpriteText facilitiesUpGradeText = facilitiesButton.transform.FindChild("UpGradeText").GetComponent<SpriteText>();
		SpriteText facilitiesMoneyText = facilitiesButton.transform.FindChild("MoneyText").GetComponent<SpriteText>();
		SpriteText facilitiesLockedText = facilitiesButton.transform.FindChild("LockedText").GetComponent<SpriteText>();
		SpriteText facilitiesUnLockText = facilitiesButton.transform.FindChild("UnLockText").GetComponent<SpriteText>();

		PackedSprite newBG = facilitiesButton.transform.FindChild("New_BG").GetComponent<PackedSprite>();	
		SpriteText newText = facilitiesButton.transform.FindChild("New_Text").GetComponent<SpriteText>();
		newText.Text = DataTables.GetTextDataByID(44, LanguageType);

		// Built the same way as the skill unlock text: text 42, the unlock level, a line break,
		// then text 43.
		facilitiesUnLockText.Text = DataTables.GetTextDataByID(42, LanguageType) + " " + Scripte.unlockLevel +"\n"+DataTables.GetTextDataByID(43, LanguageType);
		System.Collections.Generic.List<short> newFacilities = DataCache.CurrentPlayerInfo.GetNewFacilities(UICharacterSelect.SelectCharacterType);
		bool isNew = false;
		// A null new-facility list counts as no new facilities.
		if(newFacilities != null)
		{
			if(newFacilities.Contains((short)Scripte.m_type) == true)
				isNew = true;	
		}
		if(isLocked == true)
		{
			// A locked row's button colour keeps its RGB, and its alpha drops to 0.5.
			Color btnColor = btn.Color;
			btnColor.a = 0.5f;
			btn.SetColor(btnColor);

			facilitiesIcon.SetUVs(m_facilitiesIconCollect.transform.FindChild("Unlock").GetComponent<PackedSprite>().GetUVs());	
			// Each level and price part is flagged IsNeedAlwayHide and hidden, while only the
			// unlock text stays visible.
			LV_TEXT.IsNeedAlwayHide = true;
			LV_TEXT.Hide(true);
			facilitiesMoneyText.IsNeedAlwayHide = true;
			facilitiesMoneyText.Hide(true);
			facilitiesUpGradeText.IsNeedAlwayHide = true;
			facilitiesUpGradeText.Hide(true);
			facilitiesMaxText.IsNeedAlwayHide = true;
			facilitiesMaxText.Hide(true);
			facilitiesMoneyIcon.IsNeedAlwayHide = true;
			facilitiesMoneyIcon.Hide(true);
			btn.SetHideForScroll(true);

			facilitiesUnLockText.SetHideForScroll(false);
			newBG.SetHideForScroll(true);
			newText.SetHideForScroll(true);	
		}
		else
		{
		 	if(isNew)
			{
				newBG.SetHideForScroll(false);
				newText.SetHideForScroll(false);	
			}
			else
			{
				newBG.SetHideForScroll(true);
				newText.SetHideForScroll(true);	
			}
			
			// One unlocked facility is enough to set this flag for the whole list.
			isFacilitiesUnlock = true;
			facilitiesIcon.SetUVs(m_facilitiesIconCollect.transform.FindChild(Scripte.iconName).GetComponent<PackedSprite>().GetUVs());

			facilitiesLockedText.IsNeedAlwayHide = true;
			facilitiesLockedText.Hide(true);
			facilitiesUnLockText.SetHideForScroll(true);
			btn.SetHideForScroll(false);
		}

		// Level data is read for locked rows too. Their price parts are already hidden, so only
		// the texts change.
		int curLevel = DataCache.CurrentPlayerInfo.GetFacilitiesLevel(facType, (int)UICharacterSelect.SelectCharacterType);
		FacilitiesData curLevelData = DataTables.GetFacilitiesData(facType, curLevel);
		FacilitiesData nextLevelData = DataTables.GetFacilitiesData(facType, curLevel + 1);
	
		LV_TEXT.Text = DataTables.GetTextDataByID((int)TextDataEnum.LEVEL, LanguageType) + curLevel.ToString();
		facilitiesMaxText.Text = DataTables.GetTextDataByID(7, LanguageType);
		facilitiesUpGradeText.Text = DataTables.GetTextDataByID((int)TextDataEnum.UPGRADE, LanguageType);
		facilitiesLockedText.Text = DataTables.GetTextDataByID(15, LanguageType);
		
		// If there is no data for the current level, the price and max parts are left as they are.
		if(curLevelData != null)
		{
			// With a next level, the next level's cost is shown and MaxText is hidden. Without
			// one, the upgrade, price and coin parts are hidden and MaxText is left as it is.
			if(nextLevelData != null)
			{
				facilitiesMoneyText.Text = nextLevelData.m_upgradeCost.ToString();
				int width = (int)facilitiesMoneyText.GetScreenWidth(facilitiesMoneyText.Text);
				// Same centring rule as the skill rows: a 40-pixel price puts the coin icon at x =
				// -20.
				facilitiesMoneyIconPlacement.PositionOnScreen(-width / 2, 0, 0);
				facilitiesMaxText.IsNeedAlwayHide = true;
				facilitiesMaxText.Hide(true);
			}
			else
			{
				facilitiesUpGradeText.IsNeedAlwayHide = true;
				facilitiesUpGradeText.Hide(true);
				facilitiesMoneyText.IsNeedAlwayHide = true;
				facilitiesMoneyText.Hide(true);
				facilitiesMoneyIcon.IsNeedAlwayHide = true;
				facilitiesMoneyIcon.Hide(true);
			}
		}
	}

	/// <summary> 更新物品栏Button
	/// </summary>
	private void UpdateFacilitiesButton(int type)
	{
		// All rows are scanned and matched on the facility type stored in ButtonParam by
		// InitFacilitiesButton.
		for(int i = 0; i < m_facilitiesScroll.Count; ++i)
		{
			IUIListObject listItem = m_facilitiesScroll.GetItem(i);
			if(listItem != null)
			{
				UIButton btn = listItem.gameObject.transform.FindChild("Button").GetComponent<UIButton>();
				GameObject obj = listItem.gameObject;
				if(btn != null)
				{
					if(btn.ButtonParam == type)
					{
						PackedSprite facilitiesMoneyIcon = obj.transform.FindChild("MoneyIcon").GetComponent<PackedSprite>();
						EZScreenPlacement facilitiesMoneyIconPlacement = facilitiesMoneyIcon.GetComponent<EZScreenPlacement>();
						SpriteText LV_TEXT = obj.transform.FindChild("LV_TEXT").GetComponent<SpriteText>();
						SpriteText facilitiesMaxText = obj.transform.FindChild("MaxText").GetComponent<SpriteText>();
						SpriteText facilitiesUpGradeText = obj.transform.FindChild("UpGradeText").GetComponent<SpriteText>();
						SpriteText facilitiesMoneyText = obj.transform.FindChild("MoneyText").GetComponent<SpriteText>();
						// The level is read again from player data, so this shows whatever level
						// the player data holds at this point.
						int curLevel = DataCache.CurrentPlayerInfo.GetFacilitiesLevel(type, (int)UICharacterSelect.SelectCharacterType);
						FacilitiesData curLevelData = DataTables.GetFacilitiesData(type, curLevel);
						FacilitiesData nextLevelData = DataTables.GetFacilitiesData(type, curLevel + 1);

						LV_TEXT.Text = DataTables.GetTextDataByID((int)TextDataEnum.LEVEL, LanguageType) +curLevel.ToString();
						
						if(curLevelData != null)
						{
							if(nextLevelData != null)
							{
								facilitiesMoneyText.Text = nextLevelData.m_upgradeCost.ToString();
								int width = (int)facilitiesMoneyText.GetScreenWidth(facilitiesMoneyText.Text);
								facilitiesMoneyIconPlacement.PositionOnScreen(-width / 2, 0, 0);
								facilitiesMaxText.IsNeedAlwayHide = true;
								facilitiesMaxText.Hide(true);
							}
							else
							{
								// At maximum level MaxText is shown again, with its
								// IsNeedAlwayHide flag cleared. InitFacilitiesButton does not do
								// this step.
								facilitiesUpGradeText.IsNeedAlwayHide = true;
								facilitiesUpGradeText.Hide(true);
								facilitiesMoneyText.IsNeedAlwayHide = true;
								facilitiesMoneyText.Hide(true);
								facilitiesMoneyIcon.IsNeedAlwayHide = true;
								facilitiesMoneyIcon.Hide(true);
								facilitiesMaxText.IsNeedAlwayHide = false;
								facilitiesMaxText.Hide(false);
							}
						}						
					}
				}
				// This call sits inside the loop, so it runs for every non-null row visited, not
				// only the matching one.
				m_facilitiesScroll.RepositionItems(); 
			}
		}
	}

	// 初始化服装
	private void InitOutfits()
	{
		// The upper list and the lower list each come from a ScrollList child of their own panel.
		m_outfitsUpScroll = m_OutfitsPanelUp.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
		m_outfitsDownScroll = m_OutfitsPanelDown.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
		
		// The Explode character gets its own outfit collection, and every other character type
		// gets the gunner collection.
		if(SelectCharacterType == Global.CharIndex.Explode)
			m_outfitsCollect = Instantiate(m_ExplodOutfitsCollectPerfab) as GameObject;
		else
			m_outfitsCollect = Instantiate(m_GunerOutfitsCollectPerfab) as GameObject;
		
		// 0:上层  1:下层 2:头盔
		System.Collections.Generic.List<string> upList = new System.Collections.Generic.List<string>();
		// 头盔
		System.Collections.Generic.List<string> pantsList = DataCache.m_stringArmor[(int)SelectCharacterType, (int)Armor.Category.Pants];
		// Only hats and upper pieces go into the upper list; pants fill the lower list.
		System.Collections.Generic.List<string> hatList = DataCache.m_stringArmor[(int)SelectCharacterType, (int)Armor.Category.Hat];
		System.Collections.Generic.List<string> upperList = DataCache.m_stringArmor[(int)SelectCharacterType, (int)Armor.Category.Upper];
		
		// The upper list alternates hats and upper pieces, and the longer list's extras go at the
		// end. Hats [H0,H1,H2] with uppers [U0] give H0, U0, H1, H2.
		int c1 = hatList.Count;
		int c2 = upperList.Count;
		int max = c1 > c2 ? c1 : c2;
		for(int i = 0; i < max; ++i)
		{
			if(i < c1)
				upList.Add(hatList[i]);
			if(i < c2)
				upList.Add(upperList[i]);
		}

		// Both lists are filled from the same outfit collection instantiated above.
		InitOutfitsList(upList, m_outfitsUpScroll);
		InitOutfitsList(pantsList, m_outfitsDownScroll);
		
		InitSubMenuBgLight(m_outfitesSubmenu, ref m_outfitesSubMenuBgLight, ref m_outfitesSubMenuLightStarV, ref m_outfitesSubMenuLightEndV, 10, 12);
		m_outfitesSubmenu.SetActiveRecursively(false);
		// The collection is deactivated only after both lists are built from it.
		m_outfitsCollect.SetActiveRecursively(false);
	}

	// 初始化服装按钮
	private void InitOutfitsList(System.Collections.Generic.List<string> list, UIScrollList UIList)
	{
		// A null list or scroll list leaves nothing to build.
		if(list == null || UIList == null)
			return;
		
		for(int i = 0; i < list.Count; ++i)
		{
			string name = list[i];
			// The equip type is worked out from the item name itself, both for the prefab lookup
			// and for InitEquipButton.
			GameObject perfab = Actor.GetEquipPerfabObject(name, GetEquipTypeWithName(name), SelectCharacterType);
			// Names with no prefab or no Equipment component are skipped, so a list can end up
			// with fewer rows than names.
			if(perfab)
			{
				Equipment script = perfab.GetComponent<Equipment>();
				if(script)
				{
					GameObject obj = Instantiate(m_outfitesButton) as GameObject;
					// The row container carries the item name in StrParam, much as skill rows
					// carry theirs in ButtonStrParam.
					obj.GetComponent<UIListItemContainer>().StrParam = name;
					InitEquipButton(obj, script, name, GetEquipTypeWithName(name), m_outfitsCollect);
					UIList.AddItem(obj);
				}
			}
		}
		// The list is scrolled back to the first row, then positioned, once all rows are added.
		UIList.ScrollToItem(0, 0f);
		UIList.PositionItems();	
	}
}
