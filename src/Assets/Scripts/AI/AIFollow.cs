using UnityEngine;

/// <summary>
/// AIFollow : the A* Pathfinding Project's AIFollow as this game changed it (Command, target search). A path is a
/// straight line (AstarPath): while the target search is on, it walks its Actor on the ground plane toward the Actor's
/// TargetMovePosition at GetActorAttr(MOVE_SPEED) (buffs included), facing it; command picks the walk or idle animation.
/// On arrival the path is complete: it tells its Actor (SetActorStop(true)). It stays after Stop() and while
/// LevelInfo.GAME_PAUSE is set (as Actor.Update does).
/// </summary>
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

	void Update()
	{
		Actor owner = GetComponent<Actor>();
		if (!m_search || !owner || LevelInfo.GAME_PAUSE) return;
		Vector3 to = owner.TargetMovePosition - transform.position;
		to.y = 0f;
		float step = owner.GetActorAttr(Attribute.AttributeEnum.MOVE_SPEED) * Time.deltaTime;
		if (to.magnitude < 0.1f) { owner.SetActorStop(true); return; }
		transform.rotation = Quaternion.LookRotation(to);
		transform.position += to.normalized * Mathf.Min(step, to.magnitude);
	}
}
