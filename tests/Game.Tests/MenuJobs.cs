/*
 * Drives the start program through Play.Run with scripted commands (frames, taps, button presses,
 * cheat-menu clicks, `show`) and checks the printed scenes, texts and `save` lines. Where a later
 * start must see what an earlier run stored, the test passes the same save folder to each run.
 * Shows and Play.LastShow cut the output at each `show`, and Score pulls a submitted leaderboard
 * value from it. The achievement test instead drives the engine inside this process against its
 * own save folder. It puts reachability, the save-folder variable and the engine back in a finally
 * block.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuJobs
{
	// the cheat menu opens after a tap in each corner; Wave1: the first play, wave 1 played to its end
	const string Cheat = "frames 10;tap 10 10;tap 950 10;tap 950 630;tap 10 630;gui Cheat Menu;";
	const string Wave1 = "frames 10;press UICharacterSelect SelectGun;frames 70;tap 480 320;frames 900;";

	/// <summary>
	/// Element 0 is everything printed before the first `show`, so seen[1] is the first show. Each
	/// element runs up to the next `show`, so it also holds what the commands after that show
	/// printed.
	/// </summary>
	static string[] Shows(string output) { return output.Split("> show"); }
	/// <summary>
	/// Takes the last "WiGame SubmitScore &lt;board&gt; &lt;score&gt;" line for that board and
	/// returns its fourth word. For example, "WiGame SubmitScore b 120" splits into WiGame,
	/// SubmitScore, b, 120, and index 3 gives "120". Throws if that board was never submitted.
	/// </summary>
	static string Score(string output, string board) { return output.Split('\n').Last(l => l.StartsWith("WiGame SubmitScore " + board)).Split(' ')[3]; }

	[Fact]
	public void StartOpensCharacterSelectWithTheGunnersProfile()
	{
		// A fresh save folder, so this is the first start.
		string[] seen = Play.LastShow(Play.Run("frames 10;show"));
		Assert.Contains("scene Android_CharacterSelectScene", seen);
		Assert.Contains("text TitelText: 选择你的英雄", seen);
		Assert.Contains(seen, l => l.EndsWith("/LevelText: 等级: 1"));
		Assert.Contains(seen, l => l.EndsWith("/HpText: 生命: 300"));
		Assert.Contains(seen, l => l.EndsWith("/AtkText: 攻击: 20"));	// 10 of the hero's and 10 of its weapon's (WeaponDatabase)
	}

	[Fact]
	public void ChoosingAHeroFirstPlaysWave1WithTheStartingSkillsThenOpensTheShop()
	{
		string save = Play.NewSave();
		// The first SelectGun on a new save goes straight into Wave_1. The log records the two
		// skills equipped for it.
		string log = Play.Run("frames 10;press UICharacterSelect SelectGun;frames 70;tap 480 320;show", save);
		Assert.Contains("scene Wave_1", Play.LastShow(log));
		Assert.Contains("Flurry EquippedSkill Wave_1=girl_valkyrie()", log);
		Assert.Contains("Flurry EquippedSkill Wave_1=common_adrenaline()", log);
		// A second start on the same save goes to the shop instead, because the first play is now
		// stored.
		Assert.Contains("scene Android_ShopScene", Play.LastShow(Play.Run("frames 10;press UICharacterSelect SelectGun;frames 3;show", save)));
	}

	[Fact]
	public void TheExploderIsBoughtFor50Gems()
	{
		// its button is gone once bought: a second press is not charged
		string[] seen = Play.LastShow(Play.Run(Cheat + "gui Add Asset;press UICharacterSelect BuyExploader;press UICharacterSelect BuyExploader;show"));
		// Add Asset gives 5000000 gold and 50000 gems, and one charge of 50 leaves 49950. With
		// only one charge, the second press costs nothing.
		Assert.Contains("save gold 5000000 gems 49950 wave 1", seen);
		Assert.Contains("text m_selectExplodeBunton/MenuText: 开始", seen);
		Assert.Single(seen, "text m_ProfileUnlockPerfab(Clone)/NameText: 爆破手");
		Assert.DoesNotContain(seen, l => l.Contains("m_buyExploadButton") || l.Contains("m_ProfileLockedPerfab"));
	}

	[Fact]
	public void TheExploderIsRefusedUnder50GemsAndFreeOnceTheGunnerReachesWave30()
	{
		// Tutorials are done, so no tutorial holds the wave-end screen and GoStore can be pressed.
		string save = Play.Tutored();
		// The gems held are only those earned in wave 1. seen[1] is character select before the
		// buy, and seen[2] is after the refused buy and the press on the locked Exploder.
		string[] seen = Shows(Play.Run(Wave1 + "press UIGameManager GoStore;frames 5;press UIShop ReturnGroup;frames 5;show;press UICharacterSelect BuyExploader;press UICharacterSelect SelectExplode;show", save));
		// Words of "save gold G gems N wave W" are save, gold, G, gems, N. Index 4 is the gem
		// count.
		string gems = seen[2].Split('\n').Single(l => l.StartsWith("save ")).Split(' ')[4];
		Assert.InRange(int.Parse(gems), 1, 49);
		// The save line is the same before and after the buy: nothing was charged.
		Assert.Contains(seen[1].Split('\n').Single(l => l.StartsWith("save ")), seen[2]);
		Assert.Contains("m_ProfileLockedPerfab(Clone)/TitleText: 未解锁", seen[2]);
		Assert.Contains("scene Android_CharacterSelectScene", seen[2]);	// the locked Exploder's hidden button starts nothing
		// Unlock Level sets the wave to 39, past 30.
		Play.Run(Cheat + "gui Unlock Level", save);
		string[] next = Play.LastShow(Play.Run("frames 10;show", save));
		Assert.Contains("text m_selectExplodeBunton/MenuText: 开始", next);
		// The gem count is unchanged, so the Exploder opened without charge.
		Assert.Contains(next, l => l.EndsWith(" gems " + gems + " wave 39"));
	}

	[Fact]
	public void OptionsSwitchMusicAndLanguageAboutShowsTheCreditsBackAsksToQuit()
	{
		// seen[1] is after music and language are switched, seen[2] is the About page, seen[3] is
		// after Escape and seen[4] is after cancelling the quit.
		string[] seen = Shows(Play.Run("frames 10;press UICharacterSelect ShowOperation;press UICharacterSelect ChangeMusic;press UICharacterSelect ChangeLanguageEn;show;"
			+ "press UICharacterSelect HideOperation;press UICharacterSelect ShowAbout;show;press UICharacterSelect HideAbout;key Escape;show;press UICharacterSelect QuitGameCancell;show"));
		Assert.Contains("text TitelText: Select Your Hero", seen[1]);
		// One ChangeMusic press from the default gives Off.
		Assert.Contains("text m_OperationSubmenu/MusicText: Music: Off", seen[1]);
		Assert.Contains("/Credits/CreditsTitle: Credits", seen[2]);
		Assert.Contains("text m_quieGameSubmenu(Clone)/BG/Text: Do you want to quit the game?", seen[3]);
		// Cancel removes the quit dialog and leaves the hero select with its Play button.
		Assert.DoesNotContain("m_quieGameSubmenu", seen[4]);
		Assert.Contains("text m_selectGunBunton/MenuText: Play", seen[4]);
	}

	[Fact]
	public void LoadingShowsWave3sNewEnemyAndLoadsTheWaveOnATap()
	{
		string watch = string.Concat(Enumerable.Repeat("frames 30;show;", 30));	// a wave's 900 frames, its enemies seen each second
		string next = "press UIGameManager GoNextRetry;frames 5;tap 480 320;frames 70;show;tap 480 320;";
		// Wave 1 and wave 2 are each watched by one `show` per second. After wave 2 comes a tap
		// and 300 frames, then the same step to the next wave, with a last `show` 60 frames into
		// wave 3.
		string[] seen = Shows(Play.Run(Wave1.Replace("frames 900;", watch) + next + watch + "tap 480 320;frames 300;" + next + "frames 60;show", Play.Tutored()));	// a tap past wave 2's unlock
		string[] loading = seen.Where(s => s.Contains("scene LoadingScene")).ToArray();
		// One loading screen before wave 2 and one before wave 3. loading[1] is the one for wave
		// 3.
		Assert.Equal(2, loading.Length);
		Assert.Contains("text LoadingBG(Clone)/Text_NewEnemy: 新敌人", loading[1]);
		Assert.Contains("text LoadingBG(Clone)/Text_EnemyName: 外星枪手", loading[1]);
		Assert.All(loading, s => Assert.Contains("(Clone)/Text_Touch: 点击继续", s));	// after its 2 s, on either page
		Assert.Contains("scene Wave_3", seen.Last());
		Assert.Contains(" alien_gun(Clone) at ", seen.Last());	// the alien gunners come in wave 3, not before
		// Wave 2 had enemies on screen, so missing alien gunners there means something.
		Assert.Contains(seen, s => s.Contains("scene Wave_2") && s.Contains("(Clone) at "));
		// Every show but the last one, which is wave 3.
		Assert.All(seen.SkipLast(1), s => Assert.DoesNotContain("alien_gun(Clone)", s));
	}

	[Fact]
	public void TheLeaderboardsGetTheWavesScoresAndTheSavedOnesAgainAtTheNextStart()
	{
		string save = Play.NewSave();
		string log = Play.Run(Wave1, save), next = Play.Run("frames 80;show", save);
		// The first board's score is checked as nonzero so the equality below cannot pass on two
		// zeros.
		Assert.NotEqual("0", Score(log, "c90c6846211cfdc5"));
		foreach (string board in new[] { "c90c6846211cfdc5", "c73febb786aedd3b" })	// kills, combos
			Assert.Equal(Score(log, board), Score(next, board));
		// The coins board is sent the saved gold.
		Assert.Contains("save gold " + Score(next, "986ed45e6fae908d") + " ", next);	// coins
	}

	[Fact]
	public void AnAchievementUnlocksOnceWithAToastIsSavedAndIsSentOnlyOnline()
	{
		string save = Play.NewSave();
		// Kept so the finally block can restore it for other tests.
		NetworkReachability net = Application.internetReachability;
		// Points the in-process game at this test's folder, so PlayerPrefs.txt is written there.
		Environment.SetEnvironmentVariable("GAME_SAVE_DIR", save);
		try
		{
			Engine.Reset();
			Application.internetReachability = NetworkReachability.NotReachable;
			// Starts the list of sent achievements empty, so the exact-list check below sees only
			// this test's sends.
			WiGameWrapper.Achievements.Clear();
			// A DataTables object is put in the scene before InitData runs.
			new GameObject("DataTables").AddComponent<DataTables>();
			DataCache.m_dataLoadReady = false;	// the save is read again, from this test's folder
			DataCache.InitData();
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_ThatsClose);
			Engine.Frame();
			// One toast, drawn on the frame after the report.
			Assert.Equal(new[] { "Achievement Unlocked: That's Close" }, GUI.Drawn);
			// Each PlayerPrefs.txt line is key, type and value, separated by tabs. The unlock is
			// stored as int 1.
			Assert.Contains("DefalutSave_Achievement24\ti\t1", System.IO.File.ReadAllText(save + "/PlayerPrefs.txt"));
			// 90 frames pass before the second report of the same achievement.
			Engine.Frames(90);
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_ThatsClose);
			Engine.Frame();
			// An achievement already unlocked draws no toast again.
			Assert.Empty(GUI.Drawn);
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			AchievementManager.ReportAchievement(AchievementManager.Achievement.Achievement_ExtremeBlack);
			// Only the report made while online was sent. The earlier one made offline is not sent
			// afterwards.
			Assert.Equal(new[] { "3f0f2a587d9a07c6" }, WiGameWrapper.Achievements);
		}
		finally
		{
			Application.internetReachability = net;
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
			// Resets the engine again so later tests do not find this test's objects.
			Engine.Reset();
		}
	}

	[Fact]
	public void TheCheatMenuOpensFromTheFourCornersAndItsButtonsChangeTheSave()
	{
		string save = Play.NewSave();
		// seen[1] is after three corners, seen[2] after the fourth, seen[3] after Add Asset and
		// Unlock Level, and seen[4] after Clear Money, Relock Level and UnLockExploder.
		string[] seen = Shows(Play.Run("frames 10;tap 10 10;tap 950 10;tap 950 630;show;tap 10 630;show;gui Cheat Menu;gui Add Asset;gui Unlock Level;show;"
			+ "gui Clear Money;gui Relock Level;gui UnLockExploder;show", save));
		Assert.DoesNotContain("gui [Cheat Menu]", seen[1]);
		Assert.Contains("gui [Cheat Menu]", seen[2]);
		Assert.Contains("save gold 5000000 gems 50000 wave 39", seen[3]);
		Assert.Contains("save gold 0 gems 0 wave 1", seen[4]);
		// Reset Data leaves this run's show as it was (the Exploder stays open from
		// UnLockExploder). Its effect only appears at the next start.
		Assert.Contains("text m_selectExplodeBunton/MenuText: 开始", Play.LastShow(Play.Run(Cheat + "gui Add Asset;gui Reset Data;show", save)));
		string[] reset = Play.LastShow(Play.Run("frames 10;show", save));
		Assert.Contains("save gold 0 gems 0 wave 1", reset);
		// After the reset the Exploder is locked again.
		Assert.Contains("text m_ProfileLockedPerfab(Clone)/TitleText: 未解锁", reset);
	}

	[Fact]
	public void LevelSelectFromTheShopLoadsThePickedWaveScene()
	{
		string save = Play.NewSave();
		// Spends the first play, so later SelectGun presses open the shop.
		Play.Run("frames 10;press UICharacterSelect SelectGun", save);
		// With Select Level on, the second NextGroup from the shop loads level select, not a wave.
		string[] seen = Shows(Play.Run(Cheat + "gui Select Level;press UICharacterSelect SelectGun;frames 3;press UIShop NextGroup;frames 30;press UIShop NextGroup;frames 3;show;"
			+ "gui Wave_5;frames 70;tap 480 320;show", save));
		Assert.Contains("scene LevelSelectScene", seen[1]);
		// Level select lists waves up to 50 and has a way back to the store.
		Assert.Contains("gui [Wave_50]", seen[1]);
		Assert.Contains("gui [Store]", seen[1]);
		Assert.Contains("scene Wave_5", seen[2]);
	}
}
