// Jobs 20 enemy waves, 21 skills and items, 22 buffs, played through the start program; then the rules they rest
// on (spawner conditions, cooldowns and MP, buffs that change what they name and end, the enemies' own immunity and
// attacks) in this process, on objects built from the prefab files.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class CombatJobs
{
	/// <summary>
	/// Input script that plays from the start program to the first wave. It picks the gun
	/// character, pages the shop three times, then taps to start.
	/// </summary>
	const string ToWave = "frames 10;press UICharacterSelect SelectGun;frames 30;press UIShop NextGroup;frames 30;press UIShop NextGroup;frames 30;press UIShop NextGroup;frames 90;tap 480 320;";

	// the save of a Gunner who has done the first play and the tutorials, at the wave, with the skills (list indices)
	static string Save(int wave, string skills = "1%2C5")
	{
		// Each pref is "key\ttype\tvalue", joined by ";". The default skills "1%2C5" are the list
		// "1,5" with its comma percent-encoded.
		return Play.Tutored("DefalutSave_FirstToGame\ti\t0;DefalutSave_WaveLevel1\ti\t" + wave + ";DefalutSave_EquippedSkill1\ts\t" + skills);
	}

	static string Hero(string[] show) { return show.Single(l => l.StartsWith("hero ")); }

	[Fact]
	public void WaveSpawnersOpenByTimeAndByTheHerosTrigger_AllKilledWinsTheWave()
	{
		// wave 39: cannons at 0.5 s, domos at 2 s, two more domos when the hero walks into the zone at the left
		string save = Save(39);
		string[] seen = Play.LastShow(Play.Run(ToWave + "frames 5;key S 45;frames 1800;show", save));
		Assert.EndsWith(" wave 40", seen.Single(l => l.StartsWith("save ")));
		Assert.Contains("DefalutSave_TotalKilledNum\ti\t7", File.ReadAllLines(Path.Combine(save, "PlayerPrefs.txt")));
	}

	[Fact]
	public void SkillAndItemFromTheirHudButtons_TheSkillShowsItsCoolDown()
	{
		const string skill = "text m_SkillCollectPerfab(Clone)/common_timefreeze/SkillText: ";
		string[][] shows = Play.Run(ToWave + "frames 40;press UIGameManager UseSkill common_timefreeze;frames 15;show;frames 155;show;press UIGameManager UseItem item_small_potion;show", Save(20, "4%2C1"))
			.Split("> show").Skip(1).Select(s => Play.LastShow("> show" + s)).ToArray();
		Assert.Contains(shows[0], l => l.StartsWith("text timefreeze_robot(Clone)/Text: "));
		Assert.Contains(skill + "60", shows[0]);
		// 155 frames at 30 a second is about 5.2 s, so a 60 s cool down reads about 54, inside
		// 50..60.
		int left = int.Parse(shows[1].Single(l => l.StartsWith(skill)).Substring(skill.Length));	// counting down
		Assert.True(left > 50 && left < 60);
		// the small potion: up to 50 HP
		int[] hp = shows.Skip(1).Select(s => int.Parse(Regex.Match(Hero(s), @"hp (\d+)/300 ").Groups[1].Value)).ToArray();
		Assert.Equal(Math.Min(300, hp[0] + 50), hp[1]);
	}

	[Fact]
	public void EnemysBuffOnTheHero_BlackHolePullsItAway()
	{
		string[] seen = Play.LastShow(Play.Run(ToWave + "frames 200;show", Save(50)));
		// The back-reference \1 makes the hero's position the same as the black hole's.
		Assert.Matches(@"^hero girl\(Clone\) at (\d+ \d+) .* laser_blackhole\(Clone\) at \1 ", Hero(seen));	// from 480 307 onto the black hole
	}

	// in this process: the camera, the tables, a save of its own, the level and a calm hero (its AI off) at the origin
	sealed class Field : IDisposable
	{
		public readonly Actor hero;
		public Field(params string[] spawners)
		{
			// Each Field gets a save folder of its own, so tests share no prefs. Dispose clears
			// the variable again.
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Play.NewSave());
			Engine.Reset();
			// The tag lets Camera.main find it.
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			new GameObject("DataTables").AddComponent<DataTables>();
			new GameObject("DataCache").AddComponent<DataCache>();
			UICharacterSelect.SelectCharacterType = Global.CharIndex.Gunner;
			LevelInfo level = new GameObject("LevelInfo").AddComponent<LevelInfo>();
			hero = Make("Character/girl", Vector3.zero).GetComponent<Actor>();
			level.m_currentCharObjects.Add(hero.gameObject);
			foreach (string s in spawners) UnityEngine.Object.Instantiate(Resources.Load("WaveSpawnersPrefab/" + s));
			new GameObject("EnemyPool").AddComponent<EnemyPool>();
			Engine.Frame();
			hero.GetComponent<Gunner>().enabled = false;
		}
		public static GameObject Make(string prefab, Vector3 at)
		{
			return (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefab), at, Quaternion.identity);
		}
		public Actor Enemy(string prefab, float x, float z)
		{
			GameObject e = Make("Enemy/" + prefab, new Vector3(x, 0f, z));
			LevelInfo.Active.m_currentEnemyObjects.Add(e);
			Engine.Frame();
			return e.GetComponent<Actor>();
		}
		public static Spawner S(string spawner, string child)
		{
			return GameObject.Find(spawner + "(Clone)").transform.FindChild(child).GetComponent<Spawner>();
		}
		public void Dispose() { Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null); }
	}

	[Fact]
	public void SpawnerOpensAfterItsWaitAfterAnotherIsActiveOrClosedOrWhenTheHeroEntersItsZone()
	{
		using (Field f = new Field("Spawner3", "Spawner29", "Spawner39"))
		{
			// 45 frames is 1.5 s: the engine runs 30 frames a second.
			Engine.Frames(45);	// 1.5 s
			Assert.Equal(Spawner.SpawnerState.Active, Field.S("Spawner39", "S1").State);	// waits 0.5 s
			Assert.True(Field.S("Spawner39", "S2").State < Spawner.SpawnerState.Active);	// waits 2 s
			Assert.Equal(Spawner.SpawnerState.Inactive, Field.S("Spawner39", "S3").State);	// the hero is not in its zone
			Assert.Equal(Spawner.SpawnerState.Inactive, Field.S("Spawner29", "S3").State);	// S1 active for 1 s of 4
			f.hero.transform.position = new Vector3(-8f, 0f, 0f);
			Engine.Frames(2);
			Assert.Equal(Spawner.SpawnerState.Active, Field.S("Spawner39", "S3").State);
			// 45 + 2 + 110 = 157 frames, about 5.2 s since the start.
			Engine.Frames(110);	// 5.3 s: S1 active for 4.8 s
			Assert.True(Field.S("Spawner29", "S3").State >= Spawner.SpawnerState.Active);
			Assert.True(Field.S("Spawner39", "S2").State >= Spawner.SpawnerState.Active);
			// Spawner3's S3 opens 1 s after S1 (two cannons, spawned one a second from the pool) has closed: all dead
			Spawner s1 = Field.S("Spawner3", "S1");
			Assert.Equal(Spawner.SpawnerState.Finished, s1.State);
			Assert.Equal(Spawner.SpawnerState.Inactive, Field.S("Spawner3", "S3").State);
			foreach (GameObject e in LevelInfo.Active.m_currentEnemyObjects.Where(e => e.GetComponent<Enemy>().EnemySpawner == s1).ToArray())
				e.GetComponent<Actor>().OnApplyDamage(10000f);
			// Waits at most 150 frames (5 s) for the die animations to end.
			for (int i = 0; i < 150 && s1.State != Spawner.SpawnerState.Close; i++) Engine.Frame();	// the die animation, then gone
			Assert.Equal(Spawner.SpawnerState.Close, s1.State);
			Assert.Equal(Spawner.SpawnerState.Inactive, Field.S("Spawner3", "S3").State);
			// 31 frames is just over the 1 s S3 waits after S1 has closed.
			Engine.Frames(31);
			Assert.True(Field.S("Spawner3", "S3").State >= Spawner.SpawnerState.Active);
		}
	}

	// a buff made here (none of these is in a prefab file: nothing in the game sends them) put on an actor for a time
	static T Put<T>(Actor on, GameObject sender, float time) where T : Buff
	{
		GameObject prefab = new GameObject(typeof(T).Name);
		// The prefab carries a long time. The real time is set below on the buff AddBuff returns.
		prefab.AddComponent<T>().m_buffTime = 1e6f;
		T buff = (T)on.AddBuff(prefab, sender, on.gameObject);
		buff.m_buffTime = time;
		return buff;
	}
	static Buff Put(Actor on, string buff) { return Buff.AddBuff((GameObject)Resources.Load("Buff/" + buff), LevelInfo.Active.m_currentCharObjects[0], on.gameObject); }

	[Fact]
	public void SkillNeedsATargetAndIsRefusedWhileCoolingDown_ItemNeedsItsMpAndCoolsDown()
	{
		using (Field f = new Field())
		{
			f.hero.AddSkill("girl_valkyrie");
			f.hero.LoadSkills();
			Engine.Frame();
			Assert.False(f.hero.UseSkill("girl_valkyrie"));	// no enemy within its radius: refused, no cool down
			Actor domo = f.Enemy("domo", 0f, 4f);
			domo.GetComponent<Enemy>().enabled = false;
			float hp = domo.Hitpoint;
			Assert.True(f.hero.UseSkill("girl_valkyrie"));
			Engine.Frames(60);
			Assert.True(domo.Hitpoint < hp);
			Assert.False(f.hero.UseSkill("girl_valkyrie"));
			// Cool down in seconds × 30 frames, less 30, stops 1 s before it ends. A 10 s cool
			// down gives 270 frames, then the 31 below pass its end.
			Engine.Frames((int)(f.hero.GetSkill(0).GetCurrentCoolDown() * 30) - 30);
			Assert.False(f.hero.UseSkill("girl_valkyrie"));
			Engine.Frames(31);
			Assert.True(f.hero.UseSkill("girl_valkyrie"));
			f.hero.DelSkill("girl_valkyrie");
			// items: the pack starts with 10 MP, and gains 1 every 2 s
			GameObject pack = new GameObject("UserPack") { active = false };
			pack.AddComponent<UserPack>().m_ItemListPerfab = new[] { "potion", "shield", "bomb", "freeze", "poison", "small_potion", "god", "thunder", "haste" }.Select(n => (GameObject)Resources.Load("Item/item_" + n)).ToArray();
			pack.active = true;
			// The hit goes 100 past the defence, so the 50 HP heal below is not cut by the
			// maximum.
			f.hero.OnApplyDamage(f.hero.GetActorAttr(Attribute.AttributeEnum.DEFENCE) + 100f);
			hp = f.hero.Hitpoint;
			Assert.False(UserPack.UserItem(Item.ItemType.GOD, f.hero.gameObject));	// 50 MP
			Assert.Equal(10, UserPack.Active.GetItemMp());
			Assert.True(UserPack.UserItem(Item.ItemType.SMALL_POTION, f.hero.gameObject));	// 10 MP, 50 HP
			Assert.Equal(0, UserPack.Active.GetItemMp());
			Assert.Equal(hp + 50f, f.hero.Hitpoint);
			// 0 + 100 MP. GOD then costs 50, leaving 50.
			UserPack.Active.AddItemMp(100);
			Assert.False(UserPack.UserItem(Item.ItemType.SMALL_POTION, f.hero.gameObject));	// cooling down (30 s)
			Assert.True(UserPack.UserItem(Item.ItemType.GOD, f.hero.gameObject));
			Assert.Equal(50, UserPack.Active.GetItemMp());
			// 901 frames is just over 30 s. That passes the small potion's 30 s cool down and adds
			// 15 MP at 1 every 2 s: 50 + 15 = 65.
			Engine.Frames(901);
			Assert.Equal(65, UserPack.Active.GetItemMp());	// 1 MP every 2 s meanwhile
			Assert.True(UserPack.UserItem(Item.ItemType.SMALL_POTION, f.hero.gameObject));
		}
	}

	[Fact]
	public void BuffsChangeWhatTheyNameThenEnd()
	{
		using (Field f = new Field())
		{
			Actor domo = f.Enemy("domo", 0f, 1.6f);		// within its reach of the hero
			// dizzy (freeze, 3 s): no hit meanwhile; then it hits
			Put(domo, "freeze");
			Put(domo, "freeze");	// again: it keeps the one it has (no replacing), the new one goes
			float hp = f.hero.Hitpoint;
			// 85 frames is under the 3 s (90 frames) of the freeze.
			Engine.Frames(85);
			Assert.Equal(hp, f.hero.Hitpoint);
			Assert.Single(domo.GetComponentsInChildren<DizzyBuff>());
			Engine.Frames(60);
			Assert.True(f.hero.Hitpoint < hp);
			// attribute (slow, 3 s): half the move speed
			float speed = domo.GetActorAttr(Attribute.AttributeEnum.MOVE_SPEED);
			Put(domo, "slow");
			Assert.Equal(speed / 2f, domo.GetActorAttr(Attribute.AttributeEnum.MOVE_SPEED));
			// 92 frames is past the 3 s of the slow.
			Engine.Frames(92);
			Assert.Equal(speed, domo.GetActorAttr(Attribute.AttributeEnum.MOVE_SPEED));
			// periodic damage (poison: 10 every 0.5 s, less the defence) and heal, each for its time
			hp = domo.Hitpoint;
			// In 1.2 s, ticks at 0.5 s and 1 s give two hits. The 40 frames (1.33 s) outlast it,
			// so the test expects exactly 2 × (10 − defence).
			Put(domo, "poison").m_buffTime = 1.2f;
			Engine.Frames(40);
			Assert.Equal(hp - 2f * (10f - domo.GetActorAttr(Attribute.AttributeEnum.DEFENCE)), domo.Hitpoint, 3);
			hp = domo.Hitpoint;
			// 1.1 s holds one whole second, so one heal of 3 comes within the 60 frames.
			Put<ChangeAttrIntervalBuff>(domo, domo.gameObject, 1.1f).m_cureHpValue = 3f;	// 3 a second
			Engine.Frames(60);
			Assert.Equal(hp + 3f, domo.Hitpoint, 3);
			// taunt: it goes for the one who sent it, and back when it ends
			Actor dummy = f.Enemy("dummy", 6f, 0f);
			Put<ChangeTargetBuff>(domo, dummy.gameObject, 3f);
			Engine.Frames(60);
			Assert.True(Vector3.Distance(domo.transform.position, dummy.transform.position) < 1.5f);
			// 120 frames in all is past the 3 s taunt, so the domo has turned back toward the
			// hero.
			Engine.Frames(60);
			Assert.True(domo.transform.position.x < 5f);
			// pull: drawn to its sender while it lasts
			Put<PosFixBuff>(domo, dummy.gameObject, 1f);	// 1 m a frame
			// At 1 m a frame, 6 frames cover the 6 m from the origin to the dummy.
			Engine.Frames(6);
			Assert.True(Vector3.Distance(domo.transform.position, dummy.transform.position) < 1f);
			// teleport: the hero's drag-to-move is off for its time
			Put<TeleportBuff>(f.hero, f.hero.gameObject, 1f);
			Assert.False(f.hero.IsUserDragMove());
			// 31 frames is past the 1 s teleport.
			Engine.Frames(31);
			Assert.True(f.hero.IsUserDragMove());
		}
	}

	[Fact]
	public void LaserLauncherBeamStopsAtAWall_ReachesPastItOnceClear()
	{
		using (Field f = new Field())
		{
			GameObject wall = GameObject.CreatePrimitive(PrimitiveType.Cube);	// between the launcher and the hero
			wall.layer = LayerMask.NameToLayer(Global.Wall_Layer);
			wall.transform.position = new Vector3(0f, 0f, 2f);
			f.Enemy("laser_launcher", 0f, 4.5f);
			float hp = f.hero.Hitpoint;
			Engine.Frames(120);		// crouches, aims, fires (4 s) into the wall
			Assert.Equal(hp, f.hero.Hitpoint);
			wall.transform.position = new Vector3(20f, 0f, 0f);	// as if the launcher had turned past it
			Engine.Frames(30);
			Assert.True(f.hero.Hitpoint < hp);
		}
	}

	[Fact]
	public void GiantSlamsWhatIsInReach_PlantHidesMovesAndReappearsByTheHero_SomeTakeNoDamageButWhenTheySay()
	{
		using (Field f = new Field())
		{
			Actor giant = f.Enemy("giant_slam", 0f, 6f);
			float hp = f.hero.Hitpoint;
			Engine.Frames(150);		// walks up to its reach, slams from its hand in front
			Assert.True(f.hero.Hitpoint < hp);
			giant.DestroyActor();
			// the plant shoots from near the hero; when the hero is beyond its alarm radius it hides, moves and comes up by it
			Actor plant = f.Enemy("plant", 0f, 5f);
			Engine.Frames(30);
			Assert.True(Vector3.Distance(plant.transform.position, Vector3.zero) < 7f && !plant.m_invalid);
			f.hero.transform.position = new Vector3(9f, 0f, -6f);
			Engine.Frames(30);
			Assert.True(plant.m_invalid);
			int frames = 0;
			while (plant.m_invalid && frames++ < 1800) Engine.Frame();
			Assert.True(Vector3.Distance(plant.transform.position, f.hero.transform.position) < 7f && !plant.m_invalid);
			// the dummy takes nothing; the laser launcher half while it moves; the black hole only while it waits, worn out
			Actor dummy = f.Enemy("dummy", 5f, 0f), launcher = f.Enemy("laser_launcher", -10f, 8f), hole = f.Enemy("laser_blackhole", 10f, 8f);
			hp = dummy.Hitpoint;
			dummy.OnApplyDamage(1000f);
			Assert.Equal(hp, dummy.Hitpoint);
			hp = launcher.Hitpoint;
			// Halved while moving, then less the defence: (40 + 2D) / 2 − D = 20, whatever D is.
			launcher.OnApplyDamage(40f + launcher.GetActorAttr(Attribute.AttributeEnum.DEFENCE) * 2f);
			Assert.Equal(hp - 20f, launcher.Hitpoint, 3);
			hp = hole.Hitpoint;
			// Each frame hits 1 past the defence. The loop stops on the first hit that takes HP,
			// or after 600 frames (20 s).
			for (frames = 0; hole.Hitpoint == hp && frames < 600; frames++)
			{
				hole.OnApplyDamage(hole.GetActorAttr(Attribute.AttributeEnum.DEFENCE) + 1f);
				Engine.Frame();
			}
			// Over 90 frames means it took nothing for the first 3 s. The one hit that took off 1
			// HP ended the loop.
			Assert.True(frames > 90 && hole.Hitpoint == hp - 1f);
		}
	}
}
