// The start: does what the Unity player would do and no more. It registers the game's scenes, loads
// LoadingScene, runs frames, and plays the player's part from commands read from standard input or a
// file, one a line:
//   frames N              run N frames (1/30 s each)
//   tap X Y               touch the screen at (X, Y) (origin bottom left, 960 x 640)
//   hold X Y N            touch and hold for N frames
//   drag X1 Y1 X2 Y2 N    touch, move to (X2, Y2) and lift over N frames (the joystick)
//   key NAME [N]          hold a key (Escape, W, A, S, D) for N frames
//   press OBJECT METHOD [ARG]   an EZ GUI button: where the scene or a prefab holds a control bound to METHOD of
//                         OBJECT (with ARG: the one whose ButtonParam/ButtonStrParam the game set to ARG), that
//                         control's tap, refused while it is hidden, disabled, inactive or gone; else METHOD sent
//                         to the object. PurchaseManager takes the billing plug-in's answers: no button reaches it
//   gui LABEL             press the OnGUI button with that caption
//   show                  the scene, its visible texts, and the save's gold, gems and wave level
//                         (in a wave also: hero NAME at X Y hp HP/MAX mp MP enemies NAME at X Y hp HP/MAX[ target], ...)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		Scenes.Register();
		Engine.LoadScene(Global.LoadSceneName);
		TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			try { Run(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("Error: bad arguments: " + line); }
			s_bound.UnionWith(Controls().Select(c => c.scriptWithMethodToInvoke.name + "." + c.methodToInvoke));
		}
		PlayerPrefs.Save();
		return 0;
	}

	static void Run(string[] a)
	{
		switch (a[0])
		{
			case "frames": Engine.Frames(int.Parse(a[1])); break;
			case "tap": Input.QueueTouch(F(a[1]), F(a[2]), F(a[1]), F(a[2]), 2); Engine.Frames(2); break;
			case "hold": Input.QueueTouch(F(a[1]), F(a[2]), F(a[1]), F(a[2]), int.Parse(a[3])); Engine.Frames(int.Parse(a[3])); break;
			case "drag": Input.QueueTouch(F(a[1]), F(a[2]), F(a[3]), F(a[4]), int.Parse(a[5])); Engine.Frames(int.Parse(a[5])); break;
			case "key":
				KeyCode key;
				if (!Enum.TryParse(a[1], out key)) { Console.WriteLine("Error: no key " + a[1]); break; }
				int n = a.Length > 2 ? int.Parse(a[2]) : 1;
				Input.QueueKey(key, n);
				Engine.Frames(n);
				break;
			case "press": Press(a[1], a[2], a.Length > 3 ? string.Join(" ", a.Skip(3)) : null); break;
			case "gui":
				string label = string.Join(" ", a.Skip(1));
				GUI.Press(label);
				Engine.Frame();
				if (!GUI.PressTaken) Console.WriteLine("Error: no GUI button [" + label + "]");
				break;
			case "show": Show(); break;
			default: Console.WriteLine("Error: unknown command " + a[0]); break;
		}
	}

	static float F(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

	// "OBJECT.METHOD" of every control seen bound so far: once its control is gone, the method can't be pressed
	static readonly HashSet<string> s_bound = new HashSet<string>();

	static IEnumerable<AutoSpriteControlBase> Controls()
	{
		return Engine.Objects.SelectMany(g => g.GetComponents<AutoSpriteControlBase>()).Where(c => c.scriptWithMethodToInvoke && c.methodToInvoke != "");
	}

	static void Press(string objectName, string method, string arg)
	{
		if (objectName == "PurchaseManager") { Console.WriteLine("Error: PurchaseManager takes the billing plug-in's answers, no button"); return; }
		GameObject go = Engine.Objects.FirstOrDefault(g => g.name == objectName && g.active);	// a hidden screen's buttons can't be pressed
		if (!go) { Console.WriteLine("Error: no active object " + objectName); return; }
		string key = objectName + "." + method, name = key + (arg == null ? "" : " " + arg);
		AutoSpriteControlBase[] bound = Controls().Where(c => c.scriptWithMethodToInvoke.gameObject == go && c.methodToInvoke == method).ToArray();
		if (bound.Length > 0 || s_bound.Contains(key))
		{
			if (arg != null) bound = bound.OfType<UIButton>().Where(b => b.ButtonStrParam == arg || b.ButtonParam.ToString() == arg).ToArray();
			if (bound.Length == 0) Console.WriteLine("Error: no button for " + name + " (gone, or none with that parameter)");
			else if (!bound.Any(c => c.SimulatePress())) Console.WriteLine("Error: the button for " + name + " is hidden, disabled or inactive");
			else Engine.Frame();
			return;
		}
		int number;
		object value = arg == null ? null : int.TryParse(arg, out number) ? (object)number : arg;
		go.SendMessage(method, value);
		Engine.Frame();
	}

	static void Show()
	{
		Console.WriteLine("scene " + Application.loadedLevelName);
		foreach (GameObject go in Engine.Objects.Where(g => g.active))
		{
			foreach (SpriteText t in go.GetComponents<SpriteText>())
				if (!t.IsHidden() && !string.IsNullOrEmpty(t.Text)) Console.WriteLine("text " + PathOf(go) + ": " + t.Text.Replace("\n", "\\n"));
			foreach (TextMesh t in go.GetComponents<TextMesh>())
				if (!string.IsNullOrEmpty(t.text)) Console.WriteLine("text " + PathOf(go) + ": " + t.text.Replace("\n", "\\n"));
		}
		foreach (string s in GUI.Drawn) Console.WriteLine("gui " + s);
		// what the wave's art shows (screen positions): the hero, its HP bar, its MP; the enemies, their HP bars, the hero's aim mark
		if (LevelInfo.Active && Application.loadedLevelName.StartsWith(Global.WaveSceneName))
			foreach (GameObject h in LevelInfo.Active.m_currentCharObjects)
			{
				GameObject t = h.GetComponent<BaseCharacterAi>().m_selectTarget;
				Console.WriteLine("hero " + Seen(h) + " mp " + (UserPack.Active ? UserPack.Active.GetItemMp() : 0) + " enemies "
					+ string.Join(", ", LevelInfo.Active.m_currentEnemyObjects.Select(e => Seen(e) + (e == t ? " target" : ""))));
			}
		PlayerInfo save = DataCache.CurrentPlayerInfo;
		if (save != null)
			Console.WriteLine("save gold " + save.Gold + " gems " + save.Silicon + " wave " + save.GetWaveLevel((int)UICharacterSelect.SelectCharacterType));
	}

	static string Seen(GameObject go)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
		Actor a = go.GetComponent<Actor>();
		return FormattableString.Invariant($"{go.name} at {p.x:0} {p.y:0} hp {a.Hitpoint:0.#}/{a.GetActorAttr(Attribute.AttributeEnum.MaxHP):0.#}");
	}

	static string PathOf(GameObject go)
	{
		return go.transform.parent ? PathOf(go.transform.parent.gameObject) + "/" + go.name : go.name;
	}
}
