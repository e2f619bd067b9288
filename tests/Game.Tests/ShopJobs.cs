// The shop's jobs (6-16) played through the start program, then the rules they rest on.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ShopJobs
{
	const string Rich = "gui Add Asset;gui Unlock Level";	// the cheat menu: 5000000 gold, 50000 gems, wave 39

	// a save past the first play (which goes to Wave_1), then the cheat menu's buttons if given; with the shop's
	// guide done, as its dialogs take the taps meant for the shop's buttons until then
	static string Played(string cheats = null, bool guideDone = true)
	{
		string save = Play.NewSave();
		// The first start plays wave 1, so later SelectGun presses open the shop.
		Play.Run("frames 10;press UICharacterSelect SelectGun;frames 2", save);
		// Opens the cheat menu with a tap near each corner, then clicks the given buttons.
		if (cheats != null) Play.Run("frames 10;tap 50 50;tap 910 50;tap 910 590;tap 50 590;gui Cheat Menu;" + cheats, save);
		// One ShopGuide flag is written per step, 0 up to ShopGuide_Step_Num - 1, each as int 1.
		if (guideDone) File.AppendAllLines(Path.Combine(save, "PlayerPrefs.txt"), Enumerable.Range(0, (int)ShopGuideManager.ShopGuideIndex.ShopGuide_Step_Num).Select(i => "DefalutSave_ShopGuide" + i + "\ti\t1"));
		return save;
	}

	const string Open = "frames 10;press UICharacterSelect SelectGun;frames 60;";	// the shop, as the Gunner

	// opens the shop (Gunner) on that save and plays the commands; the lines of each `show`
	static string[][] Shop(string save, string commands)
	{
		// A final `show` is always added, so the last element is the state after the last command.
		string output = Play.Run(Open + commands + ";show", save);
		// The part before the first `show` is dropped. Each piece gets its "> show" back so
		// LastShow keeps only that show's own lines, stopping at the next echoed command.
		return output.Split("> show").Skip(1).Select(s => Play.LastShow("> show" + s)).ToArray();
	}

	static string Saved(string save, string key)
	{
		// Finds the first line whose key is "DefalutSave_" + key and unescapes its third
		// tab-separated field, the value. Throws if the key is absent.
		return Uri.UnescapeDataString(File.ReadAllLines(Path.Combine(save, "PlayerPrefs.txt")).Select(l => l.Split('\t')).First(p => p[0] == "DefalutSave_" + key)[2]);
	}

	[Fact]
	public void TabsSwitchTheirPanelsWithGoldAndGemsShown()
	{
		// Four shows, plus the final one that Shop adds, give one show per tab in the order of the
		// panels array below.
		string[][] seen = Shop(Played(Rich), "press UIShop TapBank;frames 40;show;press UIShop TapOutFits;frames 40;show;press UIShop TapSkill;frames 40;show;press UIShop TapFacilites;frames 40;show;press UIShop TapWeapon;frames 40");
		string[] panels = { "BankPanel", "OutfitsPanel", "SkillsPanel", "FacilitiesPanel", "WeaponPanel" };
		for (int i = 0; i < panels.Length; i++)
		{
			// Only the selected panel's texts are printed, so the panels under m_panels reduce to
			// that one name.
			Assert.Equal(new[] { panels[i] }, seen[i].Where(l => l.StartsWith("text m_panels/")).Select(l => l.Split('/')[1]).Distinct());
			Assert.Contains("text m_Money_FG/Store_Money_ScreenFG/Money_num_1: 5000000", seen[i]);
			Assert.Contains("text m_Money_FG/Store_Money_ScreenFG/Money_num_2: 50000", seen[i]);
		}
		// seen[4] is the weapon tab, where the tab bar still shows the bank label.
		Assert.Contains("text m_buttonTapPanel/Bank/BankText: 银行", seen[4]);
	}

	[Fact]
	public void HeroLevelsUpForGold()
	{
		string save = Played(Rich);
		string[][] seen = Shop(save, "press UIShop TapCharacterLevelUpButton;frames 20;show;press UIShop PorcessUpgrade;frames 20");
		// The level-up preview shows 332 HP, up from 300 at level 1.
		Assert.Contains("text m_SimpleLevelUpSubmenu/Recoder/Num2_TEXT: 332", seen[0]);
		Assert.Contains("text m_SimpleLevelUpSubmenu/UpgradButton/MoneyNumText: 150", seen[0]);
		Assert.Contains("text m_CharacterLevelUpCollect/LevelText: 等级2", seen[1]);
		Assert.Contains("text m_CharacterLevelUpCollect/HpText: 生命: 332", seen[1]);
		// 5000000 - 150 = 4999850.
		Assert.Contains("save gold 4999850 gems 50000 wave 39", seen[1]);
		Assert.Equal("2", Saved(save, "CharLevel1"));
	}

	[Fact]
	public void WeaponsAAndBLevelUpForGold()
	{
		string save = Played(Rich);
		string[] seen = Shop(save, "press UIShop ShowWeaponALevelUp;frames 20;press UIShop PorcessUpgrade;frames 20;press UIShop ShowWeaponBLevelUp;frames 20;press UIShop PorcessUpgrade;frames 20")[0];
		Assert.Contains("text m_panels/WeaponPanel/WeaponPanelUp/WeaponA/Level_text: 等级2", seen);
		Assert.Contains("text m_panels/WeaponPanel/WeaponPanelUp/WeaponA/Atk_text: 攻击: 13", seen);
		Assert.Contains("text m_panels/WeaponPanel/WeaponPanelDown/WeaponB/Level_text: 等级2", seen);
		Assert.Contains("text m_panels/WeaponPanel/WeaponPanelDown/WeaponB/Money_text: 280", seen);
		// Both level-ups together cost 5000000 - 4999760 = 240 gold. WeaponB's Money_text, 280, is
		// the price of its next level.
		Assert.Contains("save gold 4999760 gems 50000 wave 39", seen);
		Assert.Equal("2 2", Saved(save, "WeaponLevel1_0") + " " + Saved(save, "WeaponLevel1_1"));
	}

	[Fact]
	public void WeaponsArePreviewedBoughtWithGoldOrGemsAndEquipped()
	{
		string save = Played(Rich);
		string[][] seen = Shop(save, "press UIShop ShowWeaponPreview girl_B_2;frames 20;show;press UIShop BuyWeapon;frames 20;show;press UIShop ShowWeaponPreview girl_A_2;frames 20;press UIShop BuyWeapon;frames 20;press UIShop EquipWeapon girl_B_1;frames 20");
		Assert.Contains("text m_weaponPrevieSubmenu/WeaponName: 霰弹枪", seen[0]);
		Assert.Contains("text m_weaponPrevieSubmenu/BuyAndEquipButton/MoneyNumText: 800", seen[0]);
		Assert.Contains("text m_panels/WeaponPanel/WeaponPanelDown/WeaponB/Atk_text: 攻击: 12", seen[1]);
		// B_2 cost 800 gold (5000000 - 800 = 4999200) and A_2 cost 30 gems (50000 - 49970).
		Assert.Contains("save gold 4999200 gems 49970 wave 39", seen[2]);
		Assert.Contains("text m_panels/WeaponPanel/WeaponPanelUp/WeaponA/Atk_text: 攻击: 18", seen[2]);
		// Owned 0, Prepared 1, Equipped 2: the weapon in hand is B_1 again, A_2 the other one
		Assert.Equal("0 1 2 0", string.Join(" ", new[] { "A_1", "A_2", "B_1", "B_2" }.Select(w => Saved(save, "Equip_girl_" + w))));
		// the row of the weapon equipped keeps its mark
		InShop(save, "press UIShop EquipWeapon girl_B_2;frames 20", () => Assert.False(Engine.Objects
			.Single(g => g.GetComponent<UIListItemContainer>() && g.GetComponent<UIListItemContainer>().StrParam == "girl_B_2").transform.FindChild("EquipIcon").GetComponent<PackedSprite>().IsHidden()));
	}

	[Fact]
	public void OutfitsArePreviewedBoughtAndEquipped()
	{
		string save = Played(Rich);
		string[][] seen = Shop(save, "press UIShop TapOutFits;frames 40;press UIShop ShowOutfitesSubMenu girl_2_hat;frames 20;show;press UIShop BuyOutfites;frames 20;press UIShop ShowOutfitesSubMenu girl_2_upper;frames 20;press UIShop BuyOutfites;frames 20;press UIShop ShowOutfitesSubMenu girl_2_pants;frames 20;press UIShop BuyOutfites;frames 20;press UIShop EquipOutfites girl_1_hat;frames 20");
		Assert.Contains("text m_outfitesSubmenu/BuyButton/MoneyNumText: 500", seen[0]);
		Assert.Contains("text m_outfitesSubmenu/Recoder/Num2_TEXT: 330", seen[0]);
		// Three outfits cost 1400 gold and 20 gems, of which the hat is the 500 gold shown.
		Assert.Contains("save gold 4998600 gems 49980 wave 39", seen[1]);
		// HP 390 with the new outfits, against 332 at hero level 2.
		Assert.Contains("text m_CharacterLevelUpCollect/HpText: 生命: 390", seen[1]);
		// Re-equipping girl_1_hat marks it 2 and leaves girl_2_hat owned (0). The upper and pants
		// stay equipped.
		Assert.Equal("2 0 2 2", string.Join(" ", new[] { "1_hat", "2_hat", "2_upper", "2_pants" }.Select(o => Saved(save, "Equip_girl_" + o))));
	}

	[Fact]
	public void SkillsUpgradeForGold()
	{
		string save = Played(Rich);
		string[][] seen = Shop(save, "press UIShop TapSkill;frames 40;press UIShop ShowSkillSubmenu girl_valkyrie;frames 20;show;press UIShop SkillLevelUp girl_valkyrie;frames 20");
		Assert.Contains("text m_skillSubMenu/NameTxt: 女武神", seen[0]);
		Assert.Contains("text m_skillSubMenu/UpgradButton/MoneyNumText: 250", seen[0]);
		// 5000000 - 250 = 4999750.
		Assert.Contains("save gold 4999750 gems 50000 wave 39", seen[1]);
		Assert.Contains(seen[1], l => l.EndsWith("/SkillButtonUp/LV_TEXT: 等级2"));
		Assert.Equal("2", Saved(save, "SkillLevel1_5"));
		// on a device whose decimal separator is a comma the tables read the same: the black hole's 5.5 s
		string locale = Environment.GetEnvironmentVariable("LC_ALL");
		// The program started by Play.Run inherits this process's environment, so it runs under
		// the comma locale.
		Environment.SetEnvironmentVariable("LC_ALL", "de_DE.UTF-8");
		try { seen = Shop(save, "press UIShop TapSkill;frames 40;press UIShop ShowSkillSubmenu common_blackhole;frames 20"); }
		finally { Environment.SetEnvironmentVariable("LC_ALL", locale); }
		// The value is read from the tables as 5.5 and printed with the locale's comma.
		Assert.Contains("text m_skillSubMenu/Recoder4/Num2_TEXT: 5,5", seen[0]);
	}

	[Fact]
	public void FacilitiesUpgradeForGold()
	{
		string save = Played(Rich);
		string[][] seen = Shop(save, "press UIShop TapFacilites;frames 40;press UIShop ShowFacilitiesSubmenu 1;frames 20;show;press UIShop FacilitiesUpgrade 1;frames 20");
		Assert.Contains("text m_facilitiesSubMenu/NameTxt: 机枪塔", seen[0]);
		Assert.Contains("text m_facilitiesSubMenu/UpgradButton/MoneyNumText: 400", seen[0]);
		// 5000000 - 400 = 4999600.
		Assert.Contains("save gold 4999600 gems 50000 wave 39", seen[1]);
		Assert.Contains(seen[1], l => l.EndsWith("/m_facilitiesButton(Clone)/LV_TEXT: 等级2"));
		Assert.Equal("2", Saved(save, "FacilitiesLevel1_1"));
	}

	[Fact]
	public void BankExchangesGemsForGold()
	{
		string[][] seen = Shop(Played(Rich), "press UIShop TapBank;frames 40;press UIShop TapBankButton 0;press UIShop AddExchangeNum;press UIShop AddExchangeNum;show;press UIShop ExchangeHardToSoft;frames 20");
		// Two AddExchangeNum presses put 2 gems on the left and show 1200 gold on the right.
		Assert.Contains("text m_bankExchangeSubMenu/IconLRightNum: 1200", seen[0]);
		Assert.Contains("text m_Money_FG/Store_Money_ScreenFG/Money_num_1: 5001200", seen[1]);
		// The exchange takes 2 gems and adds 1200 gold, 600 per gem at this amount.
		Assert.Contains("save gold 5001200 gems 49998 wave 39", seen[1]);
	}

	[Fact]
	public void BankPurchaseIsUnpaidAndShowsTheFailure()
	{
		string[] seen = Shop(Played(), "press UIShop TapBank;frames 40;press UIShop TapBankButton 8;press UIShop TapBankButton 1;press PurchaseManager OnPurchaseResult hard_6|1;frames 5")[0];
		Assert.Contains("text m_IapReslut/ResultStr: 购买失败，未扣除任何费用。", seen);	// and the billing answer typed in is no button
		// A save with no cheats, so 0 gold and 0 gems, and the failed purchase adds nothing.
		Assert.Contains("save gold 0 gems 0 wave 1", seen);
	}

	[Fact]
	public void BeforeTheWaveSkillsAndFacilitiesAreChosenThenTheWaveOrLevelSelectLoads()
	{
		string save = Played(Rich);
		// seen[0] is the skill step, seen[1] is after picking facilities for slots 0 and 2, and
		// seen[2] is after the third NextGroup and the tap that loads the wave.
		string[][] seen = Shop(save, "press UIShop NextGroup;frames 40;show;press UIShop EquipSkill common_vacuum;press UIShop EquipSkill common_blackhole;press UIShop NextGroup;frames 40;press UIShop SelectFacilitiesPos 0;press UIShop EquipFacilities 1;press UIShop SelectFacilitiesPos 2;press UIShop EquipFacilities 3;show;press UIShop NextGroup;frames 60;tap 480 320;frames 5");
		Assert.Contains("text m_selectSkill/Title: 选择技能", seen[0]);
		Assert.DoesNotContain(seen[0], l => l.StartsWith("text m_CharacterLevelUpCollect/"));
		// Exactly the two picked facilities show as selected.
		Assert.Equal(2, seen[1].Count(l => l.StartsWith("text m_selectFacilities/ScrollList/") && l.EndsWith(": 已选择")));
		Assert.Contains("scene Wave_39", seen[2]);
		// The two skills are added after the starting "1,5". The unpicked slot 1 holds -1.
		Assert.Equal("1,5,2,3 1 -1 3", string.Join(" ", new[] { "EquippedSkill1", "FacilitiesPos1_0", "FacilitiesPos1_1", "FacilitiesPos1_2" }.Select(k => Saved(save, k))));
		// return goes back a step, then to character select; with the cheat's Select Level the shop goes to level select
		seen = Shop(save, "press UIShop NextGroup;frames 40;press UIShop ReturnGroup;frames 40;press UIShop ReturnGroup;frames 30;show;tap 50 50;tap 910 50;tap 910 590;tap 50 590;gui Cheat Menu;gui Select Level;press UICharacterSelect SelectGun;frames 60;press UIShop NextGroup;frames 40;press UIShop NextGroup;frames 40;press UIShop NextGroup;frames 30");
		// Two ReturnGroup presses go from facilities to skills, then out to hero select.
		Assert.Contains("scene Android_CharacterSelectScene", seen[0]);
		Assert.Contains("scene LevelSelectScene", seen[1]);
		// a skill that opens at a later wave: its button is disabled, nothing is equipped
		string early = Played();
		// The save is at wave 1 with no cheats.
		Shop(early, "press UIShop NextGroup;frames 40;press UIShop EquipSkill common_timefreeze");
		// Still only the starting skills.
		Assert.Equal("1,5", Saved(early, "EquippedSkill1"));
	}

	[Fact]
	public void ShopGuideStepsThroughOnTheFirstVisitOnly()
	{
		// No guide flags are written, so the guide runs on this visit.
		string save = Played(guideDone: false);
		// Four shows: the first and one after each tap, since Shop adds the last.
		string[][] seen = Shop(save, "show;tap 480 320;frames 50;show;tap 480 320;frames 50;show;tap 480 320;frames 50");
		Assert.Contains("text m_dialogAndroid(Clone)/String: 欢迎来到商店！在这里花费金币和宝石变得更强。", seen[0]);
		Assert.Contains("text m_dialogSmallAndroid(Clone)/String: 用这些标签在银行、武器、服装、技能和设施之间切换。", seen[1]);
		Assert.Contains("text m_dialogSmallAndroid(Clone)/String: 在这里升级英雄以提高生命上限。", seen[2]);
		// seen[3] is reached after the third tap.
		Assert.Contains("text m_dialogSmallAndroid(Clone)/String: 升级武器A和武器B以提高攻击力。", seen[3]);	// the weapon tab's own guide
		// Each of the three guide steps is stored once passed.
		Assert.Equal("1 1 1", string.Join(" ", Enumerable.Range(0, 3).Select(i => Saved(save, "ShopGuide" + i))));
		// The next visit on this save opens with no guide dialog.
		Assert.DoesNotContain(Shop(save, "frames 50")[0], l => l.Contains("m_dialogAndroid"));
	}

	[Fact]
	public void SpendingIsRefusedWhenGoldOrGemsAreShort()
	{
		// Wave 39, but 0 gold and 0 gems.
		string save = Played("gui Unlock Level");
		// Ends with the hero level-up tried again. All the earlier attempts and this one are
		// refused.
		string[] seen = Shop(save, "press UIShop TapCharacterLevelUpButton;press UIShop PorcessUpgrade;press UIShop ShowWeaponBLevelUp;press UIShop PorcessUpgrade;press UIShop ShowWeaponPreview girl_A_2;press UIShop BuyWeapon;press UIShop ShowOutfitesSubMenu girl_2_pants;press UIShop BuyOutfites;press UIShop SkillLevelUp girl_valkyrie;press UIShop FacilitiesUpgrade 1;press UIShop TapCharacterLevelUpButton;press UIShop PorcessUpgrade;frames 5")[0];
		Assert.Contains("gui You Have Not Enough SoftCurrency!", seen);
		Assert.Contains("save gold 0 gems 0 wave 39", seen);
		// Levels stay at 1. The two items stay at -1, below Owned (0), so they were not bought.
		Assert.Equal("1 1 1 1 -1 -1", string.Join(" ", new[] { "CharLevel1", "WeaponLevel1_1", "SkillLevel1_5", "FacilitiesLevel1_1", "Equip_girl_A_2", "Equip_girl_2_pants" }.Select(k => Saved(save, k))));
	}

	[Fact]
	public void ExchangeIsCappedByTheGemsHeld()
	{
		// No TapBank first, and a save with 0 gems.
		string[][] seen = Shop(Played(), "press UIShop TapBankButton 0;press UIShop AddExchangeNum;press UIShop AddExchangeNum;show;press UIShop ExchangeHardToSoft;frames 20");
		// With no gems held, both presses leave the amount at 0 on each side.
		Assert.Contains("text m_bankExchangeSubMenu/IconLeftNum: 0", seen[0]);
		Assert.Contains("text m_bankExchangeSubMenu/IconLRightNum: 0", seen[0]);
		Assert.Contains("save gold 0 gems 0 wave 1", seen[1]);
	}

	[Fact]
	public void UpgradesAreRefusedAtTheTablesLastLevel()
	{
		string save = Played(Rich);
		// Appends stored levels 25, 10 and 10, the values that stay after the refused upgrades
		// below.
		File.AppendAllText(Path.Combine(save, "PlayerPrefs.txt"), "DefalutSave_WeaponLevel1_0\ti\t25\nDefalutSave_SkillLevel1_5\ti\t10\nDefalutSave_FacilitiesLevel1_1\ti\t10\n");
		string[] seen = Shop(save, "press UIShop ShowWeaponALevelUp;press UIShop PorcessUpgrade;press UIShop TapSkill;frames 40;press UIShop ShowSkillSubmenu girl_valkyrie;press UIShop SkillLevelUp girl_valkyrie;"
			+ "press UIShop TapFacilites;frames 40;press UIShop ShowFacilitiesSubmenu 1;press UIShop FacilitiesUpgrade 1;press UIShop TapWeapon;frames 40")[0];
		// Nothing was spent on the three refused upgrades.
		Assert.Contains("save gold 5000000 gems 50000 wave 39", seen);
		Assert.Contains("text m_panels/WeaponPanel/WeaponPanelUp/WeaponA/Max_text: 已满级", seen);
		Assert.Equal("25 10 10", string.Join(" ", new[] { "WeaponLevel1_0", "SkillLevel1_5", "FacilitiesLevel1_1" }.Select(k => Saved(save, k))));
	}

	[Fact]
	public void ItemsStayLockedBelowTheirUnlockWave()
	{
		// seen[0] is after trying to open a locked skill and a locked facility, seen[1] is after
		// opening the valkyrie skill, and seen[2] is after two NextGroup presses.
		string[][] seen = Shop(Played(), "press UIShop ShowSkillSubmenu common_vacuum;press UIShop ShowFacilitiesSubmenu 1;frames 20;show;press UIShop ShowSkillSubmenu girl_valkyrie;frames 20;show;press UIShop NextGroup;frames 40;press UIShop NextGroup;frames 5");
		Assert.DoesNotContain(seen[0], l => l.StartsWith("text m_skillSubMenu/") || l.StartsWith("text m_facilitiesSubMenu/"));
		// The printed text holds the two characters \n, not a line break.
		Assert.Contains("text m_panels/WeaponPanel/WeaponPanelDown/ScrollList/m_weaponButton(Clone)/DescribeText: 关卡  2\\n解锁", seen[0]);
		Assert.Contains("text m_skillSubMenu/NameTxt: 女武神", seen[1]);	// unlock wave 1: open at wave 1
		Assert.Contains("scene LoadingScene", seen[2]);	// no facility open: the wave comes after the skills
	}

	// as Shop, with the start program in this process: `check` looks at what it left, then that is undone
	static void InShop(string save, string commands, Action check)
	{
		// The commands go to a file instead of standard input, one command per line.
		string file = Path.Combine(save, "commands.txt");
		File.WriteAllText(file, (Open + commands).Replace(";", "\n"));
		// The game's start can change this static, so it is kept to put back afterwards.
		TextDataEnum language = UICharacterSelect.LanguageType;
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", save);
		try
		{
			Engine.Reset();
			DataCache.m_dataLoadReady = false;	// the save is read again, from this test's folder
			// Runs the program's Main here with the command file as its only argument. The objects
			// it leaves stay in Engine for `check`.
			Assembly.Load("Host").EntryPoint.Invoke(null, new object[] { new[] { file } });
			// Runs before the finally block's Reset clears the objects it looks at.
			check();
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
			Engine.Reset();
			DataCache.m_dataLoadReady = false;	// what the game's start left, back as other in-process tests find it
			// Puts back the language kept before the run.
			UICharacterSelect.LanguageType = language;
		}
	}

	[Fact]
	public void PurchaseIsGrantedWhenTheTestsOwnCallPays()
	{
		string save = Played();
		InShop(save, "", () =>
		{
			// The result text is looked up first, then read after the two reports below.
			SpriteText result = UIShop.Active.m_IapReslut.transform.FindChild("ResultStr").GetComponent<SpriteText>();
			// Each call reports a paid purchase of that product.
			WiGameWrapper.ReportPurchase("hard_1", true);
			WiGameWrapper.ReportPurchase("soft_2", true);
			Assert.Equal("购买成功！", result.Text);
		});
		// A later run on the same save shows the granted currency: 18000 gold and 10 gems, up from
		// 0.
		Assert.Contains("save gold 18000 gems 10 wave 1", Shop(save, "frames 1")[0]);
	}
}
