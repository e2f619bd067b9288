// Stand-in for the Unity engine's Resources and TextAsset: text files and prefab files (JSON) under the
// output's Resources/ folder; a missing asset is a blank placeholder named after it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		internal static void Clear() { s_cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type.Name;
			Object o;
			if (s_cache.TryGetValue(key, out o) && o) return o;
			// Unity's Resources.Load gives null when no asset is at the path; this stub does so
			// only when exactly TextAsset is asked for, and for any other type hands back a new
			// placeholder, which is then cached under the path and type name like a loaded asset.
			string file = Path.Combine(Root, path);
			// Only a .txt file becomes a TextAsset in this stub, whereas Unity also loads .json,
			// .bytes, .csv and .xml files as TextAssets; here a .json file is read as a prefab
			// instead.
			if (File.Exists(file + ".txt") && type.IsAssignableFrom(typeof(TextAsset)))
				o = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ".txt") };
			else if (File.Exists(file + ".json") && (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type)))
			{
				GameObject go = Prefab.Load(file + ".json", path);
				o = type.IsAssignableFrom(typeof(GameObject)) ? go : go.GetComponent(type);
			}
			else if (type == typeof(TextAsset)) return null;
			else o = Cloner.Placeholder(type == typeof(Object) ? typeof(GameObject) : type, Path.GetFileName(path), false);
			if (o) s_cache[key] = o;
			return o;
		}
	}

	// Reads a prefab file: an asset GameObject that Instantiate copies; nothing runs on it.
	static class Prefab
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static GameObject Load(string file, string path)
		{
			bool was = Engine.s_buildingAsset;
			Engine.s_buildingAsset = true;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
				{
					var pending = new List<KeyValuePair<Component, JsonElement>>();
					GameObject root = Build(doc.RootElement, null, Path.GetFileName(path), pending);
					foreach (var p in pending) Assign(p.Key, p.Value, root);
					foreach (var p in pending) Cloner.FillSerializedDefaults(p.Key, true, p.Value);
					return root;
				}
			}
			catch (Exception e) when (!(e is FileNotFoundException))
			{
				throw new InvalidDataException("Prefab file " + path + ": " + e.Message, e);
			}
			finally { Engine.s_buildingAsset = was; }
		}

		static GameObject Build(JsonElement e, Transform parent, string defaultName, List<KeyValuePair<Component, JsonElement>> pending)
		{
			JsonElement v;
			GameObject go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : defaultName, false);
			if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
			if (e.TryGetProperty("layer", out v)) go.layer = v.ValueKind == JsonValueKind.Number ? v.GetInt32() : LayerMask.NameToLayer(v.GetString());
			if (e.TryGetProperty("active", out v)) go.m_active = v.GetBoolean();
			if (e.TryGetProperty("complete", out v)) go.m_fromAsset = !v.GetBoolean();	// its children are all written: no placeholders
			Transform t = go.m_transform;
			if (parent) { t.m_parent = parent; parent.m_children.Add(t); }
			if (e.TryGetProperty("position", out v)) t.m_localPosition = (Vector3)Convert(v, typeof(Vector3), null);
			if (e.TryGetProperty("rotation", out v)) t.m_localRotation = Quaternion.Euler((Vector3)Convert(v, typeof(Vector3), null));
			if (e.TryGetProperty("scale", out v)) t.m_localScale = (Vector3)Convert(v, typeof(Vector3), null);
			if (e.TryGetProperty("components", out v))
				foreach (JsonElement ce in v.EnumerateArray())
				{
					string typeName = ce.GetProperty("type").GetString();
					Type type = Engine.FindType(typeName);
					if (type == null) throw new InvalidDataException("unknown component type " + typeName);
					Component c = type == typeof(Transform) ? t : go.AddComponent(type);
					pending.Add(new KeyValuePair<Component, JsonElement>(c, ce));
				}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement ch in v.EnumerateArray()) Build(ch, t, "child", pending);
			return go;
		}

		static void Assign(Component c, JsonElement e, GameObject root)
		{
			foreach (JsonProperty p in e.EnumerateObject())
			{
				if (p.Name == "type") continue;
				if (c is Animation anim && p.Name == "clips")
				{
					foreach (JsonProperty clip in p.Value.EnumerateObject()) anim.AddClip(clip.Name, (float)clip.Value.GetDouble());
					continue;
				}
				FieldInfo f = null;
				for (Type t = c.GetType(); t != null && f == null; t = t.BaseType) f = t.GetField(p.Name, Any | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(c, Convert(p.Value, f.FieldType, root)); continue; }
				PropertyInfo prop = c.GetType().GetProperty(p.Name, Any);
				if (prop == null || !prop.CanWrite) throw new InvalidDataException(c.GetType().Name + " has no field " + p.Name);
				prop.SetValue(c, Convert(p.Value, prop.PropertyType, root));
			}
		}

		internal static object Convert(JsonElement v, Type t, GameObject root)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t.IsEnum) return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(t, v.GetInt32()) : Enum.Parse(t, v.GetString());
			if (t == typeof(bool)) return v.GetBoolean();
			if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t);
			if (t == typeof(LayerMask)) return (LayerMask)v.GetInt32();
			if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) || t == typeof(Rect) || t == typeof(Quaternion))
			{
				float[] f = v.EnumerateArray().Select(x => (float)x.GetDouble()).ToArray();
				float a(int i) => i < f.Length ? f[i] : (t == typeof(Color) ? 1f : 0f);
				if (t == typeof(Vector2)) return new Vector2(a(0), a(1));
				if (t == typeof(Vector3)) return new Vector3(a(0), a(1), a(2));
				if (t == typeof(Color)) return new Color(a(0), a(1), a(2), a(3));
				if (t == typeof(Rect)) return new Rect(a(0), a(1), a(2), a(3));
				return Quaternion.Euler(a(0), a(1), a(2));
			}
			if (t.IsArray)
			{
				JsonElement[] items = v.EnumerateArray().ToArray();
				Array arr = Array.CreateInstance(t.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) arr.SetValue(Convert(items[i], t.GetElementType(), root), i);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement x in v.EnumerateArray()) list.Add(Convert(x, t.GetGenericArguments()[0], root));
				return list;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				string path = v.GetString();
				GameObject go = path.StartsWith("./") ? root.m_transform.Find(path.Substring(2)).gameObject : Resources.Load(path) as GameObject;
				if (t == typeof(GameObject) || t == typeof(Object)) return go;
				if (t == typeof(Transform)) return go.transform;
				if (typeof(Component).IsAssignableFrom(t)) return go.GetComponent(t);
				return Resources.Load(path, t);
			}
			object o = Activator.CreateInstance(t, true);
			foreach (JsonProperty p in v.EnumerateObject())
			{
				FieldInfo f = t.GetField(p.Name, Any);
				if (f == null) throw new InvalidDataException(t.Name + " has no field " + p.Name);
				f.SetValue(o, Convert(p.Value, f.FieldType, root));
			}
			return o;
		}
	}
}
