// Stand-in for the A* Pathfinding Project (AstarPath, Seeker, AstarClasses): an open plane where every node
// is walkable and a path is a straight line.
using UnityEngine;
using AstarClasses;

public class AstarPath : MonoBehaviour
{
	static AstarPath s_active;
	// the scene's A* object: made when first asked for
	public static AstarPath active { get { return s_active ? s_active : (s_active = new GameObject("A*").AddComponent<AstarPath>()); } }
	public static Int3 ToLocal(Vector3 position) { return new Int3(); }
	public static Node GetNode(Int3 position) { return new Node(); }
	public static bool IsPosNodeWalkable(Vector3 position) { return true; }
	public static Vector3[] CalculatePaths(Vector3 from, Vector3 to) { return new[] { from, to }; }
	public static Vector3[] CalculatePaths(Seeker seeker, Vector3 from, Vector3 to) { return CalculatePaths(from, to); }
}

public class Seeker : MonoBehaviour { }

namespace AstarClasses
{
	public struct Int3 { }
	public class Node { public bool walkable = true; }
}
