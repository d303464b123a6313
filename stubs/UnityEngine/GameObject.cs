// Stand-in for Unity's engine: GameObject (components, activation, tag, Find and the Unity 4 shortcuts).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps an object's components in a list whose first entry is its Transform. A live object is
	/// entered in EngineHost.objects, where Find and the scene-wide searches look for it. New
	/// components and activation changes go to Lifecycle. activeInHierarchy is worked out on each
	/// read by walking up the parents.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool self = true;
		internal bool prefab;
		internal bool kept;

		public string tag { get; set; } = "Untagged";

		public GameObject(string name) : this(name, true)
		{
		}

		// live: made in the scene; Instantiate makes its copies detached and enters them afterwards.
		internal GameObject(string name, bool live)
		{
			this.name = name;
			tr = new Transform();
			tr.go = this;
			components.Add(tr);
			if (live) EngineHost.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return tr; } }

		public bool activeSelf { get { return self; } }

		public bool activeInHierarchy
		{
			get { return self && (tr.parent == null || tr.parent.go.activeInHierarchy); }
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public Collider collider { get { return GetComponent<Collider>(); } }

		// Turning an object off stops the coroutines of its scripts and of its children's scripts.
		public void SetActive(bool value)
		{
			if (self == value) return;
			List<GameObject> tree = Subtree();
			bool[] was = new bool[tree.Count];
			for (int i = 0; i < tree.Count; i++) was[i] = tree[i].activeInHierarchy;
			self = value;
			Lifecycle.ActivationChanged(tree, was);
		}

		internal List<GameObject> Subtree()
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(list);
			return list;
		}

		private void AddSubtree(List<GameObject> list)
		{
			list.Add(this);
			foreach (Transform child in tr.children) child.go.AddSubtree(list);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(tr is RectTransform)) tr.BecomeRect();
				return tr;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			Lifecycle.Refresh(c);
			return c;
		}

		// The class is looked up by name over the loaded assemblies.
		public Component AddComponent(string className)
		{
			foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asm.IsDynamic) continue;
				foreach (Type t in asm.GetTypes())
					if (t.Name == className && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
						return AddComponent(t);
			}
			Debug.LogError("AddComponent: no component class named " + className);
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed) return t;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}

		// As in Unity, the searches below look at active objects only.
		public T GetComponentInChildren<T>() where T : Component
		{
			foreach (GameObject g in Subtree())
			{
				if (!g.activeInHierarchy) continue;
				T t = g.GetComponent<T>();
				if (t != null) return t;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (GameObject g in Subtree())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components)
					if (c is T t && !c.destroyed) found.Add(t);
			}
			return found.ToArray();
		}

		public T GetComponentInParent<T>() where T : Component
		{
			for (Transform t = tr; t != null; t = t.parent)
			{
				if (!t.go.activeInHierarchy) continue;
				T c = t.go.GetComponent<T>();
				if (c != null) return c;
			}
			return null;
		}

		// An active object by name, or by path ("Canvas/Panel") from a root object.
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject root in EngineHost.objects)
				{
					if (root.destroyed || root.tr.parent != null || root.name != parts[0]) continue;
					Transform t = parts.Length > 1 ? root.tr.Find(parts[1]) : root.tr;
					if (t != null && t.go.activeInHierarchy) return t.go;
				}
				return null;
			}
			foreach (GameObject go in EngineHost.objects)
				if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}
}
