// The game's scenes as the Unity build held them, in its order: each only as its root objects with the
// game's scripts and the main camera. The layout and the art are not written: the engine stand-in's
// placeholders give them. A field that holds a prefab whose game component the code looks for is set
// to that prefab file; one that holds a control whose method relies on the control's state (hidden,
// disabled, gone) gets that control, bound to the method as the Inspector bound it.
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
			UICharacterSelect select = Root<UICharacterSelect>();
			select.m_selectExplodeBunton = Bind(Layout("m_selectExplodeBunton"), select, "=SelectExplode");
			select.m_buyExploadButton = Bind(Layout("m_buyExploadButton"), select, "=BuyExploader");
			Root<Cheat>();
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
			shop.m_weaponButton = Bind(Prefab("m_weaponButton"), shop, "EquipButton=EquipWeapon", "PreviewButton=ShowWeaponPreview");
			shop.m_outfitesButton = Bind(Prefab("m_outfitesButton"), shop, "EquipButton=EquipOutfites", "PreviewButton=ShowOutfitesSubMenu");
			shop.m_weaponPrevieSubmenu = Bind(Layout("m_weaponPrevieSubmenu", Global.UIFG_Layer), shop, "BuyAndEquipButton=BuyWeapon");
			shop.m_outfitesSubmenu = Bind(Layout("m_outfitesSubmenu", Global.UIFG_Layer), shop, "BuyButton=BuyOutfites");
			shop.m_skillSubMenu = Bind(Layout("m_skillSubMenu", Global.UIFG_Layer), shop, "UpgradButton=SkillLevelUp");
			shop.m_facilitiesSubMenu = Bind(Layout("m_facilitiesSubMenu", Global.UIFG_Layer), shop, "UpgradButton=FacilitiesUpgrade");
			shop.m_selectSkillShowButton = Bind(Prefab("m_selectSkillShowButton"), shop, "SelectSkillShowButtonUp/BG=EquipSkill", "SelectSkillShowButtonDown/BG=EquipSkill");
			shop.m_selectFacilitiesButton = Bind(Prefab("m_selectFacilitiesButton"), shop, "Button=EquipFacilities");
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
		ui.m_gameMenuPerfab = Bind(Prefab("m_gameMenuPerfab"), ui, "StoreButton=GoStore");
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

	// The scene's own blank layout object (what its Inspector field held), on its UI layer if given.
	static GameObject Layout(string name, string layer = null)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Prefab(name));
		go.name = name;
		if (layer != null) go.layer = LayerMask.NameToLayer(layer);
		return go;
	}

	// A blank prefab (there is no such file: Resources gives a blank placeholder asset).
	static GameObject Prefab(string name) { return Resources.Load(name) as GameObject; }

	// The controls that the Inspector bound: each "PATH=METHOD" makes the control at PATH (the object itself for
	// "") send METHOD to the script.
	static GameObject Bind(GameObject go, MonoBehaviour script, params string[] controls)
	{
		foreach (string control in controls)
		{
			string[] pathMethod = control.Split('=');
			UIButton button = go.transform.Find(pathMethod[0]).GetComponent<UIButton>();
			button.scriptWithMethodToInvoke = script;
			button.methodToInvoke = pathMethod[1];
		}
		return go;
	}

	static T Root<T>() where T : Component
	{
		return new GameObject(typeof(T).Name).AddComponent<T>();
	}
}
