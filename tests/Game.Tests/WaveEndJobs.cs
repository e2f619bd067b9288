using System.IO;
using System.Linq;
using Xunit;

// Jobs 24 revive, 25 wave end, 26 missions, 28 Ending; then the rules they rest on.
public class WaveEndJobs
{
	// the save of a player who has done the tutorials (an open one holds the wave-end screen), the Gunner at `wave`
	static string Save(int wave) { return Play.Tutored("DefalutSave_WaveLevel1\ti\t" + wave); }

	const string Gems = "frames 10;tap 10 10;tap 950 10;tap 950 630;tap 10 630;gui Cheat Menu;gui Add Asset;";	// cheat menu: 50000 gems
	const string Play1 = "frames 10;press UICharacterSelect SelectGun;frames 90;tap 480 320;";	// to the wave the save holds
	const string Next = "press UIGameManager GoNextRetry;frames 60;tap 480 320;frames 5;show";

	// the lines of the n-th `show` (from 1)
	static string[] Show(string output, int n) { return Play.LastShow(string.Join("> show", output.Split("> show").Take(n + 1))); }

	/// <summary>
	/// Reads the number after ": " on the first line naming that element, e.g. "…/CollectedNumText:
	/// 12" gives 12.
	/// </summary>
	static int Number(string[] seen, string name) { return int.Parse(seen.First(l => l.Contains("/" + name + ": ")).Split(": ")[1]); }

	[Fact]
	public void ReviveForGems()
	{
		string output = Play.Run(Gems + Play1 + "frames 600;show;press Revive TapOK;frames 5;show", Save(45));
		Assert.Contains("describe_TEXT: 花费 19(拥有 50000) 宝石 复活？", output);
		string[] seen = Play.LastShow(output);
		Assert.Contains(seen, l => l.StartsWith("hero girl(Clone)") && l.Contains("hp 300/300"));
		Assert.DoesNotContain(seen, l => l.Contains("ReviveMenu"));
		// The 50000 cheat gems less the 19 paid for the revive.
		Assert.Contains(seen, l => l.StartsWith("save ") && l.EndsWith(" gems 49981 wave 45"));
	}

	[Fact]
	public void WonWaveEndAwardsGoldAndGemsThenNextWave()
	{
		string output = Play.Run(Play1 + "frames 900;show;" + Next, Save(1));
		string[] end = Show(output, 1);
		Assert.Contains("text m_WaveEndPerfabAndroid(Clone)/WaveEndText: 关卡 1 完成！", end);
		Assert.Contains("text m_WaveEndPerfabAndroid(Clone)/WaveAwardNumText: 100", end);	// WaveData wave 1
		Assert.Contains("text m_WaveEndPerfabAndroid(Clone)/ComboBonusNumText: 5", end);	// 5% for up to 50 combos
		Assert.Contains("text m_WaveEndPerfabAndroid(Clone)/UnlockBonus/UnlockBonusText: 奖励: 3 宝石", end);
		Assert.Contains("text m_WaveEndPerfabAndroid(Clone)/NextRetryButton/Text: 下一关", end);
		// 105 is the 100 award plus the 5 combo bonus; the gold picked up in the wave comes on
		// top. The 3 gems are the unlock bonus.
		Assert.Equal("save gold " + (105 + Number(end, "CollectedNumText")) + " gems 3 wave 2", end.Last());
		Assert.Contains("scene Wave_2", Play.LastShow(output));
	}

	[Fact]
	public void MissionEndsTheWaveWhenTheListedSpawnersClose()
	{
		// wave 39's mission lists S1 and S2: won once their 5 enemies are killed, while S3 waits for the hero in its zone
		string save = Save(39);
		string[] seen = Play.LastShow(Play.Run(Play1 + "frames 1200;show", save));
		Assert.Contains("text m_WaveEndPerfabAndroid(Clone)/WaveEndText: 关卡 39 完成！", seen);
		Assert.Contains(seen, l => l.StartsWith("save ") && l.EndsWith(" wave 40"));
		// Only the 5 enemies of S1 and S2 are counted, because S3 never spawned.
		Assert.Contains("DefalutSave_TotalKilledNum\ti\t5", File.ReadAllLines(Path.Combine(save, "PlayerPrefs.txt")));
	}

	[Fact]
	public void EndingAfterWave50ThenStore()
	{
		string output = Play.Run(Play1 + "frames 1200;press UIGameManager GoStore;frames 5;show;tap 480 320;frames 5;show;tap 480 320;frames 60;show", Save(50));
		Assert.Contains("text Ending(Clone)/EndingText: 你坚守了50关，外星人开始撤退。", output);
		Assert.Contains("text Ending(Clone)/EndingText: 但更强大的入侵即将来临。点击继续。", output);
		Assert.Contains("scene Android_ShopScene", Play.LastShow(output));
	}

	[Fact]
	public void ReviveCostByWaveTierAndReviveCount_RefusedWhenGemsShort()
	{
		// wave 44 (tier 8) without gems: the OK button buys gems; billing answers unpaid, nothing is granted, no revive
		string output = Play.Run(Play1 + "frames 600;show;press Revive TapOK;frames 5;show", Save(44));
		Assert.Contains("describe_TEXT: 花费 15(拥有 0) 宝石 复活？", output);
		Assert.Contains("text ReviveMenu(Clone)/Button_OK/Text: 获取宝石", output);
		string[] seen = Play.LastShow(output);
		Assert.Contains("text ReviveMenu(Clone)/describe_TEXT: 购买失败，未扣除任何费用。", seen);
		Assert.DoesNotContain(seen, l => l.StartsWith("hero "));
		Assert.Contains(seen, l => l.StartsWith("save ") && l.EndsWith(" gems 0 wave 44"));
		// wave 45 (tier 9): the second revive costs more than the first
		output = Play.Run(Gems + Play1 + "frames 600;press Revive TapOK;frames 900;show", Save(45));
		// The first revive left 49981, and the second revive costs 21, more than the 19 paid for
		// the first.
		Assert.Contains("text ReviveMenu(Clone)/describe_TEXT: 花费 21(拥有 49981) 宝石 复活？", Play.LastShow(output));
	}

	[Fact]
	public void LostWaveGivesNoAwardAndNoLevelUp_RetryPlaysItAgain()
	{
		string output = Play.Run(Play1 + "frames 600;press Revive TapNo;frames 300;show;" + Next, Save(45));
		string[] end = Show(output, 1);
		Assert.Contains("text m_WaveEndPerfabAndroid(Clone)/WaveEndText: 关卡 45 失败", end);
		Assert.Contains("text m_WaveEndPerfabAndroid(Clone)/WaveAwardNumText: 0", end);
		Assert.Contains("text m_WaveEndPerfabAndroid(Clone)/ComboBonusNumText: 29", end);	// 60% of 5% of wave 45's 1000
		Assert.Contains("text m_WaveEndPerfabAndroid(Clone)/NextRetryButton/Text: 重试", end);
		// A lost wave pays only the combo bonus, so gold is 29 plus what was picked up.
		Assert.Equal("save gold " + (29 + Number(end, "CollectedNumText")) + " gems 0 wave 45", end.Last());
		Assert.Contains("scene Wave_45", Play.LastShow(output));
	}

	[Fact]
	public void EndingOnlyAfterWave50IsWon_AndKeptAsSeen()
	{
		string save = Save(49);
		// Show 1 follows the wave 49 win, show 2 the wave 50 win, and show 3 comes after the
		// Ending is tapped through.
		string output = Play.Run(Play1 + "frames 1200;" + Next + ";frames 1200;" + Next + ";tap 480 320;frames 60;show", save);
		Assert.Contains("scene Wave_50", Show(output, 1));
		// Winning wave 49 must lead straight to wave 50, with no Ending shown.
		Assert.DoesNotContain("Ending(Clone)", output.Substring(0, output.IndexOf("scene Wave_50")));
		Assert.Contains("text Ending(Clone)/EndingText: 但更强大的入侵即将来临。点击继续。", Show(output, 2));
		Assert.Contains("scene LoadingScene", Show(output, 3));
		Assert.Contains("DefalutSave_EndStatus\ti\t1", File.ReadAllText(Path.Combine(save, "PlayerPrefs.txt")));
	}
}
