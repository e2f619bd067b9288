// Stand-in for Unity Standard Assets: the BlurEffect and PostEffectsBase image effects (state only: nothing is
// drawn) and MeshCombineUtility (joins the instances' meshes into one, transforms applied).
using System.Collections.Generic;
using UnityEngine;

public class BlurEffect : MonoBehaviour { }

public class PostEffectsBase : MonoBehaviour
{
	public void TurnEnable() { enabled = true; }
}

public class MeshCombineUtility
{
	public struct MeshInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<int> triangles = new List<int>();
		foreach (MeshInstance c in combines)
		{
			if (!c.mesh) continue;
			int offset = vertices.Count;
			foreach (Vector3 v in c.mesh.vertices) vertices.Add(c.transform.MultiplyPoint(v));
			foreach (int i in c.mesh.GetTriangles(c.subMeshIndex)) triangles.Add(offset + i);
		}
		return new Mesh { name = "Combined Mesh", vertices = vertices.ToArray(), triangles = triangles.ToArray() };
	}
}
