// Stand-in for Unity's engine: UnityEngine.Object (the null rule, names, Instantiate, Destroy,
// DontDestroyOnLoad, FindObjectOfType) and the SerializeField attribute.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int lastId;
		internal readonly int id = ++lastId;
		internal bool destroyed;
		private string objName = "";

		// A component answers with its GameObject's name, as in Unity.
		public string name
		{
			get { return this is Component c ? c.gameObject.name : objName; }
			set { if (this is Component c) c.gameObject.name = value; else objName = value; }
		}

		// Unity's null rule: a destroyed object equals null.
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null) || x.destroyed;
			bool yNull = ReferenceEquals(y, null) || y.destroyed;
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return exists != null;
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && destroyed;
		}

		public override int GetHashCode()
		{
			return id;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// A deep copy: GameObjects with their children and components (see Cloner); a component gives
		// the copy of itself in the copy of its GameObject; any other object is copied field by field.
		public static Object Instantiate(Object original)
		{
			if (original is GameObject go) return Cloner.CloneHierarchy(go);
			if (original is Component c)
			{
				Dictionary<object, object> map;
				Cloner.CloneHierarchy(c.gameObject, out map);
				return (Object)map[c];
			}
			Object copy = (Object)original.MemberwiseClone();
			copy.objName = original.objName + "(Clone)";
			return copy;
		}

		// Destroyed at the end of the frame (or t seconds later).
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj != null) EngineHost.QueueDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go != null) go.kept = true;
		}

		// The first object of the type on an active GameObject of the scene.
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found.ToArray();
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
