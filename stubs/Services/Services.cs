// Stand-ins for the other services the game calls, answering as a device with no account: PlayHaven
// (PlayHavenManager, PlayHavenNotifierView: requests logged, the badge shows nothing), AdMob (AdMobManager:
// no ad is shown, requests logged), Flurry (FlurryManager: events logged) and the billing listener
// (NativeCodeListener: finds nothing bought).
using UnityEngine;

public class PlayHavenManager : MonoBehaviour
{
	public static PlayHavenManager Active;
	void Awake() { Active = this; }
	public void RequestContent(string placement) { Debug.Log("PlayHaven RequestContent " + placement); }
}

public class PlayHavenNotifierView : MonoBehaviour
{
	public static PlayHavenNotifierView Active;
	public float xPos, yPos;
	void Awake() { Active = this; }
	public void Clear() { }
	public void Show() { }
	public void Hide() { }
}

public static class AdMobManager
{
	public static void ShowAdMob() { Debug.Log("AdMob ShowAdMob: no ad shown"); }
	public static void HideAdMob() { Debug.Log("AdMob HideAdMob"); }
}

public static class FlurryManager
{
	public static void LogEventWithPara(string eventName, string value, string parameter) { Debug.Log("Flurry " + eventName + " " + parameter + "=" + value); }
}

public static class NativeCodeListener
{
	public static void CheckAllUserCost() { Debug.Log("NativeCodeListener CheckAllUserCost: nothing bought"); }
}
