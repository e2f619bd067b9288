/*
 * Sends the player's stored totals to score boards and opens the leaderboard view.
 * ReportAllLeaderboards submits combos, kills and lifetime gold through WiGameWrapper alone,
 * skipping any value at or above a fixed cap. ReportLeaderboard sends one score through
 * GameCenterBinding when a player is signed in and through WiGameWrapper, but only when the
 * network is reachable.
 */
using UnityEngine;

public class LeaderboardManager
{
    /// <summary>
    /// This array and WiGameLeaderboardIds are both indexed by the Leaderboard value, so their
    /// order must follow Kills, Coins, Combos; Leaderboard_Invalid (-1) is out of range for both.
    /// </summary>
    public static string[] LeaderboardIds = new string[] { "Kills", "Coin", "Combo" };

    public enum Leaderboard
    {
        Leaderboard_Invalid = -1,
        Leaderboard_Kills = 0,
        Leaderboard_Coins = 1,
        Leaderboard_Combos = 2
    }

    public static string[] WiGameLeaderboardIds = new string[] { "c90c6846211cfdc5", "986ed45e6fae908d", "c73febb786aedd3b" };

    public static void ReportAllLeaderboards()
    {
        // Values at or above a cap (30000 combos, 100000 kills, 300000000 gold) are not submitted
        // at all rather than clamped.
        int combos = DataCache.CurrentPlayerInfo.GetCombos();
        if (combos < 30000)
        {
            WiGameWrapper.SubmitScore(WiGameLeaderboardIds[(int)Leaderboard.Leaderboard_Combos], combos, string.Empty);

        }
        int totalKilledNum = DataCache.CurrentPlayerInfo.m_totalKilledNum;
        if (totalKilledNum < 100000)
        {
            WiGameWrapper.SubmitScore(WiGameLeaderboardIds[(int)Leaderboard.Leaderboard_Kills], totalKilledNum, string.Empty);

        }
        int coins = DataCache.CurrentPlayerInfo.GetHistoryGold();
        if (coins < 300000000)
        {
            WiGameWrapper.SubmitScore(WiGameLeaderboardIds[(int)Leaderboard.Leaderboard_Coins], coins, string.Empty);
        }
    }

    public static void ReportLeaderboard(int score, Leaderboard id)
    {
        // Without a network connection nothing is sent.
        if (Global.IsNetworkReachable())
        {
            if (Global.IsLoginedGameCenter())
            {
                GameCenterBinding.reportScore(score, LeaderboardIds[(int)id]);

            }
            WiGameWrapper.SubmitScore(WiGameLeaderboardIds[(int)id], score, string.Empty);

        }
    }

    public static void reportScoreFinished(string category)
    {

    }

    public static void reportScoreFailed(string category)
    {

    }

    /// <summary>
    /// Shows all-time scores, and does nothing when no player is signed in.
    /// </summary>
    public static void ShowLeaderboard()
    {
        if (Global.IsLoginedGameCenter())
        {
            GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.AllTime);
        }
    }
}
