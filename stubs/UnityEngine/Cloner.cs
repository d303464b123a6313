// Stand-in for Unity's engine: what Instantiate copies. The hierarchy is copied ("<name>(Clone)" for the
// top, children keep their names) with every component. A game script's public fields and its
// [SerializeField] ones are copied (an engine component's fields all, except [NonSerialized] ones):
// references into the copied hierarchy point at the copies, arrays and List<T> are copied element by
// element, [Serializable] classes are copied deeply, delegates on a copied object are bound to its copy;
// any other value is copied as it is.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // Unity's [Serializable]/[NonSerialized] rules are read from the type and field flags

namespace UnityEngine
{
	internal static class Cloner
	{
		private static readonly Dictionary<Type, List<FieldInfo>> fieldLists = new Dictionary<Type, List<FieldInfo>>();

		internal static GameObject CloneHierarchy(GameObject src)
		{
			Dictionary<object, object> map;
			return CloneHierarchy(src, out map);
		}

		internal static GameObject CloneHierarchy(GameObject src, out Dictionary<object, object> map)
		{
			map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> tree = src.Subtree();
			foreach (GameObject s in tree)
			{
				GameObject g = new GameObject(s.name, false);
				g.self = s.self;
				g.tag = s.tag;
				if (s.tr is RectTransform) g.tr.BecomeRect();
				map[s] = g;
				map[s.tr] = g.tr;
				foreach (Component c in s.components)
				{
					if (c is Transform || c.destroyed) continue;
					Component k = (Component)Activator.CreateInstance(c.GetType(), true);
					k.go = g;
					g.components.Add(k);
					map[c] = k;
				}
			}
			foreach (GameObject s in tree)
				foreach (Transform child in s.tr.children)
				{
					Transform copy = (Transform)map[child];
					copy.parentT = ((GameObject)map[s]).tr;
					copy.parentT.children.Add(copy);
				}
			foreach (GameObject s in tree)
				foreach (Component c in s.components)
					if (!c.destroyed) CopyComponent(c, (Component)map[c], map);
			GameObject top = (GameObject)map[src];
			top.name = src.name + "(Clone)";
			top.tr.lp = src.tr.position;
			top.tr.le = src.tr.eulerAngles;
			foreach (GameObject s in tree) EngineHost.objects.Add((GameObject)map[s]);
			foreach (GameObject s in tree)
				foreach (Component c in ((GameObject)map[s]).components.ToArray()) Lifecycle.Refresh(c);
			return top;
		}

		private static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
		{
			if (src is Transform t)
			{
				Transform d = (Transform)dst;
				d.lp = t.lp;
				d.le = t.le;
				d.ls = t.ls;
			}
			if (src is Behaviour b) ((Behaviour)dst).on = b.on;
			CopyFields(src, dst, src.GetType(), map);
		}

		private static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(type)) f.SetValue(dst, Copy(f.GetValue(src), map));
		}

		// The fields copied for a type, down to (not into) the engine's own base classes.
		private static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> list;
			if (fieldLists.TryGetValue(type, out list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized) continue;
					if (engine || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) list.Add(f);
				}
			}
			fieldLists[type] = list;
			return list;
		}

		private static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			if (v is Delegate del)
			{
				Delegate result = null;
				foreach (Delegate d in del.GetInvocationList())
					result = Delegate.Combine(result, d.Target is Object && map.TryGetValue(d.Target, out mapped)
						? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d);
				return result;
			}
			Type type = v.GetType();
			if (type.IsValueType) return v;
			if (v is Array a && type.GetArrayRank() == 1)
			{
				Array na = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
				return na;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)v) nl.Add(Copy(e, map));
				return nl;
			}
			if (!IsSerializableClass(type)) return v;
			if (map.TryGetValue(v, out mapped)) return mapped;
			object n = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			map[v] = n;
			CopyFields(v, n, type, map);
			return n;
		}

		// A class marked [Serializable] (itself or a base class), other than the runtime's own.
		private static bool IsSerializableClass(Type type)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				if ((t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System")) return true;
			return false;
		}
	}
}
