// Stand-in for the WiGame (Wiyun) plug-in: logs what it is asked and records the achievements unlocked. A purchase
// is reported the way the native plug-in does, to the "PurchaseManager" object's OnPurchaseResult("<id>|0"), never paid;
// only a test's own ReportPurchase(id, true) reports one paid.
using System.Collections.Generic;
using UnityEngine;

public static class WiGameWrapper
{
	public static readonly List<string> Achievements = new List<string>();

	public static void BuyItem(string itemId, int count)
	{
		Debug.Log("WiGame BuyItem " + itemId + " x" + count);
		ReportPurchase(itemId, false);
	}
	public static void ReportPurchase(string itemId, bool paid)
	{
		GameObject manager = GameObject.Find("PurchaseManager");
		if (manager) manager.SendMessage("OnPurchaseResult", itemId + (paid ? "|1" : "|0"));
		else Debug.Log("WiGame: no PurchaseManager for " + itemId);
	}
	public static void SubmitScore(string leaderboardId, int score, string extra)
	{
		Debug.Log("WiGame SubmitScore " + leaderboardId + " " + score);
	}
	public static void UnlockAchievement(string achievementId) { Debug.Log("WiGame UnlockAchievement " + achievementId); Achievements.Add(achievementId); }
	public static void onLeaderboards() { Open("leaderboards"); }
	public static void onAchievements() { Open("achievements"); }
	public static void onWiyun() { Open("wiyun"); }
	public static void onDiscussions() { Open("discussions"); }
	public static void onGamePage() { Open("gamepage"); }
	static void Open(string page) { Debug.Log("WiGame open " + page); }
}
