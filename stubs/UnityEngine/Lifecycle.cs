// Stand-in for Unity's engine: the script messages (Awake, OnEnable, Start, OnDisable, OnDestroy and the
// rest, found by reflection, any access, each optional) and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		// Declared on the script's class or a base class below MonoBehaviour, with argCount parameters.
		private static MethodInfo Find(Type type, string name, int argCount)
		{
			(Type, string, int) key = (type, name, argCount);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { found = m; break; }
			methods[key] = found;
			return found;
		}

		// Calls the message if the script has it; an exception is logged and the frame goes on, as in Unity.
		internal static object Send(Component c, string name, params object[] args)
		{
			MethodInfo m = Find(c.GetType(), name, args.Length);
			if (m == null && args.Length > 0)
			{
				m = Find(c.GetType(), name, 0);
				args = new object[0];
			}
			if (m == null) return null;
			try
			{
				return m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException);
				return null;
			}
		}

		internal static void LogException(Exception e)
		{
			Debug.LogError(e.ToString());
		}

		// Brings a script in line with its object: Awake once the object is first active, OnEnable/OnDisable
		// as it turns on or off (Start follows before its first Update). While the host builds a scene
		// (outside Step) the messages wait for the start of the next frame.
		internal static void Refresh(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.destroyed) return;
			bool act = c.go.activeInHierarchy && !c.go.prefab && !c.go.destroyed;
			if (!(act && !c.awoken) && (act && mb.on) == c.live) return;
			if (!EngineHost.running)
			{
				if (!c.queued) { c.queued = true; EngineHost.pending.Add(c); }
				return;
			}
			if (act && !c.awoken)
			{
				c.awoken = true;
				Send(c, "Awake");
				if (c.destroyed) return;
			}
			bool want = c.go.activeInHierarchy && !c.go.destroyed && mb.on && c.awoken;
			if (want && !c.live)
			{
				c.live = true;
				Send(c, "OnEnable");
				if (!c.started) EngineHost.starting.Add(c);
			}
			else if (!want && c.live)
			{
				c.live = false;
				Send(c, "OnDisable");
			}
		}

		// After SetActive or SetParent: objects that went off lose their coroutines; scripts follow.
		internal static void ActivationChanged(List<GameObject> tree, bool[] was)
		{
			for (int i = 0; i < tree.Count; i++)
			{
				GameObject g = tree[i];
				bool now = g.activeInHierarchy;
				if (now == was[i]) continue;
				foreach (Component c in g.components.ToArray())
				{
					if (!now) StopCoroutines(c);
					Refresh(c);
				}
			}
		}

		internal static void RunStart(Component c)
		{
			if (c.destroyed || c.started || !c.live) return;
			c.started = true;
			object r = Send(c, "Start");
			if (r is IEnumerator routine && c.go.activeInHierarchy) Coroutine.Start((MonoBehaviour)c, routine);
		}

		private static void StopCoroutines(Component c)
		{
			foreach (Coroutine co in EngineHost.coroutines.ToArray())
				if (co.owner == c) co.Stop();
		}

		// A GameObject goes with its children and components; scripts get OnDisable (if enabled) and
		// OnDestroy (if awoken), lose their coroutines and pending Invokes.
		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				List<GameObject> tree = go.Subtree();
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray()) End(c);
				foreach (GameObject g in tree)
				{
					g.destroyed = true;
					EngineHost.objects.Remove(g);
				}
				if (go.tr.parentT != null) go.tr.parentT.children.Remove(go.tr);
			}
			else if (comp != null)
			{
				if (comp is Transform) return;
				End(comp);
				comp.go.components.Remove(comp);
			}
			else obj.destroyed = true;
		}

		private static void End(Component c)
		{
			if (c is MonoBehaviour)
			{
				if (c.live) { c.live = false; Send(c, "OnDisable"); }
				if (c.awoken) Send(c, "OnDestroy");
				StopCoroutines(c);
				EngineHost.invokes.RemoveAll(i => i.owner == c);
			}
			c.destroyed = true;
		}
	}
}
