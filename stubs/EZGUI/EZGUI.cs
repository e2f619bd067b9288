// Stand-in for EZ GUI / SpriteManager 2 (Above and Beyond Software), with the members this game added to it.
// Controls keep their state (text, colour, hidden, size, UVs, items) and draw nothing.
// Host and tests: control.SimulatePress() is the player's tap on a UIButton / UIRadioBtn / UIPanelTab: refused
// (false) when the control is disabled, inactive or hidden, while UIManager input is locked, or while a special
// check layer is set and the control is not on it; else it sends methodToInvoke to scriptWithMethodToInvoke's
// object, with ButtonStrParam when that method takes a string, else ButtonParam, and UIManager.DidAnyPointerHitUI()
// is true in the next frame. Texts: SpriteText.Text; shown unless IsHidden() or inactive.
// Animations and panel transitions run in EZAnimator's Update (Time.deltaTime) and then call their completion.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// SpriteText shares the sprites' state here (colour, hidden, size).
public class SpriteRoot : MonoBehaviour
{
	public Color color = Color.white;
	public float width, height;
	public bool IsNeedAlwayHide;
	public bool AnimateAlphaFinish = true, AnimatePositionFinish = true, AnimateScaleFinish = true;
	bool m_hidden;
	Rect m_uvs = new Rect(0, 0, 1, 1);

	public virtual void Start() { }
	public Color Color { get { return color; } set { color = value; } }
	public void SetColor(Color c) { color = c; }
	public void Hide(bool tf) { m_hidden = tf; }
	public bool IsHidden() { return m_hidden; }
	public void SetHideForScroll(bool tf) { IsNeedAlwayHide = tf; Hide(tf); }
	public void SetSize(float w, float h) { width = w; height = h; }
	public Vector2 PixelSize { set { SetSize(value.x, value.y); } }
	public Rect GetUVs() { return m_uvs; }
	public void SetUVs(Rect uvs) { m_uvs = uvs; }
	public void TruncateRight(float pct) { }
	public void TruncateTopAndButton(float pct) { }
	public void AlphaFinish(EZAnimation anim) { AnimateAlphaFinish = true; }
	public void PositionFinish(EZAnimation anim) { AnimatePositionFinish = true; }
	public void ScaleFinish(EZAnimation anim) { AnimateScaleFinish = true; }
}

public class SimpleSprite : SpriteRoot { }
public class PackedSprite : SpriteRoot { }

public class SpriteText : SpriteRoot
{
	public string Text = "";
	public bool m_AnimateFinish = true;
	// no font: ten pixels a character
	public float GetScreenWidth(string s) { return (s ?? "").Length * 10f; }
	public float TotalScreenWidth { get { return GetScreenWidth(Text); } }
	public void AnimationFinish(EZAnimation anim) { m_AnimateFinish = true; }
}

public class AutoSpriteControlBase : SpriteRoot
{
	public bool controlIsEnabled = true;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	/// <summary>The player taps this control (see the top of the file). True when the tap was taken.</summary>
	public bool SimulatePress()
	{
		if (!controlIsEnabled || !gameObject.active || IsHidden() || !UIManager.instance.TakePress(this)) return false;
		if (scriptWithMethodToInvoke && methodToInvoke != "") scriptWithMethodToInvoke.SendMessage(methodToInvoke, PressArg());
		return true;
	}
	protected virtual object PressArg() { return null; }
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, DISABLED }
	public int ButtonParam;
	public string ButtonStrParam = "";
	public CONTROL_STATE controlState { get { return controlIsEnabled ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED; } }

	protected override object PressArg()
	{
		for (Type t = scriptWithMethodToInvoke.GetType(); t != null; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (m.Name == methodToInvoke && m.GetParameters().Length == 1)
					return m.GetParameters()[0].ParameterType == typeof(string) ? (object)ButtonStrParam : ButtonParam;
		return null;
	}
}

public class UIRadioBtn : AutoSpriteControlBase
{
	public bool Value;
}
public class UIPanelTab : UIRadioBtn { }

public class UIPanelManager : MonoBehaviour
{
	public enum SHOW_MODE { BringInForward, DismissForward, DismissBack }
}

// A transition takes half a second: bringing in activates the panel's objects at once, dismissing deactivates them at its end.
public class UIPanel : MonoBehaviour
{
	EZAnimation m_transition;
	public bool IsTransitioning { get { return m_transition != null && m_transition.m_running; } }
	public void BringIn() { StartTransition(UIPanelManager.SHOW_MODE.BringInForward); }
	public void Dismiss() { StartTransition(UIPanelManager.SHOW_MODE.DismissForward); }
	public void StartTransition(UIPanelManager.SHOW_MODE mode)
	{
		bool bringIn = mode == UIPanelManager.SHOW_MODE.BringInForward;
		if (m_transition != null) m_transition.m_running = false;
		if (bringIn) gameObject.SetActiveRecursively(true);
		m_transition = EZAnimation.Run(new EZAnimation(), this, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.5f, 0f, null,
			a => { if (!bringIn) gameObject.SetActiveRecursively(false); }, null);
	}
}

public interface IUIListObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
	string name { get; }
}

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public string StrParam = "";
}

// Items are kept in order under the list's object; no layout, no clipping, no scrolling.
public class UIScrollList : MonoBehaviour
{
	public Vector2 viewableArea;
	List<IUIListObject> m_items = new List<IUIListObject>();

	public int Count { get { return m_items.Count; } }
	public IUIListObject GetItem(int index) { return index >= 0 && index < m_items.Count ? m_items[index] : null; }
	public void AddItem(GameObject itemGO)
	{
		IUIListObject item = itemGO.GetComponent(typeof(IUIListObject)) as IUIListObject ?? itemGO.AddComponent<UIListItemContainer>();
		itemGO.transform.parent = transform;
		m_items.Add(item);
	}
	public void ScrollToItem(int index, float scrollTime) { }
	public void PositionItems() { }
	public void RepositionItems() { }
}

public class UIManager : MonoBehaviour
{
	static UIManager s_instance;
	int m_locks, m_specialLayer = -1, m_hitFrame = -1;

	// the scene's UIManager, made when the scene has none
	public static UIManager instance
	{
		get
		{
			if (!s_instance) s_instance = FindObjectOfType(typeof(UIManager)) as UIManager ?? new GameObject("UIManager").AddComponent<UIManager>();
			return s_instance;
		}
	}
	public void LockInput() { m_locks++; }
	public void UnlockInput() { if (m_locks > 0) m_locks--; }
	// while set, only controls on this layer take input
	public void SetSpecialCheckLayer(string layerName) { m_specialLayer = LayerMask.NameToLayer(layerName); }
	public void UnSetSpecialCheckLayer() { m_specialLayer = -1; }
	public bool DidAnyPointerHitUI() { return m_hitFrame == Time.frameCount; }
	internal bool TakePress(Component control)
	{
		if (m_locks > 0 || m_specialLayer >= 0 && control.gameObject.layer != m_specialLayer) return false;
		m_hitFrame = Time.frameCount + 1;
		return true;
	}
}

public class EZScreenPlacement : MonoBehaviour
{
	public Vector3 screenPos;
	public Transform relativeObject;
	public void PositionOnScreen(int x, int y, float depth) { PositionOnScreen(new Vector3(x, y, depth)); }
	public void PositionOnScreen(Vector3 pos) { screenPos = pos; }
	public void ForcePositionOnScreen(Vector3 pos) { screenPos = pos; }
}

public class EZAnimation
{
	public enum ANIM_MODE { To, FromTo }
	public enum EASING_TYPE { Linear }
	public delegate float Interpolator(float time, float start, float delta, float duration);
	public delegate void CompletionDelegate(EZAnimation anim);

	public static Interpolator GetInterpolator(EASING_TYPE type) { return (t, start, delta, dur) => start + delta * t / dur; }

	internal bool m_running = true;
	UnityEngine.Object m_target;
	Interpolator m_interp;
	float m_time, m_duration;
	CompletionDelegate m_done;
	Action<float> m_apply;

	// starts an animation of the target: apply(k) sets the value k of the way (0..1) from start to end
	internal static T Run<T>(T a, UnityEngine.Object target, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del, Action<float> apply) where T : EZAnimation
	{
		a.m_target = target; a.m_interp = interp; a.m_duration = dur; a.m_time = -delay; a.m_done = del; a.m_apply = apply;
		EZAnimator.instance.m_anims.Add(a);
		if (startDel != null) startDel(a);
		return a;
	}
	// one frame; false once the animation is over (or its target is gone)
	internal bool Step(float dt)
	{
		if (!m_running || !m_target) return false;
		m_time += dt;
		if (m_time < 0f) return true;
		bool end = m_time >= m_duration - 1e-4f;
		if (m_apply != null) m_apply(end ? 1f : m_interp(m_time, 0f, 1f, m_duration));
		if (!end) return true;
		m_running = false;
		if (m_done != null) m_done(this);
		return false;
	}
	internal static Vector3 Mix(Vector3 a, Vector3 b, float k) { return a + (b - a) * k; }
}

public class EZAnimator : MonoBehaviour
{
	static EZAnimator s_instance;
	internal List<EZAnimation> m_anims = new List<EZAnimation>();

	public static EZAnimator instance
	{
		get
		{
			if (!s_instance) s_instance = new GameObject("EZAnimator").AddComponent<EZAnimator>();
			return s_instance;
		}
	}
	void Update()
	{
		foreach (EZAnimation a in m_anims.ToArray()) if (!a.Step(Time.deltaTime)) m_anims.Remove(a);
	}
	public void OnDestroy()
	{
		m_anims.Clear();
		if (s_instance == this) s_instance = null;
	}
}

public class FadeSprite : EZAnimation
{
	public static FadeSprite Do(SpriteRoot sprite, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Run(new FadeSprite(), sprite, interp, dur, delay, startDel, del, k => sprite.Color = Fade(begin, dest, k));
	}
	internal static Color Fade(Color a, Color b, float k) { return new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k); }
}

public class FadeText : EZAnimation
{
	public static FadeText Do(SpriteText text, ANIM_MODE mode, Color begin, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Run(new FadeText(), text, interp, dur, delay, startDel, del, k => text.Color = FadeSprite.Fade(begin, dest, k));
	}
}

public class AnimateScale : EZAnimation
{
	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Run(new AnimateScale(), sub, interp, dur, delay, startDel, del, k => sub.transform.localScale = Mix(begin, dest, k));
	}
	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Do(sub, mode, sub.transform.localScale, dest, interp, dur, delay, startDel, del);
	}
}

public class AnimatePosition : EZAnimation
{
	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Run(new AnimatePosition(), sub, interp, dur, delay, startDel, del, k => sub.transform.localPosition = Mix(begin, dest, k));
	}
}

// moves the object's EZScreenPlacement.screenPos
public class AnimateScreenPosition : EZAnimation
{
	public static AnimateScreenPosition Do(GameObject sub, ANIM_MODE mode, Vector3 begin, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		EZScreenPlacement p = sub.GetComponent<EZScreenPlacement>();
		return Run(new AnimateScreenPosition(), sub, interp, dur, delay, startDel, del, k => { if (p) p.PositionOnScreen(Mix(begin, dest, k)); });
	}
	public static AnimateScreenPosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		EZScreenPlacement p = sub.GetComponent<EZScreenPlacement>();
		return Do(sub, mode, p ? p.screenPos : Vector3.zero, dest, interp, dur, delay, startDel, del);
	}
}
