// Stand-in for the Unity engine's Input (touches, mouse and keys that the host queues for coming frames)
// and the immediate-mode GUI (a button is pressed when the host presses its label).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Escape = 27, A = 97, D = 100, S = 115, W = 119 }

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	public static class Input
	{
		class FrameInput { public readonly List<Touch> touches = new List<Touch>(); public readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(); }
		static readonly List<FrameInput> s_queue = new List<FrameInput>();
		static FrameInput s_current = new FrameInput(), s_previous = new FrameInput();
		static Vector3 s_mouse;

		internal static void Reset() { s_queue.Clear(); s_current = new FrameInput(); s_previous = new FrameInput(); }
		internal static void NextFrame()
		{
			s_previous = s_current;
			s_current = s_queue.Count > 0 ? s_queue[0] : new FrameInput();
			if (s_queue.Count > 0) s_queue.RemoveAt(0);
			if (s_current.touches.Count > 0) s_mouse = s_current.touches[0].position;
		}
		static FrameInput Ahead(int frame)
		{
			while (s_queue.Count <= frame) s_queue.Add(new FrameInput());
			return s_queue[frame];
		}

		/// <summary>Host: a finger that touches (x0, y0) in the next frame, moves to (x1, y1) and lifts after the given number of frames (at least 2).</summary>
		public static void QueueTouch(float x0, float y0, float x1, float y1, int frames)
		{
			frames = Math.Max(frames, 2);
			Vector2 last = new Vector2(x0, y0);
			for (int i = 0; i < frames; i++)
			{
				float k = frames == 2 ? (i == 0 ? 0f : 1f) : Math.Min(1f, i / (float)(frames - 2));
				Vector2 p = new Vector2(x0 + (x1 - x0) * k, y0 + (y1 - y0) * k);
				TouchPhase phase = i == 0 ? TouchPhase.Began : i == frames - 1 ? TouchPhase.Ended : p == last ? TouchPhase.Stationary : TouchPhase.Moved;
				Ahead(i).touches.Add(new Touch { position = p, deltaPosition = p - last, deltaTime = Time.deltaTime, phase = phase });
				last = p;
			}
		}
		/// <summary>Host: a key held down for the given number of coming frames.</summary>
		public static void QueueKey(KeyCode key, int frames)
		{
			for (int i = 0; i < Math.Max(frames, 1); i++) Ahead(i).keys.Add(key);
		}

		public static int touchCount { get { return s_current.touches.Count; } }
		public static Touch GetTouch(int index) { return s_current.touches[index]; }
		public static Touch[] touches { get { return s_current.touches.ToArray(); } }
		public static bool GetKey(KeyCode key) { return s_current.keys.Contains(key); }
		// on a phone Unity makes the mouse out of the first touch
		public static Vector3 mousePosition { get { return s_mouse; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_current.touches.Count > 0; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_current.touches.Count > 0 && s_current.touches[0].phase == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_current.touches.Count > 0 && s_current.touches[0].phase == TouchPhase.Ended; }
	}

	public class GUISkin : Object { }

	public static class GUI
	{
		static string s_press, s_pressing;
		/// <summary>What OnGUI drew in the last frame: labels and button captions.</summary>
		public static readonly List<string> Drawn = new List<string>();
		public static GUISkin skin;

		/// <summary>Host: the player presses the OnGUI button with this caption in the next frame.</summary>
		public static void Press(string label) { s_press = label; }
		/// <summary>True once the pressed button has been found by OnGUI.</summary>
		public static bool PressTaken { get { return s_press == null && s_pressing == null; } }
		internal static void Reset() { s_press = s_pressing = null; Drawn.Clear(); }
		internal static void NextFrame() { Drawn.Clear(); s_pressing = s_press; s_press = null; }

		public static bool Button(Rect position, string text)
		{
			Drawn.Add("[" + text + "]");
			if (s_pressing == null || s_pressing != text) return false;
			s_pressing = null;
			return true;
		}
		public static void Label(Rect position, string text) { Drawn.Add(text); }
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
	}
}
