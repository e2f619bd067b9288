// Stand-in for the Unity engine's camera (a plain perspective projection onto the 960 x 640 screen) and its
// rendering parts: renderers, materials, textures, GUITexture, LineRenderer, TextMesh, meshes, lights and
// the legacy particle emitter. They keep their state and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
		public bool orthographic;
		public float aspect { get { return Screen.width / (float)Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.LiveObjects())
					if (go.m_active && go.tag == "MainCamera")
						foreach (Component c in go.m_components) if (c is Camera cam && cam.m_enabled && !c.m_destroyed) return cam;
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		// half the view's height at one unit of depth (perspective), or the half height (orthographic)
		float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(v.z);
			if (h == 0f) return new Vector3(Screen.width / 2f, Screen.height / 2f, v.z);
			return new Vector3(Screen.width / 2f + v.x / (h * aspect) * Screen.width / 2f, Screen.height / 2f + v.y / h * Screen.height / 2f, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			Vector3 v = new Vector3((position.x / Screen.width * 2f - 1f) * h * aspect, (position.y / Screen.height * 2f - 1f) * h, position.z);
			return transform.position + transform.rotation * v;
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			if (orthographic)
				return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
			return new Ray(transform.position, near - transform.position);
		}
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 s = WorldToScreenPoint(position);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Unity's Shader.Find gives null for an unknown name, but this stub always returns a new
		/// Shader carrying the given name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
	public class Texture : Object
	{
		public int width = 1, height = 1;
	}
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureScale = new Vector2(1f, 1f);
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		/// <summary>
		/// Unity's copy constructor copies every property, but this one copies only the shader,
		/// colour, main texture and name, so mainTextureScale and values set under other property
		/// names start fresh.
		/// </summary>
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }
		public void SetColor(string property, Color value) { if (property == "_Color") color = value; else m_props[property] = value; }
		public Color GetColor(string property) { object v; return property == "_Color" ? color : m_props.TryGetValue(property, out v) ? (Color)v : Color.black; }
		public void SetFloat(string property, float value) { m_props[property] = value; }
		public float GetFloat(string property) { object v; return m_props.TryGetValue(property, out v) ? (float)v : 0f; }
		public bool HasProperty(string property) { return property == "_Color" || m_props.ContainsKey(property); }
	}

	public class Renderer : Component
	{
		public bool enabled = true, castShadows = true, receiveShadows = true;
		Material[] m_materials;
		public Material[] sharedMaterials { get { return m_materials ?? (m_materials = new[] { new Material { name = name } }); } set { m_materials = value; } }
		/// <summary>
		/// Unity's materials and material getters hand out copies made for this renderer, but here
		/// both return the shared materials themselves, so edits through them change
		/// sharedMaterials too.
		/// </summary>
		public Material[] materials { get { return sharedMaterials; } set { m_materials = value; } }
		public Material sharedMaterial { get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; } set { sharedMaterials = new[] { value }; } }
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		/// <summary>
		/// Unity gives the world-space box around the drawn mesh, but this stub centres a box on
		/// the position and sizes it by the lossy scale.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		internal override void OnCloned() { if (m_materials != null) m_materials = m_materials.Select(m => m ? new Material(m) : m).ToArray(); }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}
	public class LineRenderer : Renderer
	{
		public bool useWorldSpace = true;
		public Vector3[] positions = new Vector3[0];
		public float startWidth = 1f, endWidth = 1f;
		public Color startColor = Color.white, endColor = Color.white;
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public int[] triangles = new int[0];
		public int subMeshCount = 1;
		public Bounds bounds;
		/// <summary>
		/// The submesh argument is ignored, so every index gives the whole triangle array, unlike
		/// Unity, which returns only that submesh's triangles.
		/// </summary>
		public int[] GetTriangles(int submesh) { return triangles; }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
	}
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh { name = name }); } set { sharedMesh = value; } }
	}
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}
	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float range = 10f;
	}
	public class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	public struct Particle
	{
		public Vector3 position, velocity;
		public float energy, startEnergy, size, rotation;
		public Color color;
	}
	// The legacy particle emitter: emits particles that live out their energy.
	public class ParticleEmitter : Component
	{
		public bool enabled = true, emit = true, useWorldSpace = true;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 1f, maxEnergy = 1f, minEmission = 10f, maxEmission = 10f;
		public Vector3 worldVelocity, localVelocity;
		Particle[] m_particles = new Particle[0];
		public Particle[] particles { get { return (Particle[])m_particles.Clone(); } set { m_particles = value ?? new Particle[0]; } }
		public void Emit() { Emit((int)((minEmission + maxEmission) / 2f)); }
		public void Emit(int count)
		{
			List<Particle> list = m_particles.ToList();
			for (int i = 0; i < count; i++)
			{
				float e = Random.Range(minEnergy, maxEnergy);
				list.Add(new Particle { position = transform.position, velocity = worldVelocity + transform.TransformDirection(localVelocity), energy = e, startEnergy = e, size = Random.Range(minSize, maxSize), color = Color.white });
			}
			m_particles = list.ToArray();
		}
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color)
		{
			List<Particle> list = m_particles.ToList();
			list.Add(new Particle { position = pos, velocity = velocity, size = size, energy = energy, startEnergy = energy, color = color });
			m_particles = list.ToArray();
		}
		internal override bool Ticks { get { return true; } }
		internal override void Tick()
		{
			if (!enabled) return;
			for (int i = 0; i < m_particles.Length; i++) { m_particles[i].energy -= Time.deltaTime; m_particles[i].position += m_particles[i].velocity * Time.deltaTime; }
			m_particles = m_particles.Where(p => p.energy > 0f).ToArray();
			if (emit) Emit(Math.Max(1, (int)((minEmission + maxEmission) / 2f * Time.deltaTime)));
		}
		internal override void OnCloned() { m_particles = new Particle[0]; }
	}
	public class ParticleAnimator : Component { }
	public class ParticleRenderer : Renderer { }
}
