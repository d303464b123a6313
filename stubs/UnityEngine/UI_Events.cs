// Stand-in for Unity's engine: UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>).
// Events are [Serializable] and keep their listeners in a plain field, so Instantiate copies them with
// the component and listeners on objects inside the copied hierarchy are rebound to the copies.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		private List<Delegate> listeners = new List<Delegate>();

		protected void AddCall(Delegate call)
		{
			listeners.Add(call);
		}

		// A snapshot, so listeners may add or remove listeners while the event runs.
		protected Delegate[] Calls()
		{
			return listeners.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void Invoke()
		{
			foreach (Delegate d in Calls()) ((UnityAction)d)();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0);
		}
	}
}
