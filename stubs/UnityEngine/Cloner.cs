// Stand-in for the Unity engine's serialization: Instantiate's deep copy, the serialized-field rules,
// and the blank placeholders that stand where the missing scenes and art would have held an object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		// The fields Unity keeps: serialized fields of game scripts; every own field of a stand-in engine part.
		internal static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] found;
			if (s_fields.TryGetValue(type, out found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(All))
					if (!f.IsStatic && !f.IsLiteral && (Engine.IsStandIn(t) || IsSerialized(f))) list.Add(f);
			return s_fields[type] = list.ToArray();
		}
		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType);
		}
		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
			if (t.Namespace == "UnityEngine") return t.IsValueType;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.Assembly.FullName.StartsWith("System") && !t.IsAbstract;
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null) return CloneAsset(original);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(srcRoot, null, map);
			root.name = srcRoot.name + "(Clone)";
			root.m_transform.m_localPosition = position ?? srcRoot.m_transform.position;
			root.m_transform.m_localRotation = rotation ?? srcRoot.m_transform.rotation;
			root.m_transform.m_localScale = srcRoot.m_transform.m_localScale;
			foreach (var pair in map.ToArray())
				if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
			List<Component> made = map.Values.OfType<Component>().ToList();
			foreach (Component c in made) { c.OnCloned(); Engine.Register(c); }
			foreach (Component c in made) if (c.m_gameObject.m_active && !(c is Transform)) Engine.Awaken(c);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name, true);
			go.tag = src.tag; go.layer = src.layer; go.m_active = src.m_active;
			go.m_fromAsset = src.m_fromAsset; go.m_placeholder = src.m_placeholder;
			map[src] = go;
			map[src.m_transform] = go.m_transform;
			go.m_transform.m_localPosition = src.m_transform.m_localPosition;
			go.m_transform.m_localRotation = src.m_transform.m_localRotation;
			go.m_transform.m_localScale = src.m_transform.m_localScale;
			if (parent) { go.m_transform.m_parent = parent; parent.m_children.Add(go.m_transform); }
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_gameObject = go;
				if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
				go.m_components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.m_transform.m_children) CloneTree(child.gameObject, go.m_transform, map);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			bool standIn = Engine.IsStandIn(src.GetType());
			foreach (FieldInfo f in Fields(src.GetType()))
				f.SetValue(dst, CloneValue(f.GetValue(src), map, standIn));
		}

		static object CloneValue(object v, Dictionary<object, object> map, bool standIn)
		{
			// A null string, array or serializable-class value stays null in the copy, whereas
			// Unity's serializer gives the copy an empty or new value.
			if (v == null) return null;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			// Structs are copied whole, fields that are not serialized included; Unity copies only
			// a struct's serialized fields, so the others go back to their defaults.
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CloneValue(a.GetValue(i), map, standIn), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object o in (IList)v) n.Add(CloneValue(o, map, standIn));
				return n;
			}
			if (standIn) return v;
			object copy = Activator.CreateInstance(t, true);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(All))
					if (!f.IsStatic && IsSerialized(f)) f.SetValue(copy, CloneValue(f.GetValue(v), map, false));
			return copy;
		}

		static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			for (Type t = original.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(All)) if (!f.IsStatic) f.SetValue(copy, f.GetValue(original));
			copy.name = original.name + "(Clone)";
			return copy;
		}

		// Serialized fields as Unity leaves them: arrays empty, strings "", serializable classes made;
		// object fields that the missing scene or art would have set are blank placeholders.
		// A field that a prefab file gives, even as null, keeps what the file says.
		internal static void FillSerializedDefaults(Component c, bool placeholders, System.Text.Json.JsonElement given = default)
		{
			if (!(c is MonoBehaviour) || Engine.IsStandIn(c.GetType())) return;
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				if (f.GetValue(c) is object v && !(v is Object && !(Object)v)) continue;
				if (given.ValueKind == System.Text.Json.JsonValueKind.Object && given.TryGetProperty(f.Name, out _)) continue;
				Type t = f.FieldType;
				object value = null;
				if (t == typeof(string)) value = "";
				else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType) value = Activator.CreateInstance(t);
				else if (typeof(Object).IsAssignableFrom(t))
				{
					if (placeholders && !f.IsDefined(typeof(HideInInspector), false) && !c.m_gameObject.m_placeholder)
						value = Placeholder(t, f.Name, c.m_gameObject.m_live);
				}
				else if (!t.IsValueType) value = Activator.CreateInstance(t, true);
				if (value != null) f.SetValue(c, value);
			}
		}

		internal static Object Placeholder(Type t, string name, bool live)
		{
			if (t == typeof(GameObject) || t == typeof(Transform) || (typeof(Component).IsAssignableFrom(t) && Engine.IsStandIn(t) && !t.IsAbstract))
			{
				bool asset = Engine.s_buildingAsset;
				Engine.s_buildingAsset = !live;
				GameObject go = new GameObject(name, live);
				Engine.s_buildingAsset = asset;
				go.m_fromAsset = go.m_placeholder = true;
				if (t == typeof(GameObject)) return go;
				if (t == typeof(Transform)) return go.m_transform;
				return go.GetComponent(t);
			}
			if (!typeof(Component).IsAssignableFrom(t) && Engine.IsStandIn(t) && !t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				Object o = (Object)Activator.CreateInstance(t, true);
				o.name = name;
				return o;
			}
			return null;
		}
	}
}
