// Stand-in for Unity's engine: Component, Behaviour and MonoBehaviour (coroutines and Invoke);
// the messages themselves (Awake, Start, Update...) are sent by Lifecycle and EngineHost.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		// Lifecycle state of a script: Awake sent, Start sent, OnEnable sent (and no OnDisable since).
		internal bool awoken, started, live, queued;

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go.tr; } }

		public string tag
		{
			get { return go.tag; }
			set { go.tag = value; }
		}

		public Renderer renderer { get { return go.GetComponent<Renderer>(); } }

		public ParticleSystem particleSystem { get { return go.GetComponent<ParticleSystem>(); } }

		public Collider collider { get { return go.GetComponent<Collider>(); } }

		public T GetComponent<T>() where T : Component
		{
			return go.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return go.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return go.GetComponentsInChildren<T>();
		}

		public T GetComponentInParent<T>() where T : Component
		{
			return go.GetComponentInParent<T>();
		}
	}

	public class Behaviour : Component
	{
		internal bool on = true;

		public bool enabled
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				Lifecycle.Refresh(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// Runs the routine up to its first yield now; it goes on after Update in later frames.
		// Unity refuses to start one on an inactive object.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutine.Start(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine co in EngineHost.coroutines.ToArray())
				if (co.owner == this && co.routine == routine) co.Stop();
		}

		// Unity stops by name only the coroutines started by name (StartCoroutine(string)); those
		// started from an IEnumerator, the only way offered here, are not stopped by this call.
		public void StopCoroutine(string methodName)
		{
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in EngineHost.coroutines.ToArray())
				if (co.owner == this) co.Stop();
		}

		// Calls the method (any access, no parameters) time seconds from now.
		public void Invoke(string methodName, float time)
		{
			EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = methodName, due = EngineHost.now + time });
		}

		public void CancelInvoke(string methodName)
		{
			EngineHost.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
		}
	}
}
