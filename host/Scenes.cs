// The game's scenes as the Unity build held them, in its order: each only as its root objects with the
// game's scripts and the main camera. The layout and the art are not written: the engine stand-in's
// placeholders give them. A field that holds a prefab whose game component the code looks for is set
// to that prefab file.
using System;
using UnityEngine;

static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene(Global.LoadSceneName, delegate
		{
			Camera();
			Root<DataTables>(); Root<DataCache>(); Root<PurchaseManager>(); Root<UILoading>(); Root<LoadingIcon>();
		});
		Engine.RegisterScene(Global.CharacterSceneName, delegate
		{
			Camera();
			LevelInfo level = Root<LevelInfo>();
			level.m_isCreateGunner = level.m_isCreateExplode = true;
			Root<UICharacterSelect>(); Root<Cheat>();
		});
		Engine.RegisterScene(Global.ShopSceneName, delegate
		{
			Camera();
			GameObject level = Root<LevelInfo>().gameObject;
			level.active = false;	// UIShop sets which hero it shows, then wakes it
			UIShop shop = Root<UIShop>();
			shop.m_levelInfoObj = level;
			shop.m_dummy = GameObject.Instantiate(Resources.Load("Enemy/dummy")) as GameObject;
			shop.m_facilitiesManger = Root<FacilitiesManager>().gameObject;
			Root<ShopGuideManager>();
		});
		Engine.RegisterScene(Global.LevelSelectSceneName, delegate { Camera(); Root<UILevelSelect>(); });
		Engine.RegisterScene(Global.ResultSceneName, Camera);
		Engine.RegisterScene(Global.EmptySceneName, Camera);
		for (int i = 1; i <= Global.MAX_LEVEL; i++) Engine.RegisterScene(Global.WaveSceneName + i, Wave);
	}

	static void Wave()
	{
		Camera();
		// a wave's camera looks along +x: the joystick's right moves the hero to -z, its up to +x (CharacterAi.UpdateMove)
		UnityEngine.Camera.main.transform.position = new Vector3(-12f, 18f, 0f);
		UnityEngine.Camera.main.transform.rotation = Quaternion.Euler(55f, 90f, 0f);
		GameObject ground = new GameObject("Background");
		ground.tag = Global.BACKGROUND_TAG;
		ground.layer = LayerMask.NameToLayer(Global.Bg_Layer);
		ground.AddComponent<BoxCollider>().size = new Vector3(100f, 0.1f, 100f);
		Root<Global>(); Root<LevelInfo>(); Root<EnemyPool>(); Root<FacilitiesManager>();
		UIGameManager ui = Root<UIGameManager>();
		ui.m_reviveMenu = Resources.Load("UI/ReviveMenu") as GameObject;
		ui.m_endingPerfab = Resources.Load("UI/Ending") as GameObject;
		ui.m_rateAppPerfab = Resources.Load("UI/RateApp") as GameObject;
		Root<UserControlPlay>(); Root<UserPack>(); Root<TutorialManager>();
		GameObject.Find("UserPack").GetComponent<UserPack>().m_ItemListPerfab = Array.ConvertAll(new[] { "potion", "shield", "bomb", "freeze", "poison", "small_potion", "god", "thunder", "haste" }, n => Resources.Load("Item/item_" + n) as GameObject);
		GameObject.Find("UserPack").GetComponent<UserPack>().m_mpPerfab = Resources.Load("Collect/mp") as GameObject;
		GameObject.Find("UserPack").GetComponent<UserPack>().m_coinPrefab = Resources.Load("Collect/coin") as GameObject;
	}

	static void Camera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0f, 18f, -12f);
		go.transform.rotation = Quaternion.Euler(55f, 0f, 0f);
		go.AddComponent<Camera>();
	}

	static T Root<T>() where T : Component
	{
		return new GameObject(typeof(T).Name).AddComponent<T>();
	}
}
