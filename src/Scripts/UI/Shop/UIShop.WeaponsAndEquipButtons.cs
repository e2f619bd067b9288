/*
 * Builds the shop's weapon panel and keeps each equipment row's buttons and markers in step with
 * the player's equipment status. InitWeaponPanel creates the icon-collection objects, fills two
 * weapon slots (A in the upper panel, B in the lower) with level, attack and next-level cost, then
 * creates one row per weapon name. Names containing "_A_" go to the upper scroll list and all
 * others to the lower one. InitEquipButton lays out a new row once: lock state, price icon, item
 * icon, description and the one visible action button. UpdateEquipItem later re-applies only the
 * status-driven visibility to an existing row, using GetEquipTypeWithName to find the item's
 * prefab from its name.
 */
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public partial class UIShop : MonoBehaviour
{
	/// <summary>
	/// Only the Explode character gets the explode weapon collection; every other character type
	/// gets the gunner collection. Rows copy sprite UVs out of this collection, so it stays active
	/// until all rows are built.
	/// </summary>
	void InitWeaponPanel()
	{
		if(SelectCharacterType==Global.CharIndex.Explode)
		{
			m_weaponCollect=GameObject.Instantiate(m_ExplodWeaponCollectPerfab) as GameObject;
		}
		else{
			m_weaponCollect=GameObject.Instantiate(m_GunerWeaponCollectPerfab) as GameObject;	
		}
		// Also a source of UVs, for the two slot icons; it is deactivated at the end of this
		// method.
		m_weaponTypeIconCollect=GameObject.Instantiate(m_weaponTypeIconCollectPerfab) as GameObject;
		m_weaponDownScroll=m_WeaponPanelDown.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
		m_weaponUpScroll=m_WeaponPanelUp.transform.FindChild("ScrollList").GetComponent<UIScrollList>();
		// Weapon names for the selected character, indexed by the character enum's integer value;
		// this list drives the row loop below.
		List<string> weaponlist=DataCache.m_stringWeapon[(int)SelectCharacterType];
		GameObject go=null;

		// Slot A's labels sit under "WeaponA" in the upper panel and slot B's under "WeaponB" in
		// the lower panel; the child names must match the prefab exactly.
		Transform upParentTransform=m_WeaponPanelUp.transform.FindChild("WeaponA");
		Transform downParentTransform=m_WeaponPanelDown.transform.FindChild("WeaponB");
		m_weaponALevelText=upParentTransform.FindChild("Level_text").GetComponent<SpriteText>();
		m_weaponAAtkText=upParentTransform.FindChild("Atk_text").GetComponent<SpriteText>();
		m_weaponAMoneyText=upParentTransform.FindChild("Money_text").GetComponent<SpriteText>();
		// The same "Moneyicon" child supplies both the placement component, used to shift it
		// beside the price, and the sprite, used to hide it.
		m_weaponAMoneyIconSP=upParentTransform.FindChild("Moneyicon").GetComponent<EZScreenPlacement>();
		m_weaponAMoneyIcon=upParentTransform.FindChild("Moneyicon").GetComponent<PackedSprite>();
		m_weaponAUpgradText=upParentTransform.FindChild("Upgrad_text").GetComponent<SpriteText>();
		PackedSprite weaponAIcon=upParentTransform.FindChild("icon").GetComponent<PackedSprite>();
		m_weaponAMaxText=upParentTransform.FindChild("Max_text").GetComponent<SpriteText>();
		
		m_weaponBLevelText=downParentTransform.FindChild("Level_text").GetComponent<SpriteText>();
		m_weaponBAtkText=downParentTransform.FindChild("Atk_text").GetComponent<SpriteText>();
		m_weaponBMoneyText=downParentTransform.FindChild("Money_text").GetComponent<SpriteText>();
		m_weaponBMoneyIconSP=downParentTransform.FindChild("Moneyicon").GetComponent<EZScreenPlacement>();
		m_weaponBMoneyIcon=downParentTransform.FindChild("Moneyicon").GetComponent<PackedSprite>();
		m_weaponBUpgradText=downParentTransform.FindChild("Upgrad_text").GetComponent<SpriteText>();
		PackedSprite weaponBIcon=downParentTransform.FindChild("icon").GetComponent<PackedSprite>();
		m_weaponBMaxText=downParentTransform.FindChild("Max_text").GetComponent<SpriteText>();	
		
		m_weaponAUpgradText.Text=DataTables.GetTextDataByID((int)TextDataEnum.UPGRADE,LanguageType);
		m_weaponBUpgradText.Text=DataTables.GetTextDataByID((int)TextDataEnum.UPGRADE,LanguageType);
		m_weaponAMaxText.Text=DataTables.GetTextDataByID(7,LanguageType);
		m_weaponBMaxText.Text=DataTables.GetTextDataByID(7,LanguageType);
		// Only Gunner takes the "Guner" slot icons; every other character type takes the "Explod"
		// ones.
		if(SelectCharacterType==Global.CharIndex.Gunner)
		{
			weaponAIcon.SetUVs(m_weaponTypeIconCollect.transform.FindChild("GunerWeaponA").GetComponent<PackedSprite>().GetUVs());
			weaponBIcon.SetUVs(m_weaponTypeIconCollect.transform.FindChild("GunerWeaponB").GetComponent<PackedSprite>().GetUVs());
		}else {
			weaponAIcon.SetUVs(m_weaponTypeIconCollect.transform.FindChild("ExplodWeaponA").GetComponent<PackedSprite>().GetUVs());
			weaponBIcon.SetUVs(m_weaponTypeIconCollect.transform.FindChild("ExplodWeaponB").GetComponent<PackedSprite>().GetUVs());	
		}
		 
		// Slot levels come from the player's saved data. The base attack comes from the weapon
		// table row for that level, truncated to int.
		int weaponALevel=DataCache.CurrentPlayerInfo.GetWeaponLevel(SelectCharacterType,Global.WeaponType.Weapon_1);
		int weaponBLevel=DataCache.CurrentPlayerInfo.GetWeaponLevel(SelectCharacterType,Global.WeaponType.Weapon_2);		
		int weaponAAtk=(int)DataTables.GetWeaponData(SelectCharacterType,Global.WeaponType.Weapon_1,weaponALevel).m_atkPow;
		int weaponBAtk=(int)DataTables.GetWeaponData(SelectCharacterType,Global.WeaponType.Weapon_2,weaponBLevel).m_atkPow;
		// The label is the localized prefix with the level number appended directly, for example
		// prefix + 3.
		m_weaponALevelText.Text=DataTables.GetTextDataByID((int)TextDataEnum.LEVEL,LanguageType)+weaponALevel;
		m_weaponBLevelText.Text=DataTables.GetTextDataByID((int)TextDataEnum.LEVEL,LanguageType)+weaponBLevel;
		// Looks up the next level's row. A null result means the slot is at its last level, so
		// price, upgrade text and coin icon are hidden and the max text is shown.
		WeaponData tempWeaponData=DataTables.GetWeaponData(SelectCharacterType,Global.WeaponType.Weapon_1,weaponALevel+1);
		if(tempWeaponData==null)
		{
			m_weaponAMoneyText.Hide(true);
			m_weaponAUpgradText.Hide(true);
			m_weaponAMoneyIcon.Hide(true);
			m_weaponAMaxText.Hide(false);	
		}
		else{
			m_weaponAMoneyText.Text=tempWeaponData.m_cost.ToString();
			
			// Shifts the coin icon left by half the price text's screen width so it sits beside
			// the centred number. For example, a width of 41 gives -41/2 = -20 in integer
			// division.
			int length=(int)m_weaponAMoneyText.GetScreenWidth(m_weaponAMoneyText.Text);
			m_weaponAMoneyIconSP.PositionOnScreen(-length/2,0,0);
			m_weaponAMoneyText.Hide(false);
			m_weaponAUpgradText.Hide(false);
			m_weaponAMaxText.Hide(true);
			
		}
		// Slot B follows the same next-level check as slot A.
		tempWeaponData=DataTables.GetWeaponData(SelectCharacterType,Global.WeaponType.Weapon_2,weaponBLevel+1);
		if(tempWeaponData==null)
		{
			m_weaponBMoneyIcon.Hide(true);
			m_weaponBMoneyText.Hide(true);
			m_weaponBUpgradText.Hide(true);
			m_weaponBMaxText.Hide(false);	
		}
		else{
			m_weaponBMoneyText.Text=tempWeaponData.m_cost.ToString();
			int length=(int)m_weaponBMoneyText.GetScreenWidth(m_weaponBMoneyText.Text);
			m_weaponBMoneyIconSP.PositionOnScreen(-length/2,0,0);
			m_weaponBMoneyText.Hide(false);
			m_weaponBUpgradText.Hide(false);
			m_weaponBMaxText.Hide(true);
		}
		int upCount=0;
		int downCount=0;
		for(int i=0;i<weaponlist.Count;i++)
		{
			string weaponName=weaponlist[i];
			// Names with no prefab, or whose prefab has no Equipment component, are skipped and
			// get no row.
			GameObject equipPerfab=Actor.GetEquipPerfabObject(weaponName,Actor.EquipEnum.Weapon,SelectCharacterType);
			if(equipPerfab)
			{
				Equipment equipScript=equipPerfab.GetComponent<Equipment>();
				if(equipScript)
				{
					go=Instantiate(m_weaponButton) as GameObject;
					PlayerInfo.EquipmentStatus es=DataCache.CurrentPlayerInfo.GetEquipStatus(weaponName);
					// The row container carries the weapon name so that later handlers can tell
					// which item the row belongs to.
					go.GetComponent<UIListItemContainer>().StrParam=weaponName;
					InitEquipButton(go,equipScript,weaponName,Actor.EquipEnum.Weapon,m_weaponCollect);
					// Any name without "_A_" lands in the lower list, including names that have
					// neither "_A_" nor "_B_".
					if(weaponName.Contains("_A_"))
					{
						m_weaponUpScroll.AddItem(go);
						// Only Equipped or Prepared items add their attack to the slot total;
						// Owned items do not. Each bonus is truncated to int before it is added,
						// for example 12 + 3.7 gives 15.
						if(es==PlayerInfo.EquipmentStatus.Equipped
						  ||es==PlayerInfo.EquipmentStatus.Prepared)
						{
							weaponAAtk+=(int)equipScript.m_attackPower;	
						}
						
						upCount++;
					}
					else{
						m_weaponDownScroll.AddItem(go);
						if(es==PlayerInfo.EquipmentStatus.Equipped
						  ||es==PlayerInfo.EquipmentStatus.Prepared)
						{
							weaponBAtk+=(int)equipScript.m_attackPower;	
						}
						downCount++;	
					}
				}
			}
		}
		// Attack labels are written after the loop so they include the equipped bonuses.
		m_weaponAAtkText.Text=DataTables.GetTextDataByID((int)TextDataEnum.ATTACK,LanguageType)+weaponAAtk;
		m_weaponBAtkText.Text=DataTables.GetTextDataByID((int)TextDataEnum.ATTACK,LanguageType)+weaponBAtk;
		// Deactivated only now, because every InitEquipButton call above has already copied its
		// UVs.
		m_weaponCollect.SetActiveRecursively(false);
		// Resets each list to its first item and lays out the rows that were just added.
		m_weaponDownScroll.ScrollToItem(0,0);
		m_weaponDownScroll.PositionItems();
		m_weaponUpScroll.ScrollToItem(0,0);
		m_weaponUpScroll.PositionItems();
		
		// Fills the preview submenu's background-light fields through ref before the submenu is
		// hidden.
		InitSubMenuBgLight(m_weaponPrevieSubmenu,ref m_weaponPrevieSubMenuBgLight,ref m_weaponPrevieSubMenuLightStarV,ref    m_weaponPrevieSubMenuLightEndV,
		10,12);
		m_weaponPrevieSubmenu.SetActiveRecursively(false);
		m_weaponTypeIconCollect.SetActiveRecursively(false);
		
		// Runs last, after both lists are filled and the collections are hidden.
		UpdateWeaponList("_B_");
	}
	/// <summary>
	/// Returns without changes if the row, the script or the icon collection is null. Unlock
	/// compares the item's unlock level with the wave level stored for
	/// UICharacterSelect.SelectCharacterType. For example, an unlock level of 5 is unlocked at wave
	/// 5 and locked at wave 4.
	/// </summary>
	private void InitEquipButton(GameObject go,Equipment equipScript,string equipName
	,Actor.EquipEnum equipType,GameObject iconCollect
	)
	{
		if((go==null)||(equipScript==null)||(iconCollect==null))
		{
			return;	
		}
		bool bUnlocked=false;
		int currentWaveLevel=DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
		if(equipScript.m_unlockLevel<=currentWaveLevel)
		{
			bUnlocked=true;	
		}
		PlayerInfo.EquipmentStatus es=DataCache.CurrentPlayerInfo.GetEquipStatus(equipName);
		
		// Child names are looked up exactly as they stand, including "PrevieButtonText". A missing
		// child makes the following GetComponent call throw.
		UIButton equipButton=go.transform.FindChild("EquipButton").GetComponent<UIButton>();
		SpriteText equipButtonText=go.transform.FindChild("EquipButtonText").GetComponent<SpriteText>();
		UIButton equipedButton=go.transform.FindChild("EquipedButton").GetComponent<UIButton>();
		SpriteText equipedButtonText=go.transform.FindChild("EquipedButtonText").GetComponent<SpriteText>();
		UIButton lockButton=go.transform.FindChild("LockButton").GetComponent<UIButton>();
		SpriteText lockButtonText=go.transform.FindChild("LockButtonText").GetComponent<SpriteText>();
		UIButton previewButton=go.transform.FindChild("PreviewButton").GetComponent<UIButton>();
		SpriteText previewButtonText=go.transform.FindChild("PrevieButtonText").GetComponent<SpriteText>();
		SpriteText descText=go.transform.FindChild("DescribeText").GetComponent<SpriteText>();
		PackedSprite unlockIcon=go.transform.FindChild("UnlockIcon").GetComponent<PackedSprite>();
		PackedSprite equipIcon=go.transform.FindChild("Icon").GetComponent<PackedSprite>();
		PackedSprite ownIcon=go.transform.FindChild("OwnIcon").GetComponent<PackedSprite>();
		PackedSprite equipedIcon=go.transform.FindChild("EquipIcon").GetComponent<PackedSprite>();
		PackedSprite hardMoneyIcon=go.transform.FindChild("HardMoneyIcon").GetComponent<PackedSprite>();
		PackedSprite softMoneyIcon=go.transform.FindChild("MoneyIcon").GetComponent<PackedSprite>();
		
		equipButtonText.Text=DataTables.GetTextDataByID(13,LanguageType);
		equipedButtonText.Text=DataTables.GetTextDataByID(14,LanguageType);
		lockButtonText.Text=DataTables.GetTextDataByID(15,LanguageType);
		
		// A price is shown only for an unlocked item the player does not hold in any status. Hard
		// currency wins when both prices are above zero: hard 10 and soft 500 shows 10 with the
		// hard icon.
		if(bUnlocked&&(es!=PlayerInfo.EquipmentStatus.Equipped)&&(es!=PlayerInfo.EquipmentStatus.Prepared)&&(es!=PlayerInfo.EquipmentStatus.Owned))
		{
			if(equipScript.m_hardCurrency>0)
			{
				previewButtonText.Text=equipScript.m_hardCurrency.ToString();
				int length=(int)previewButtonText.GetScreenWidth(previewButtonText.Text);
				// Same centring as the slot prices: the coin moves left by half the price text's
				// width.
				hardMoneyIcon.GetComponent<EZScreenPlacement>().PositionOnScreen(new Vector3(-length/2,0,0));
				hardMoneyIcon.IsNeedAlwayHide=false;
				hardMoneyIcon.Hide(false);
				softMoneyIcon.IsNeedAlwayHide=true;
				softMoneyIcon.Hide(true);
			}
			else if(equipScript.m_softCurrency>0)
			{
				previewButtonText.Text=equipScript.m_softCurrency.ToString();
				int length=(int)previewButtonText.GetScreenWidth(previewButtonText.Text);
				softMoneyIcon.GetComponent<EZScreenPlacement>().PositionOnScreen(new Vector3(-length/2,0,0));
				hardMoneyIcon.IsNeedAlwayHide=true;
				hardMoneyIcon.Hide(true);
				softMoneyIcon.IsNeedAlwayHide=false;
				softMoneyIcon.Hide(false);
			}
			else{
				// When neither price is above zero, the text is set to this literal and neither
				// coin icon is changed.
				previewButtonText.Text="Error";
			}
		}
		else{
			// Held or locked items show no coin at all; the flag is set together with Hide so both
			// agree on the hidden state.
			softMoneyIcon.IsNeedAlwayHide=true;
			softMoneyIcon.Hide(true);
			hardMoneyIcon.IsNeedAlwayHide=true;
			hardMoneyIcon.Hide(true);
		}
		
		// Picks the lock artwork by item type; weapons split on "_A_" again. Enum values with no
		// case here leave the lock icon unchanged.
		switch(equipType)
		{
		case Actor.EquipEnum.Weapon:
			if(equipName.Contains("_A_"))
			{
				unlockIcon.SetUVs(iconCollect.transform.FindChild("A_Lock").GetComponent<PackedSprite>().GetUVs());	
			}
			else{
				unlockIcon.SetUVs(iconCollect.transform.FindChild("B_Lock").GetComponent<PackedSprite>().GetUVs());	
			}
			break;
		case Actor.EquipEnum.Hat:
			unlockIcon.SetUVs(iconCollect.transform.FindChild("Hat_Locked").GetComponent<PackedSprite>().GetUVs());	
			break;
		case Actor.EquipEnum.Pants:
			unlockIcon.SetUVs(iconCollect.transform.FindChild("Pants_Locked").GetComponent<PackedSprite>().GetUVs());	
			break;
		case Actor.EquipEnum.Upper:
			unlockIcon.SetUVs(iconCollect.transform.FindChild("Upper_Locked").GetComponent<PackedSprite>().GetUVs());	
			break;
		}
		
		PackedSprite uvIconPS=null;
		// The item's own icon is found in the collection by the prefab's m_IconName, so that child
		// must exist there.
		uvIconPS=iconCollect.transform.FindChild(equipScript.m_IconName).GetComponent<PackedSprite>();
		
		PackedSprite ownEffectPS=go.transform.FindChild("OwnEffect").GetComponent<PackedSprite>();
		SpriteText ownEffectText=go.transform.FindChild("OwnEffectText").GetComponent<SpriteText>();
		ownEffectText.Text=DataTables.GetTextDataByID(45,LanguageType);
		
		// All three clickable buttons carry the item name as their string parameter.
		previewButton.ButtonStrParam=equipName;
		equipButton.ButtonStrParam=equipName;
		equipedButton.ButtonStrParam=equipName;
		equipIcon.SetUVs(uvIconPS.GetUVs());
		
		// Status overlays start hidden and are revealed below only for the matching status.
		ownIcon.SetHideForScroll(true);
		equipedIcon.SetHideForScroll(true);
		ownEffectPS.SetHideForScroll(true);
		ownEffectText.SetHideForScroll(true);
		// Holding an item overrides the wave-level lock, so a held item shows its stats even below
		// its unlock level. Weapons show attack power and other types show hp, each after a
		// localized prefix.
		if(bUnlocked||
		   es==PlayerInfo.EquipmentStatus.Equipped||
		   es==PlayerInfo.EquipmentStatus.Prepared||
		   es==PlayerInfo.EquipmentStatus.Owned)
		{
			if(equipType==Actor.EquipEnum.Weapon)
				descText.Text=DataTables.GetTextDataByID(245,LanguageType)+equipScript.m_attackPower;
			else
				descText.Text=DataTables.GetTextDataByID(246,LanguageType)+equipScript.m_hp;
			unlockIcon.SetHideForScroll(true);
			equipIcon.SetHideForScroll(false);
			if((es==PlayerInfo.EquipmentStatus.Equipped)||(es==PlayerInfo.EquipmentStatus.Prepared))
			{
				
				descText.SetHideForScroll(false);
				ownEffectPS.SetHideForScroll(false);
				equipedIcon.SetHideForScroll(false);
			}
			else if(es==PlayerInfo.EquipmentStatus.Owned)
			{
				ownIcon.SetHideForScroll(false);
				// For Owned items the effect sprite stays hidden while its text is shown.
				ownEffectPS.SetHideForScroll(true);
				ownEffectText.SetHideForScroll(false);
				descText.SetHideForScroll(false);
			}
			else{
				descText.SetHideForScroll(false);
			}
		}
		else{
			// Locked, unheld items get red text with the required level followed by a second
			// localized line, and the lock icon replaces the item icon.
			descText.color=new Color(1f,0,0,1f);
			descText.Text=DataTables.GetTextDataByID(42,LanguageType)+" "+equipScript.m_unlockLevel+"\n"+DataTables.GetTextDataByID(43,LanguageType);
			unlockIcon.SetHideForScroll(false);
			equipIcon.SetHideForScroll(true);
		}
		// Exactly one button and its text stay visible. Equipped or Prepared shows the equipped
		// button, Owned shows the equip button, any other status shows the preview button (which
		// carries the price) when unlocked, and otherwise the lock button.
		switch(es)
		{
		case PlayerInfo.EquipmentStatus.Equipped:
		case PlayerInfo.EquipmentStatus.Prepared:
			equipButton.Hide(true);
			equipButton.IsNeedAlwayHide=true;
			equipButtonText.Hide(true);
			equipButtonText.IsNeedAlwayHide=true;
			lockButton.Hide(true);
			lockButton.IsNeedAlwayHide=true;
			lockButtonText.Hide(true);
			lockButtonText.IsNeedAlwayHide=true;
			previewButton.Hide(true);
			previewButton.IsNeedAlwayHide=true;
			previewButtonText.Hide(true);
			previewButtonText.IsNeedAlwayHide=true;
			
			equipedButton.IsNeedAlwayHide=false;
			equipedButton.Hide(false);
			equipedButtonText.IsNeedAlwayHide=false;
			equipedButtonText.Hide(false);
			break;
		case PlayerInfo.EquipmentStatus.Owned:
			lockButton.Hide(true);
			lockButton.IsNeedAlwayHide=true;
			lockButtonText.Hide(true);
			lockButtonText.IsNeedAlwayHide=true;
			previewButton.Hide(true);
			previewButton.IsNeedAlwayHide=true;
			previewButtonText.Hide(true);
			previewButtonText.IsNeedAlwayHide=true;		
			equipedButton.Hide(true);
			equipedButton.IsNeedAlwayHide=true;
			equipedButtonText.Hide(true);
			equipedButtonText.IsNeedAlwayHide=true;
			
			equipButton.IsNeedAlwayHide=false;
			equipButton.Hide(false);
			equipButtonText.IsNeedAlwayHide=false;
			equipButtonText.Hide(false);
			break;
		default:
			if(bUnlocked==true)
			{
				equipButton.Hide(true);
				equipButton.IsNeedAlwayHide=true;
				equipButtonText.Hide(true);
				equipButtonText.IsNeedAlwayHide=true;
				lockButton.Hide(true);
				lockButton.IsNeedAlwayHide=true;
				lockButtonText.Hide(true);
				lockButtonText.IsNeedAlwayHide=true;
				equipedButton.Hide(true);
				equipedButton.IsNeedAlwayHide=true;
				equipedButtonText.Hide(true);
				equipedButtonText.IsNeedAlwayHide=true;
				
				previewButton.IsNeedAlwayHide=false;
				previewButton.Hide(false);
				previewButtonText.IsNeedAlwayHide=false;
				previewButtonText.Hide(false);	
			}
			else{
				
				equipButton.Hide(true);
				equipButton.IsNeedAlwayHide=true;
				equipButtonText.Hide(true);
				equipButtonText.IsNeedAlwayHide=true;
				previewButton.Hide(true);
				previewButton.IsNeedAlwayHide=true;
				previewButtonText.Hide(true);
				previewButtonText.IsNeedAlwayHide=true;
				equipedButton.Hide(true);
				equipedButton.IsNeedAlwayHide=true;
				equipedButtonText.Hide(true);
				equipedButtonText.IsNeedAlwayHide=true;
				
				lockButton.IsNeedAlwayHide=false;
				lockButtonText.IsNeedAlwayHide=false;
				lockButton.Hide(false);
				lockButtonText.Hide(false);
			}
			break;
		}
	}
	/// <summary>
	/// Case-sensitive substring checks, tested in the order hat, pants, upper; the first match wins
	/// and anything else is treated as a weapon. For example, "x_pants_upper" gives Pants and
	/// "gun_B_1" gives Weapon.
	/// </summary>
	public Actor.EquipEnum GetEquipTypeWithName(string equipName)
	{
		Actor.EquipEnum resultEquipType=Actor.EquipEnum.Weapon;
		if(equipName.Contains("hat"))
		{
			resultEquipType=Actor.EquipEnum.Hat;
		}
		else if(equipName.Contains("pants"))
		{
			resultEquipType=Actor.EquipEnum.Pants;
		}
		else if(equipName.Contains("upper"))
		{
			resultEquipType=Actor.EquipEnum.Upper;
		}
		return resultEquipType;
	}
	/// <summary>
	/// Refreshes a row that already exists, for example after its status changes. It leaves the
	/// item icon, lock icon, description text and price text as InitEquipButton set them. If the
	/// prefab or its Equipment script is missing, the item counts as locked.
	/// </summary>
	void UpdateEquipItem(GameObject go,string equipName)
	{
		if(go==null)
		{
			return;	
		}
		bool bUnlocked=false;
		GameObject equipPerfab=Actor.GetEquipPerfabObject(equipName,
		GetEquipTypeWithName(equipName),SelectCharacterType);
		if(equipPerfab)
		{
			Equipment equipScript=equipPerfab.GetComponent<Equipment>();
			if(equipScript)
			{
				// Uses the same wave-level rule as InitEquipButton, so both methods agree on what
				// is unlocked.
				int currentWaveLevel=DataCache.CurrentPlayerInfo.GetWaveLevel((int)UICharacterSelect.SelectCharacterType);
				if(equipScript.m_unlockLevel<=currentWaveLevel)
				{
					bUnlocked=true;	
				}
			}
		}
		PlayerInfo.EquipmentStatus es=DataCache.CurrentPlayerInfo.GetEquipStatus(equipName);
		
		UIButton equipButton=go.transform.FindChild("EquipButton").GetComponent<UIButton>();
		SpriteText equipButtonText=go.transform.FindChild("EquipButtonText").GetComponent<SpriteText>();
		UIButton equipedButton=go.transform.FindChild("EquipedButton").GetComponent<UIButton>();
		SpriteText equipedButtonText=go.transform.FindChild("EquipedButtonText").GetComponent<SpriteText>();
		UIButton lockButton=go.transform.FindChild("LockButton").GetComponent<UIButton>();
		SpriteText lockButtonText=go.transform.FindChild("LockButtonText").GetComponent<SpriteText>();
		UIButton previewButton=go.transform.FindChild("PreviewButton").GetComponent<UIButton>();
		SpriteText previewButtonText=go.transform.FindChild("PrevieButtonText").GetComponent<SpriteText>();
		PackedSprite ownIcon=go.transform.FindChild("OwnIcon").GetComponent<PackedSprite>();
		
		PackedSprite equipedIcon=go.transform.FindChild("EquipIcon").GetComponent<PackedSprite>();
		PackedSprite ownEffectPS=go.transform.FindChild("OwnEffect").GetComponent<PackedSprite>();
		SpriteText ownEffectText=go.transform.FindChild("OwnEffectText").GetComponent<SpriteText>();
		
		PackedSprite hardMoneyIcon=go.transform.FindChild("HardMoneyIcon").GetComponent<PackedSprite>();
		PackedSprite softMoneyIcon=go.transform.FindChild("MoneyIcon").GetComponent<PackedSprite>();
		
		SpriteText descText=go.transform.FindChild("DescribeText").GetComponent<SpriteText>();
		// Every status marker is reset to hidden first, so a row whose status changed drops the
		// old marker before the matching one is shown.
		ownIcon.Hide(true);
		ownIcon.IsNeedAlwayHide=true;
		equipedIcon.Hide(true);
		equipedIcon.IsNeedAlwayHide=true;
		ownEffectPS.Hide(true);
		ownEffectPS.IsNeedAlwayHide=true;
		ownEffectText.Hide(true);
		ownEffectText.IsNeedAlwayHide=true;
		if(bUnlocked||
		   es==PlayerInfo.EquipmentStatus.Equipped||
		   es==PlayerInfo.EquipmentStatus.Prepared||
		   es==PlayerInfo.EquipmentStatus.Owned)
		{
			// This method only ever hides the coin icons: it does so for held items and never
			// re-shows them.
			if((es==PlayerInfo.EquipmentStatus.Equipped)||(es==PlayerInfo.EquipmentStatus.Prepared))
			{
				
				equipedIcon.IsNeedAlwayHide=false;
				equipedIcon.Hide(false);
				hardMoneyIcon.IsNeedAlwayHide=true;
				hardMoneyIcon.Hide(true);
				softMoneyIcon.IsNeedAlwayHide=true;
				softMoneyIcon.Hide(true);
				descText.SetHideForScroll(false);
				ownEffectPS.SetHideForScroll(false);
			}
			else if(es==PlayerInfo.EquipmentStatus.Owned)
			{
				// Owned shows the owned icon and the effect text while the effect sprite stays
				// hidden, matching InitEquipButton.
				ownIcon.IsNeedAlwayHide=false;
				ownIcon.Hide(false);
				ownEffectPS.SetHideForScroll(true);
				ownEffectText.IsNeedAlwayHide=false;
				ownEffectText.Hide(false);
				hardMoneyIcon.IsNeedAlwayHide=true;
				hardMoneyIcon.Hide(true);
				softMoneyIcon.IsNeedAlwayHide=true;
				softMoneyIcon.Hide(true);
				descText.SetHideForScroll(false);
			}
			else{
				descText.SetHideForScroll(false);
			}
		}
		// Uses the same status-to-button mapping as InitEquipButton, so a refreshed row ends with
		// the same single visible button a fresh row would have.
		switch(es)
		{
		case PlayerInfo.EquipmentStatus.Equipped:
		case PlayerInfo.EquipmentStatus.Prepared:
			equipButton.Hide(true);
			equipButton.IsNeedAlwayHide=true;
			equipButtonText.Hide(true);
			equipButtonText.IsNeedAlwayHide=true;
			lockButton.Hide(true);
			lockButton.IsNeedAlwayHide=true;
			lockButtonText.Hide(true);
			lockButtonText.IsNeedAlwayHide=true;
			previewButton.Hide(true);
			previewButton.IsNeedAlwayHide=true;
			previewButtonText.Hide(true);
			previewButtonText.IsNeedAlwayHide=true;
			
			equipedButton.IsNeedAlwayHide=false;
			equipedButton.Hide(false);
			equipedButtonText.IsNeedAlwayHide=false;
			equipedButtonText.Hide(false);
			break;
		case PlayerInfo.EquipmentStatus.Owned:
			lockButton.Hide(true);
			lockButton.IsNeedAlwayHide=true;
			lockButtonText.Hide(true);
			lockButtonText.IsNeedAlwayHide=true;
			previewButton.Hide(true);
			previewButton.IsNeedAlwayHide=true;
			previewButtonText.Hide(true);
			previewButtonText.IsNeedAlwayHide=true;		
			equipedButton.Hide(true);
			equipedButton.IsNeedAlwayHide=true;
			equipedButtonText.Hide(true);
			equipedButtonText.IsNeedAlwayHide=true;
			
			equipButton.IsNeedAlwayHide=false;
			equipButton.Hide(false);
			equipButtonText.IsNeedAlwayHide=false;
			equipButtonText.Hide(false);
			break;
		default:
			if(bUnlocked==true)
			{
				equipButton.Hide(true);
				equipButton.IsNeedAlwayHide=true;
				equipButtonText.Hide(true);
				equipButtonText.IsNeedAlwayHide=true;
				
				lockButton.Hide(true);
				lockButton.IsNeedAlwayHide=true;
				lockButtonText.Hide(true);
				lockButtonText.IsNeedAlwayHide=true;
				equipedButton.Hide(true);
				equipedButton.IsNeedAlwayHide=true;
				equipedButtonText.Hide(true);
				equipedButtonText.IsNeedAlwayHide=true;
				
				previewButton.IsNeedAlwayHide=false;
				previewButton.Hide(false);
				previewButtonText.IsNeedAlwayHide=false;
				previewButtonText.Hide(false);	
			}
			else{
				
				equipButton.Hide(true);
				equipButton.IsNeedAlwayHide=true;
				equipButtonText.Hide(true);
				equipButtonText.IsNeedAlwayHide=true;
				previewButton.Hide(true);
				previewButton.IsNeedAlwayHide=true;
				previewButtonText.Hide(true);
				previewButtonText.IsNeedAlwayHide=true;
				equipedButton.Hide(true);
				equipedButton.IsNeedAlwayHide=true;
				equipedButtonText.Hide(true);
				equipedButtonText.IsNeedAlwayHide=true;
				
				lockButton.IsNeedAlwayHide=false;
				lockButtonText.IsNeedAlwayHide=false;
				lockButton.Hide(false);
				lockButtonText.Hide(false);
			}
			break;
		}
	}
}
