// Stand-in for Prime31's Game Center plug-in (GameCenterBinding, GameCenterLeaderboardTimeScope): answers as a
// phone with no signed-in player (available, not authenticated); what it is asked is only logged.
using UnityEngine;

public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public static class GameCenterBinding
{
	public static bool isGameCenterAvailable() { return true; }
	public static bool isPlayerAuthenticated() { return false; }
	public static void reportAchievement(string identifier, float percentComplete) { Debug.Log("GameCenter reportAchievement " + identifier + " " + percentComplete); }
	public static void reportScore(long score, string leaderboardId) { Debug.Log("GameCenter reportScore " + leaderboardId + " " + score); }
	public static void showAchievements() { Debug.Log("GameCenter showAchievements"); }
	public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope timeScope) { Debug.Log("GameCenter showLeaderboard " + timeScope); }
	public static void resetAchievements() { Debug.Log("GameCenter resetAchievements"); }
}
