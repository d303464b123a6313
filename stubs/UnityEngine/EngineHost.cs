// Stand-in for Unity's engine: the host's side of it, the frame loop that Unity runs. A frame: scripts of
// objects the host made since the last frame get Awake/OnEnable, new scripts Start, FixedUpdate and the
// physics step, Update, coroutines, Invokes, then the end of the frame (Destroy, level loading).
// Frames run inside a single-thread TaskScheduler, so a ContinueWith made by game code lands on it and
// runs when Step pumps it after the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal const double FrameSeconds = 1.0 / 30;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> pending = new List<Component>();
		internal static readonly List<Component> starting = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		private static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		private static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		private static readonly HashSet<long> contacts = new HashSet<long>();
		private static readonly Loop loop = new Loop();

		// True while game code runs (frames, Run); outside it the host is building and messages wait.
		internal static bool running;
		internal static int frame;
		internal static double now;
		internal static string levelToLoad;

		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
		}

		public static Action<string> Log = Console.WriteLine;

		public static Action<string> SceneLoadRequested;

		// The URLs given to Application.OpenURL.
		public static readonly List<string> OpenedUrls = new List<string>();

		public static void Reset()
		{
			bool was = running;
			running = true;
			try
			{
				foreach (GameObject g in objects.ToArray())
					if (g.tr.parentT == null) Lifecycle.DestroyNow(g);
			}
			finally
			{
				running = was;
			}
			objects.Clear();
			pending.Clear();
			starting.Clear();
			coroutines.Clear();
			invokes.Clear();
			doomed.Clear();
			prefabs.Clear();
			contacts.Clear();
			OpenedUrls.Clear();
			loop.Clear();
			levelToLoad = null;
			Application.level = "";
			frame = 0;
			now = 0;
			Input.Clear();
			PlayerPrefs.prefs.Clear();
			Random.Seed(0);
		}

		public static void Seed(int seed)
		{
			Random.Seed(seed);
		}

		public static void Step()
		{
			Run(Frame);
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) Step();
		}

		// Runs host code that calls into the game (a button press, a test's call) as game code: on the
		// main loop, messages sent at once, continuations pumped afterwards.
		public static void Run(Action action)
		{
			bool was = running;
			running = true;
			try
			{
				Task t = new Task(action);
				t.RunSynchronously(loop);
				if (t.IsFaulted) ExceptionDispatchInfo.Capture(t.Exception.InnerException).Throw();
				loop.Pump();
			}
			finally
			{
				running = was;
			}
		}

		// Detached from the scene: Find does not see it, it gets no frames; Resources.Load(path) gives it.
		public static void RegisterPrefab(string path, Object prefab)
		{
			prefabs[path] = prefab;
			if (prefab is GameObject go)
				foreach (GameObject g in go.Subtree())
				{
					g.prefab = true;
					objects.Remove(g);
				}
		}

		internal static Object Registered(string path)
		{
			Object o;
			return prefabs.TryGetValue(path, out o) ? o : null;
		}

		public static void SetLoadedLevel(string name)
		{
			Application.level = name;
		}

		public static void SetTouch(Vector2 screenPos, TouchPhase phase)
		{
			Input.SetTouch(screenPos, phase);
		}

		public static void ClearTouches()
		{
			Input.ClearTouches();
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			doomed.Add(new KeyValuePair<Object, double>(obj, now + t));
		}

		private static bool Due(double time)
		{
			return now + 1e-5 >= time;
		}

		// Between frames Time.time stays at the last frame's time, so what the host does there waits as if
		// done in that frame.
		private static void Frame()
		{
			frame++;
			now = frame * FrameSeconds;
			while (pending.Count > 0)
			{
				Component c = pending[0];
				pending.RemoveAt(0);
				c.queued = false;
				Lifecycle.Refresh(c);
			}
			while (starting.Count > 0)
			{
				Component c = starting[0];
				starting.RemoveAt(0);
				Lifecycle.RunStart(c);
			}
			SendAll("FixedUpdate");
			Physics.Step2D((float)FrameSeconds, contacts);
			SendAll("Update");
			foreach (Coroutine co in coroutines.ToArray())
				if (co.Ready()) co.Advance();
			foreach (Invocation inv in invokes.OrderBy(i => i.due).ToArray())
			{
				if (!Due(inv.due) || !invokes.Remove(inv)) continue;
				if (!inv.owner.destroyed) Lifecycle.Send(inv.owner, inv.method);
			}
			foreach (KeyValuePair<Object, double> d in doomed.ToArray())
				if (Due(d.Value))
				{
					doomed.Remove(d);
					Lifecycle.DestroyNow(d.Key);
				}
			if (levelToLoad != null) LoadLevel();
			Input.EndFrame();
		}

		// Update and FixedUpdate go to the started, enabled scripts of active objects; as in Unity, a script
		// turned on during the pass waits for the next frame.
		private static void SendAll(string message)
		{
			List<Component> due = new List<Component>();
			foreach (GameObject g in objects.ToArray())
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour && c.live && c.started && !c.destroyed && g.activeInHierarchy) due.Add(c);
			foreach (Component c in due)
				if (c.live && !c.destroyed && c.go.activeInHierarchy) Lifecycle.Send(c, message);
		}

		private static void LoadLevel()
		{
			string name = levelToLoad;
			levelToLoad = null;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.tr.parentT == null && !g.kept) Lifecycle.DestroyNow(g);
			Application.level = name;
			running = false;
			try
			{
				if (SceneLoadRequested != null) SceneLoadRequested(name);
			}
			finally
			{
				running = true;
			}
		}

		// The main loop's TaskScheduler: tasks queue up and run, one at a time, when Step/Run pump them.
		private sealed class Loop : TaskScheduler
		{
			private readonly Queue<Task> queue = new Queue<Task>();

			protected override void QueueTask(Task task)
			{
				lock (queue) queue.Enqueue(task);
			}

			protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
			{
				return running && TryExecuteTask(task);
			}

			protected override IEnumerable<Task> GetScheduledTasks()
			{
				lock (queue) return queue.ToArray();
			}

			public override int MaximumConcurrencyLevel { get { return 1; } }

			internal void Pump()
			{
				while (true)
				{
					Task t;
					lock (queue)
					{
						if (queue.Count == 0) return;
						t = queue.Dequeue();
					}
					TryExecuteTask(t);
					if (t.IsFaulted) Lifecycle.LogException(t.Exception.InnerException);
				}
			}

			internal void Clear()
			{
				lock (queue) queue.Clear();
			}
		}
	}
}
