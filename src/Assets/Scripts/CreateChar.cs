using UnityEngine;
using System.Collections.Generic;

// Builds a hero's model from its chosen outfit elements.
public class CreateChar
{
	public class Generator
	{
		// "<char>|<part>" -> element name
		public Dictionary<string, string> m_elements = new Dictionary<string, string>();

		// element: "<char>|<part>|<name>", e.g. "girl|hat|girl_2_hat"
		public void ChangeElements(string element)
		{
			int i = element.LastIndexOf('|');
			m_elements[element.Substring(0, i)] = element.Substring(i + 1);
		}
	}

	public static Generator generator = new Generator();

	// The elements' meshes are art: the model is the mesh (and torso) prefab, each a skinned mesh
	// named as the game looks it up.
	public static GameObject[] CreateGameObject(GameObject mesh, GameObject torso, Vector3 pos, Quaternion rot)
	{
		List<GameObject> list = new List<GameObject>();
		GameObject[] prefabs = { mesh, torso };
		string[] names = { Global.MESH_CHILD_NAME, Global.MESH_CHILD_TORSO_NAME };
		for (int i = 0; i < prefabs.Length; ++i)
		{
			if (prefabs[i])
			{
				GameObject go = (GameObject)Object.Instantiate(prefabs[i], pos, rot);
				go.name = names[i];
				if (!go.GetComponent<SkinnedMeshRenderer>())
					go.AddComponent<SkinnedMeshRenderer>();
				list.Add(go);
			}
		}
		return list.ToArray();
	}
}
