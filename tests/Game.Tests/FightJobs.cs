// Jobs 17 wave start, 18 move and target, 19 fight, 23 pause, played through the start program; then the rules
// they rest on (damage through defence, buffs and immunity; combos), on actors built from the prefab files.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class FightJobs
{
	/// <summary>
	/// Selects the Gunner, then taps to start the wave after the 60 frames. It ends in ';' so more
	/// commands can follow it.
	/// </summary>
	const string Wave1 = "frames 10;press UICharacterSelect SelectGun;frames 60;tap 480 320;";
	/// <summary>
	/// Every tutorial dialog's text is printed under this prefix.
	/// </summary>
	const string Dialog = "text m_dialog(Clone)/String: ";

	static string Saved(string save, string key)
	{
		// Each line in PlayerPrefs.txt is key, type and value, split by tabs. Keys carry the
		// prefix of the one user DefalutSave. The result is null while the key is not saved.
		return File.ReadAllLines(Path.Combine(save, "PlayerPrefs.txt")).Select(l => l.Split('\t')).Where(p => p[0] == "DefalutSave_" + key).Select(p => p[2]).FirstOrDefault();
	}

	// the `hero` line of a show: the hero, then each enemy (name, screen x y, hp, max hp, " target" on the hero's)
	static List<Match> Seen(string[] show)
	{
		// Groups: 1 name, 2 x, 3 y, 4 hp, 5 max hp, 6 " target". Single fails unless exactly one
		// hero line was printed.
		return Regex.Matches(show.Single(l => l.StartsWith("hero ")), @"(\S+) at (-?\d+) (-?\d+) hp (-?[\d.]+)/([\d.]+)( target)?").Cast<Match>().ToList();
	}
	/// <summary>
	/// Parsing is culture-invariant, so a '.' decimal reads the same on any machine. The cast
	/// truncates toward zero: 12.9 gives 12.
	/// </summary>
	static int N(Match m, int group) { return (int)float.Parse(m.Groups[group].Value, System.Globalization.CultureInfo.InvariantCulture); }

	// the player at the screen: each move is sent while the game runs, and what `show` then prints read before the next
	sealed class Live : IDisposable
	{
		readonly Process p;
		public Live(string save)
		{
			// One process lives for the whole test, so the game's state carries over from one Show
			// to the next.
			p = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
				{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = save });
		}
		public string[] Show(string commands)
		{
			// Each ';' becomes a new line. The appended show makes every call end in a print that
			// can be read back.
			p.StandardInput.Write(commands.Replace(";", "\n") + "\nshow\n");
			p.StandardInput.Flush();
			string line;
			while ((line = p.StandardOutput.ReadLine()) != "> show") Assert.NotNull(line);
			List<string> seen = new List<string>();
			// A show's print ends with its save line, which is kept as the last entry.
			do seen.Add(line = p.StandardOutput.ReadLine()); while (!line.StartsWith("save "));
			return seen.ToArray();
		}
		// waits (5 frames at a time, 20 s at most) until the screen shows what is looked for
		public string[] Until(Func<string[], bool> sought)
		{
			// 120 looks of 5 frames each: 600 frames, the 20 s at 30 frames a second.
			for (int i = 0; i < 120; i++) { string[] seen = Show("frames 5"); if (sought(seen)) return seen; }
			throw new Xunit.Sdk.XunitException("not seen");
		}
		/// <summary>
		/// Closing input ends the command stream, so the program exits and WaitForExit returns.
		/// </summary>
		public void Dispose() { p.StandardInput.Close(); p.WaitForExit(); }
	}

	[Fact]
	public void WaveStartsWithBannerThenTutorialsRememberedInSave()
	{
		string save = Play.NewSave();
		using (Live game = new Live(save))
		{
			string[] seen = game.Show(Wave1 + "frames 30");
			Assert.Contains("text m_startWavePerfab(Clone)/StartBg/WaveText: 关卡 1", seen);
			Assert.Contains("text m_startWavePerfab(Clone)/StartBg/StartText: 开始！", seen);
			// after the banner: move (the joystick comes with the pointer); then the first combo, the hero's first attack, the skill when
			// two enemies are near, the hero hurt, the weapon switch; each ends by what it asks, once its 1.5 s have passed
			game.Until(s => s.Contains(Dialog + "拖动摇杆或按W/A/S/D移动英雄。"));
			// The open tutorial is saved as 0 until what it asks is done.
			Assert.Equal("0", Saved(save, "Tutorial0"));
			seen = game.Show("frames 50;drag 200 200 300 200 20");
			Assert.DoesNotContain(Dialog + "拖动摇杆或按W/A/S/D移动英雄。", seen);
			Assert.Equal("1", Saved(save, "Tutorial0"));
			// Each entry holds the dialog, its Tutorial index in the save, and the act that closes
			// it, in the order the game shows them.
			foreach (var (text, index, act) in new[] { ("快速连续击杀敌人形成连击，获得额外金币。", 4, "tap 700 500"), ("英雄会攻击选中的敌人。点击攻击按钮开火。", 1, "tap 700 500"),
				("点击技能按钮使用技能。技能需要冷却时间。", 3, "press UIGameManager UseSkill girl_valkyrie"), ("你正在受到攻击！保持移动，注意生命值。", 2, "tap 700 500"),
				("点击武器按钮在武器A和武器B之间切换。", 5, "press UIGameManager ChangeEquip") })
			{
				game.Until(s => s.Contains(Dialog + text));
				// The 50 frames come first: a dialog cannot close before its 1.5 s (45 frames).
				Assert.DoesNotContain(Dialog + text, game.Show("frames 50;" + act));
				Assert.Equal("1", Saved(save, "Tutorial" + index));
			}
			// wave 2: select an enemy (the marked one)
			game.Until(s => s.Contains("text m_WaveEndPerfabAndroid(Clone)/NextRetryButton/Text: 下一关"));
			game.Show("press UIGameManager GoNextRetry;frames 90;tap 480 320");
			game.Until(s => s.Contains(Dialog + "点击敌人将其选为目标。"));
			// Skip(1) drops the hero. Each enemy is tapped where the screen shows it.
			foreach (Match e in Seen(game.Show("frames 50")).Skip(1))
				game.Show("tap " + N(e, 2) + " " + N(e, 3));
		}
		// Tutorials 0 to 6 all saved as done.
		Assert.All(Enumerable.Range(0, 7), i => Assert.Equal("1", Saved(save, "Tutorial" + i)));
	}

	[Fact]
	public void HeroMovesByKeysAndJoystick_TappedEnemyBecomesTarget()
	{
		using (Live game = new Live(Play.Tutored()))
		{
			// Entry 0 is the hero, the first match on its line.
			Match hero = Seen(game.Show(Wave1 + "frames 150"))[0];
			Match up = Seen(game.Show("key W 15"))[0];
			// W moves the hero straight up the screen: y grows by more than 20 and x stays the
			// same.
			Assert.True(N(up, 3) > N(hero, 3) + 20 && N(up, 2) == N(hero, 2));
			Match right = Seen(game.Show("drag 200 200 300 200 45"))[0];
			// A 100-pixel drag to the right, held 45 frames, carries the hero more than 100 pixels
			// right.
			Assert.True(N(right, 2) > N(up, 2) + 100);
			// tap (on the right half: the left is the joystick's) an enemy that is not the target, until it is in range
			for (int i = 0; ; i++)
			{
				Assert.True(i < 200, "no enemy could be tapped");
				string[] seen = game.Show("frames 3");
				List<Match> enemies = Seen(seen).Skip(1).ToList();
				// Group 6 absent means not the target. x > 500 keeps the tap on the right half,
				// where it selects instead of steering.
				int other = enemies.FindIndex(e => !e.Groups[6].Success && N(e, 2) > 500);
				// Waits until there is both a target and another enemy to switch to.
				if (other < 0 || !enemies.Any(e => e.Groups[6].Success)) continue;
				List<Match> after = Seen(game.Show("tap " + N(enemies[other], 2) + " " + N(enemies[other], 3))).Skip(1).ToList();
				// Success needs the same enemies in the same order, with the tapped one now
				// marked. Otherwise one moved or died, so try again.
				if (after.Count == enemies.Count && after[other].Groups[6].Success) break;
			}
		}
	}

	[Fact]
	public void HeroShootsItsTargetEnemiesDieAndDropCoinsAndMpPickedUp_CombosCount()
	{
		string save = Play.Tutored();
		using (Live game = new Live(save))
		{
			game.Show(Wave1 + "frames 100");
			game.Until(s => Seen(s).Skip(1).Any(e => e.Groups[6].Success && N(e, 4) < N(e, 5)));	// the target's HP bar falls
			game.Until(s => s.Contains("text m_CombosCollectPerfab(Clone)/small/TitleText: 连击"));
			Func<string[], int> Mp = s => int.Parse(Regex.Match(s.Single(l => l.StartsWith("hero ")), @" mp (\d+)").Groups[1].Value);
			int mp = Mp(game.Show("frames 1"));
			// mp is reassigned on every look, so each comparison is against the previous look's
			// value.
			game.Until(s => mp + 1 < (mp = Mp(s)));	// MP picked up: more at once than the 1 gained every 2 s
			game.Show("press UIGameManager ChangeEquip");	// weapon B in hand: the multi-shot's side shots hurt an enemy beside the target
			game.Until(s => Seen(s).Skip(1).Any(e => !e.Groups[6].Success && N(e, 4) < N(e, 5)));
			string[] seen = game.Until(s => s.Any(l => l.StartsWith("text m_WaveEndPerfabAndroid(Clone)/CollectedNumText: ")));
			Assert.Contains("text m_WaveEndPerfabAndroid(Clone)/WaveEndText: 关卡 1 完成！", seen);
			Assert.True(int.Parse(seen.Single(l => l.Contains("CollectedNumText: ")).Split(": ")[1]) > 0);	// coins picked up
			// Nothing follows "enemies": none are left.
			Match hero = Regex.Match(seen.Single(l => l.StartsWith("hero ")), @"hp (\d+)/300 mp (\d+) enemies $");
			Assert.True(int.Parse(hero.Groups[2].Value) > 10, seen.Single(l => l.StartsWith("hero ")));	// 10 at start
		}
		// All four of wave 1's enemies were killed.
		Assert.Equal("4", Saved(save, "TotalKilledNum"));
		Assert.True(int.Parse(Saved(save, "Combos")) > 0);
		Assert.Equal("2", Saved(save, "Equip_girl_B_1"));	// Equipped
	}

	[Theory]
	[InlineData("Gun", "girl_B_1")]		// multi-shot
	[InlineData("Gun", "girl_B_2")]		// shotgun
	[InlineData("Explode", "explode_A_1")]	// explosive
	[InlineData("Explode", "explode_B_1")]	// mines
	public void EachHeroWeaponWinsWave1(string hero, string weapon)
	{
		// The Exploder is selectable, both A weapons are Prepared (1), and the weapon under test
		// is Equipped (2).
		string save = Play.Tutored("DefalutSave_CanSelectExpload\ti\t1;DefalutSave_Equip_girl_A_1\ti\t1;DefalutSave_Equip_explode_A_1\ti\t1;DefalutSave_Equip_" + weapon + "\ti\t2");
		// 900 frames is the length of a wave.
		string[] seen = Play.LastShow(Play.Run(Wave1.Replace("SelectGun", "Select" + hero) + "frames 900;show", save));
		Assert.Contains("text m_WaveEndPerfabAndroid(Clone)/WaveEndText: 关卡 1 完成！", seen);
		Assert.Equal("4", Saved(save, "TotalKilledNum"));
	}

	[Fact]
	public void EscapePausesTheWave_MusicToggle_ResumeAndStore()
	{
		string output = Play.Run(Wave1 + "frames 200;key Escape;show;frames 60;show;press UIGameManager ChangeMusic;show;"
			+ "press UIGameManager UnPauseGame;frames 30;show;key Escape;press UIGameManager GoStore;frames 30;show", Play.Tutored());
		// Splits at each show's echo. Putting the echo back lets LastShow read that one show.
		string[][] shows = output.Split("> show").Skip(1).Select(s => Play.LastShow("> show" + s)).ToArray();
		foreach (string text in new[] { "PauseText: 暂停", "ResumeText: 继续", "StoreText: 商店", "MusicText: 音乐: 开" })
			Assert.Contains("text m_gameMenuPerfab(Clone)/" + text, shows[0]);
		string hero = shows[0].Single(l => l.StartsWith("hero "));
		Assert.StartsWith(hero, shows[1].Single(l => l.StartsWith("hero ")));	// nothing moves nor fights (a spawner may add one)
		Assert.Contains("text m_gameMenuPerfab(Clone)/MusicText: 音乐: 关", shows[2]);
		Assert.DoesNotContain(shows[3], l => l.Contains("m_gameMenuPerfab"));
		// After the resume the hero line changes, so the game runs again.
		Assert.NotEqual(hero, shows[3].Single(l => l.StartsWith("hero ")));
		Assert.Contains("scene Android_ShopScene", shows[4]);
		// a hero with no skill equipped: the wave pauses too
		output = Play.Run("frames 10;press UICharacterSelect SelectGun;frames 30;press UIShop NextGroup;frames 30;press UIShop NextGroup;frames 90;tap 480 320;frames 200;key Escape;show",
			Play.Tutored("DefalutSave_FirstToGame\ti\t0;DefalutSave_EquippedSkill1\ts\t"));
		Assert.Contains("text m_gameMenuPerfab(Clone)/PauseText: 暂停", Play.LastShow(output));
	}

	// in this process: the camera, the tables and a save of its own, the level, a hero and an enemy from their prefab files
	sealed class Arena : IDisposable
	{
		public readonly Actor hero, enemy;
		public Arena()
		{
			// Set before the tables and cache start, so the save they read and write is this
			// test's own folder.
			Environment.SetEnvironmentVariable("GAME_SAVE_DIR", Play.NewSave());
			// Clears what an earlier in-process test left.
			Engine.Reset();
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			new GameObject("DataTables").AddComponent<DataTables>();
			new GameObject("DataCache").AddComponent<DataCache>();
			LevelInfo level = new GameObject("LevelInfo").AddComponent<LevelInfo>();
			hero = Make("Character/girl", 0f);
			enemy = Make("Enemy/domo", 30f);	// out of each other's reach: only the test hits
			level.m_currentCharObjects.Add(hero.gameObject);
			level.m_currentEnemyObjects.Add(enemy.gameObject);
			// One frame runs the components' start before any hit.
			Engine.Frame();
		}
		static Actor Make(string prefab, float z)
		{
			// Resources.Load returns an Object, so the clone is cast to GameObject.
			return ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefab), new Vector3(0f, 0f, z), Quaternion.identity)).GetComponent<Actor>();
		}
		public void Buff(Actor on, string buff) { on.AddBuff((GameObject)Resources.Load("Buff/" + buff), hero.gameObject, on.gameObject); }
		/// <summary>
		/// The next in-process test gets the default save folder back.
		/// </summary>
		public void Dispose() { Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null); }
	}

	[Fact]
	public void DamagePassesDefenceBuffsAndImmunity()
	{
		using (Arena a = new Arena())
		{
			float defence = a.enemy.GetActorAttr(Attribute.AttributeEnum.DEFENCE), hp = a.enemy.Hitpoint;
			Assert.True(defence > 0f && hp > 20f);
			// Damage past the defence is what hurts: defence + 10 takes 10.
			a.enemy.OnApplyDamage(defence + 10f);
			Assert.Equal(hp - 10f, a.enemy.Hitpoint, 3);
			a.enemy.OnApplyDamage(defence / 2f);	// less than the defence: nothing, and no heal
			Assert.Equal(hp - 10f, a.enemy.Hitpoint, 3);
			// With the curve off, InitActorAttr takes the defence from m_defence.
			a.enemy.GetComponent<Enemy>().m_useDefenceDevelopmentCurve = false;	// off its curve: the defence set on its actor
			a.enemy.m_defence = 7f;
			a.enemy.InitActorAttr();
			Assert.Equal(7f, a.enemy.GetActorAttr(Attribute.AttributeEnum.DEFENCE));
			// god takes no damage at all.
			a.Buff(a.enemy, "god");
			a.enemy.OnApplyDamage(1000f);
			Assert.Equal(hp - 10f, a.enemy.Hitpoint, 3);
			// the hero: a shield (100) takes what passes the defence until spent; a hit that hurts makes it immune for 1.5 s
			defence = a.hero.GetActorAttr(Attribute.AttributeEnum.DEFENCE);
			hp = a.hero.Hitpoint;
			a.Buff(a.hero, "shield");
			// The 60 past the defence goes into the shield, leaving 40 of its 100.
			a.hero.OnApplyDamage(defence + 60f);
			Assert.Equal(hp, a.hero.Hitpoint, 3);
			// The shield's last 40 are spent and 20 gets through.
			a.hero.OnApplyDamage(defence + 60f);
			Assert.Equal(hp - 20f, a.hero.Hitpoint, 3);
			// Immune for 1.5 s after that hurt, so nothing.
			a.hero.OnApplyDamage(defence + 60f);
			Assert.Equal(hp - 20f, a.hero.Hitpoint, 3);
			// 46 frames is just past the 45 of the 1.5 s.
			Engine.Frames(46);
			// With no shield left, all 60 hurt: 80 lost in all.
			a.hero.OnApplyDamage(defence + 60f);
			Assert.Equal(hp - 80f, a.hero.Hitpoint, 3);
			// at no HP it dies, and takes nothing more
			Engine.Frames(46);
			// Past immunity again, so the killing hit is not swallowed.
			a.hero.OnApplyDamage(10000f);
			Assert.True(a.hero.IsDead());
			float dead = a.hero.Hitpoint;
			a.hero.OnApplyDamage(10f);
			Assert.Equal(dead, a.hero.Hitpoint);
			// A dead hero leaves the level's list.
			Assert.Empty(LevelInfo.Active.m_currentCharObjects);
			// a bullet flies to its target at its speed: 20 m/s, 10 m in half a second
			Bullet bullet = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Bullets/bullet"), Vector3.up, Quaternion.identity)).GetComponent<Bullet>();
			bullet.SetTarget(a.enemy.gameObject);
			Engine.Frames(15);
			// 15 frames at 30 a second is 0.5 s, so z goes from 0 to 10 toward the enemy at 30.
			Assert.Equal(10f, bullet.transform.position.z, 3);
		}
	}

	[Fact]
	public void CombosCountTheHerosHitsUntilTheHeroIsHurt_BestKept()
	{
		using (Arena a = new Arena())
		{
			// The saved best starts at 0, so the 3 seen below comes from this test.
			DataCache.CurrentPlayerInfo.SetCombos(0);
			a.enemy.SetAttacker(a.hero.gameObject);
			a.enemy.OnApplyDamage(1f);
			a.enemy.OnApplyDamage(1f);
			a.enemy.OnApplyDamage(1f);
			Assert.Equal(3, LevelInfo.GetCombos());
			a.enemy.SetAttacker(a.enemy.gameObject);	// not the hero's hit
			a.enemy.OnApplyDamage(1f);
			Assert.Equal(3, LevelInfo.GetCombos());
			a.hero.OnApplyDamage(10f);		// the hero hurt: the run ends, the best is kept (level and save)
			Assert.Equal(0, LevelInfo.GetCombos());
			Assert.Equal(3, LevelInfo.GetCurLevelMaxCombos());
			Assert.Equal(3, DataCache.CurrentPlayerInfo.GetCombos());
			a.enemy.SetAttacker(a.hero.gameObject);
			a.enemy.OnApplyDamage(1f);
			a.hero.OnApplyDamage(10f);				// immune (1.5 s after a hurt): the run goes on
			Assert.Equal(1, LevelInfo.GetCombos());
			// Past the 1.5 s of immunity, so the next hit counts.
			Engine.Frames(46);
			a.hero.OnApplyDamage(10f);
			Assert.Equal(0, LevelInfo.GetCombos());
			Assert.Equal(3, LevelInfo.GetCurLevelMaxCombos());
			Assert.Equal(3, DataCache.CurrentPlayerInfo.GetCombos());
		}
	}
}
