// Stand-in for Unity's engine: coroutines (Coroutine, YieldInstruction, WaitForSeconds, AsyncOperation).
// A coroutine resumes after Update: `yield return null` next frame, WaitForSeconds once Time.time has
// reached the end, a nested IEnumerator or a Coroutine when that one has finished, any other object
// (WWW, AsyncOperation) once its keepWaiting turns false or its isDone true.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
		// A yielded instruction holds its coroutine while this is true.
		internal virtual bool keepWaiting { get { return false; } }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	// Operations of this stand-in are finished when they are returned.
	public class AsyncOperation : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		private int frame;
		private double until;
		private object waitObj;
		private Coroutine waitingFor, child;
		private readonly List<Coroutine> waiters = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.routine = routine;
			EngineHost.coroutines.Add(co);
			co.Advance();
			return co;
		}

		// A stopped coroutine does not wake those waiting for it (as in Unity); its nested routine stops too.
		internal void Stop()
		{
			done = true;
			EngineHost.coroutines.Remove(this);
			if (child != null) child.Stop();
		}

		private void Finish()
		{
			done = true;
			EngineHost.coroutines.Remove(this);
			foreach (Coroutine w in waiters)
				if (!w.done) { w.waitingFor = null; w.Advance(); }
		}

		internal void Advance()
		{
			bool more;
			object y = null;
			try
			{
				more = routine.MoveNext();
				if (more) y = routine.Current;
			}
			catch (Exception e)
			{
				Lifecycle.LogException(e);
				more = false;
			}
			if (done) return;
			if (!more) { Finish(); return; }
			frame = EngineHost.frame;
			until = 0;
			waitObj = null;
			child = null;
			if (y is IEnumerator nested) y = child = Start(owner, nested);
			if (y is Coroutine c)
			{
				if (!c.done) { waitingFor = c; c.waiters.Add(this); }
			}
			else if (y is WaitForSeconds w) until = EngineHost.now + w.seconds;
			else if (y != null) waitObj = y;
		}

		// Checked in the coroutine step of each frame.
		internal bool Ready()
		{
			return !done && waitingFor == null && frame < EngineHost.frame && EngineHost.now + 1e-5 >= until
				&& (waitObj == null || !Waiting(waitObj));
		}

		private static bool Waiting(object y)
		{
			object keep = Read(y, "keepWaiting");
			if (keep is bool k) return k;
			object isDone = Read(y, "isDone");
			return isDone is bool d && !d;
		}

		// The most derived property or field of that name, of any access.
		private static object Read(object obj, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = obj.GetType(); t != null; t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty(name, flags);
				if (p != null) return p.GetValue(obj);
				FieldInfo f = t.GetField(name, flags);
				if (f != null) return f.GetValue(obj);
			}
			return null;
		}
	}
}
