// Stand-in for the A* Pathfinding Project's AIFollow as this game changed it (Command, target search).
// The path is a straight line: while the target search is on, it walks its object on the ground plane toward
// its owner's TargetMovePosition at the owner's move speed (the game's Actor, GetActorAttr(MOVE_SPEED) with
// its buffs), facing it; command picks the walk or idle animation. On arrival the path is complete: it tells
// its owner (Actor.SetActorStop(true)). It stays after Stop() and while LevelInfo.GAME_PAUSE is set (as Actor.Update does).
using UnityEngine;

public class AIFollow : MonoBehaviour
{
	public enum Command { Stay, Walk }
	public Command command;
	bool m_search;

	public Seeker GetSeeker { get { Seeker s = GetComponent<Seeker>(); return s ? s : gameObject.AddComponent<Seeker>(); } }
	public void StartFindPath() { }	// a straight line needs no search
	public void StopFindPath() { }
	public void StarTargetSearch() { m_search = true; }
	public void CloseTargetSearch() { m_search = false; }
	public void Stop() { m_search = false; }
	public void ChangeAnimation() { if (animation) animation.CrossFade(command == Command.Walk ? "walk" : "idle"); }

	static object Get(System.Type t, string member, object o) { return t.GetField(member)?.GetValue(o) ?? t.GetProperty(member)?.GetValue(o); }

	void Update()
	{
		if (!m_search) return;
		foreach (MonoBehaviour owner in GetComponents<MonoBehaviour>())
		{
			System.Type t = owner.GetType(), level = t.Assembly.GetType("LevelInfo");
			object target = Get(t, "TargetMovePosition", owner);
			if (target == null) continue;
			if (level != null && Get(level, "GAME_PAUSE", null) is bool pause && pause) return;
			Vector3 to = (Vector3)target - transform.position;
			to.y = 0f;
			System.Reflection.MethodInfo attr = t.GetMethod("GetActorAttr");
			object speed = attr != null ? attr.Invoke(owner, new[] { System.Enum.Parse(attr.GetParameters()[0].ParameterType, "MOVE_SPEED") }) : Get(t, "MoveSpeed", owner);
			float step = System.Convert.ToSingle(speed ?? 0f) * Time.deltaTime;
			if (to.magnitude < 0.1f) { t.GetMethod("SetActorStop")?.Invoke(owner, new object[] { true }); return; }
			transform.rotation = Quaternion.LookRotation(to);
			transform.position += to.normalized * Mathf.Min(step, to.magnitude);
			return;
		}
	}
}
