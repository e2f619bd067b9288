using UnityEngine;

// The store's packs (hard_N: GemNumber[N-1] gems, soft_N: CoinNumber[N-1] gold), and the receiver of
// the billing plug-in's results: SendMessage("OnPurchaseResult", "<id>|1") when paid, "<id>|0" when not.
public class PurchaseManager : MonoBehaviour
{
	public const string Gem = "gem";
	public const string Coin = "coin";
	public static int[] GemNumber = new int[6] { 10, 30, 60, 130, 280, 700 };
	public static int[] CoinNumber = new int[6] { 6000, 18000, 36000, 78000, 168000, 420000 };

	private static PurchaseManager m_active;

	void Awake()
	{
		if (m_active && m_active != this)
		{
			Destroy(gameObject);
			return;
		}
		m_active = this;
		DontDestroyOnLoad(gameObject);
	}

	// The store opens: its receiver must be there.
	public static void LoadStore()
	{
		if (!m_active)
			new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
	}

	void OnPurchaseResult(string result)
	{
		string[] s = result.Split('|');
		string id = s[0];
		bool paid = s.Length > 1 && s[1] == "1";
		if (paid)
		{
			int n = int.Parse(id.Substring(id.IndexOf('_') + 1)) - 1;
			if (id.StartsWith("hard_"))
				DataCache.CurrentPlayerInfo.AddSilicon(GemNumber[n]);
			else if (id.StartsWith("soft_"))
				DataCache.CurrentPlayerInfo.AddGold(CoinNumber[n]);
		}

		if (UIShop.Active)
			UIShop.Active.ShowBuyResult(paid, id);
		else if (UIGameManager.Active)
			UIGameManager.Active.ReviveBuySuccess(paid);
	}
}
