/*
 * Runs the game's scenes through EngineHost and drives them with text commands. The constructor
 * maps each name in every SceneAttribute to that class's Build method. Start resets the engine and
 * the chat and billing services, loads the server data, steps until start-up data is in, and then
 * builds the scene. Exec splits a command line into arguments and calls the input helpers; each
 * helper feeds touches or UI events through EngineHost and then advances frames. A level load
 * during a step only records its name in pendingScene, and Frames builds that scene after the
 * step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Parse;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>Marks a static class whose Build(Host) builds what a scene holds; names are the play
	/// command's scene name and the level names (Values.scenes) a level load asks for.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class SceneAttribute : Attribute
	{
		public readonly string[] Names;
		public SceneAttribute(params string[] names) { Names = names; }
	}

	/// <summary>Does Unity's part: builds a scene's objects, runs frames, and carries out the input commands.</summary>
	public class Host
	{
		public const string FirstScene = "avatar";
		readonly TextWriter output;
		/// <summary>
		/// Scene name to static Build method; a name that two classes list maps to whichever type
		/// the loop sees last.
		/// </summary>
		readonly Dictionary<string, MethodInfo> scenes = new Dictionary<string, MethodInfo>();
		/// <summary>
		/// Set by the SceneLoadRequested callback and cleared by Frames once it has built the
		/// scene.
		/// </summary>
		string pendingScene;

		public Host(TextWriter output)
		{
			this.output = output;
			foreach (var t in typeof(Host).Assembly.GetTypes())
			{
				var a = t.GetCustomAttribute<SceneAttribute>();
				if (a == null) continue;
				foreach (var n in a.Names) scenes[n] = t.GetMethod("Build");
			}
		}

		/// <summary>Resets the engine, loads the server data and builds the scene.</summary>
		public void Start(string scene, string dataFile = null, int seed = 0)
		{
			EngineHost.Reset();
			EngineHost.Seed(seed);
			EngineHost.Log = s => output.WriteLine(s);
			// Only records the name, so the new scene is built after the current step rather than
			// inside it.
			EngineHost.SceneLoadRequested = name => pendingScene = name;
			ExitGames.Client.Photon.Chat.ChatServer.Reset();
			Unibiller.Reset();
			if (dataFile != null) ParseStore.Load(dataFile);
			else ParseStore.Reset();
			// a returning device knows its player (the data's first); the first screen is a new device's
			if (scene != FirstScene) PlayerPrefs.SetString("playerObjectId", ParseStore.All("player")[0].ObjectId);
			// the game's start-up: the server session loads the metadata and the player
			EngineHost.Run(() => ServerData.Instance.enabled = true);
			// Waits at most 30 frames for the session's start-up load; the scene is built even if
			// the load has not finished by then.
			for (int i = 0; i < 30 && !ServerData.Instance.allStartupDataLoaded; i++) EngineHost.Step();
			Build(scene);
		}

		void Build(string scene)
		{
			MethodInfo build;
			output.WriteLine("scene: " + scene);
			if (!scenes.TryGetValue(scene, out build))
			{
				output.WriteLine("scene " + scene + " is not built by this host");
				return;
			}
			// Build is static, so the call has no target, and the host is its only argument.
			build.Invoke(null, new object[] { this });
		}

		/// <summary>Runs frames, building any scene a level load asked for.</summary>
		public void Frames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				EngineHost.Step();
				// Checked after every step, so a requested level is in place before the next
				// frame. Only the last request within one step is kept, because the callback
				// overwrites the field.
				if (pendingScene != null)
				{
					string s = pendingScene;
					pendingScene = null;
					Build(s);
				}
			}
		}

		/// <summary>
		/// Frames needed to cover the time. With a deltaTime of 0.02, Wait(0.1) gives 5. The 1e-4
		/// keeps a float result of 5.0000001 from rounding up to 6.
		/// </summary>
		public void Wait(float seconds) { Frames((int)Math.Ceiling(seconds / Time.deltaTime - 1e-4)); }

		public static GameObject Active(string name)
		{
			var go = GameObject.Find(name);
			if (go == null) throw new ArgumentException("no active object named " + name);
			return go;
		}

		static Vector3 Screen(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

		/// <summary>
		/// One touch state per frame, so scripts see each phase in a separate Update.
		/// </summary>
		void Touch(Vector3 screen, TouchPhase phase)
		{
			EngineHost.SetTouch(new Vector2(screen.x, screen.y), phase);
			Frames(1);
		}

		/// <summary>
		/// Three frames in all: Began, Ended, and one more with no touch after the touches are
		/// cleared.
		/// </summary>
		public void TapAt(Vector3 world)
		{
			Vector3 s = Screen(world);
			Touch(s, TouchPhase.Began);
			Touch(s, TouchPhase.Ended);
			EngineHost.ClearTouches();
			Frames(1);
		}

		/// <summary>
		/// Five frames: press at the first object, a move to the midpoint, a move onto the second
		/// object, a release there, and a frame with no touch.
		/// </summary>
		public void Drag(string from, string to)
		{
			Vector3 a = Screen(Active(from).transform.position), b = Screen(Active(to).transform.position);
			Touch(a, TouchPhase.Began);
			Touch((a + b) * 0.5f, TouchPhase.Moved);
			Touch(b, TouchPhase.Moved);
			Touch(b, TouchPhase.Ended);
			EngineHost.ClearTouches();
			Frames(1);
		}

		public void Press(string name)
		{
			var button = Active(name).GetComponent<Button>();
			if (button == null) throw new ArgumentException(name + " has no button");
			// Refuses what a player could not press; Exec prints the message and the run goes on.
			if (!button.enabled || !button.interactable) throw new ArgumentException(name + " is not interactable");
			EngineHost.Run(() => button.onClick.Invoke());
			Frames(1);
		}

		public void Type(string name, string text)
		{
			var field = Active(name).GetComponent<InputField>();
			EngineHost.Run(() =>
			{
				field.text = text;
				// Raises the change event by hand so that listeners see the text as if it had been
				// typed.
				field.onValueChange.Invoke(text);
			});
			Frames(1);
		}

		/// <summary>
		/// Prints the level name and every active UI Text and TextMesh as "object: text", which is
		/// the visible screen in text form.
		/// </summary>
		public void Show()
		{
			output.WriteLine("level: " + Application.loadedLevelName);
			foreach (Text t in UnityEngine.Object.FindObjectsOfType(typeof(Text)))
				output.WriteLine(t.gameObject.name + ": " + t.text);
			foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)))
				output.WriteLine(t.gameObject.name + ": " + t.text);
		}

		/// <summary>
		/// Dumps the whole store, one object per line as "class id key=value, ...".
		/// </summary>
		public void Server()
		{
			foreach (var cls in ParseStore.ClassNames())
				foreach (var o in ParseStore.All(cls))
					output.WriteLine(cls + " " + o.ObjectId + " " + string.Join(", ", o.Keys.Select(k => k + "=" + Format(o[k]))));
		}

		/// <summary>
		/// Renders a field value. A ParseObject becomes "-&gt;" and its id, a list becomes its
		/// formatted items in brackets, and anything else uses the invariant culture. For example,
		/// a list holding 1.5 and an object with id "ab" prints as "[1.5 -&gt;ab]".
		/// </summary>
		static string Format(object v)
		{
			var p = v as ParseObject;
			if (p != null) return "->" + p.ObjectId;
			var l = v as System.Collections.IList;
			if (l != null) return "[" + string.Join(" ", l.Cast<object>().Select(Format)) + "]";
			return Convert.ToString(v, CultureInfo.InvariantCulture);
		}

		/// <summary>Carries out one input command line.</summary>
		public void Exec(string line)
		{
			// A quoted run is one argument without its quotes, and any other run of non-space
			// characters is one argument. For example, type NameInput "two words" gives three
			// arguments.
			var args = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Cast<Match>()
				.Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
			// Blank lines and lines starting with # do nothing.
			if (args.Length == 0 || args[0].StartsWith("#")) return;
			var inv = CultureInfo.InvariantCulture;
			try
			{
				switch (args[0])
				{
					case "frames": Frames(int.Parse(args[1])); break;
					case "wait": Wait(float.Parse(args[1], inv)); break;
					case "press": Press(args[1]); break;
					// Unquoted words after the field name are joined with single spaces, so extra
					// spaces between them are dropped.
					case "type": Type(args[1], string.Join(" ", args.Skip(2))); break;
					case "tap": TapAt(Active(args[1]).transform.position); break;
					case "tapat": TapAt(new Vector3(float.Parse(args[1], inv), float.Parse(args[2], inv), 0)); break;
					case "drag": Drag(args[1], args[2]); break;
					case "show": Show(); break;
					case "server": Server(); break;
					default: output.WriteLine("unknown command: " + args[0]); break;
				}
			}
			catch (ArgumentException e)
			{
				// The failures reported as ArgumentException (no such object, no button, not
				// interactable) are printed, and the next line still runs.
				output.WriteLine(e.Message);
			}
		}
	}
}
