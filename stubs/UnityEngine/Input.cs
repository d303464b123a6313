// Stand-in for Unity's engine: Input (one finger and the mouse, both set by the host; the first touch is
// mirrored to the mouse as on a phone), Touch, TouchPhase, KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		private static readonly List<Touch> fingers = new List<Touch>();
		private static Vector3 mouse;

		public static int touchCount { get { return fingers.Count; } }

		public static Touch GetTouch(int index)
		{
			return fingers[index];
		}

		public static Vector3 mousePosition { get { return mouse; } }

		// No key (nor the Android back key, Escape) is pressed by the host.
		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}

		// The phone lies flat, face up.
		public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }

		internal static void SetTouch(Vector2 screenPos, TouchPhase phase)
		{
			fingers.Clear();
			fingers.Add(new Touch(screenPos, phase));
			mouse = screenPos;
		}

		internal static void ClearTouches()
		{
			fingers.Clear();
		}

		// After a frame a touch that began or moved is held still, one that ended is gone.
		internal static void EndFrame()
		{
			for (int i = fingers.Count - 1; i >= 0; i--)
			{
				TouchPhase p = fingers[i].phase;
				if (p == TouchPhase.Ended || p == TouchPhase.Canceled) fingers.RemoveAt(i);
				else fingers[i] = new Touch(fingers[i].position, TouchPhase.Stationary);
			}
		}

		internal static void Clear()
		{
			fingers.Clear();
			mouse = Vector3.zero;
		}
	}

	public struct Touch
	{
		internal Touch(Vector2 position, TouchPhase phase)
		{
			this.position = position;
			this.phase = phase;
		}

		public Vector2 position { get; private set; }
		public TouchPhase phase { get; private set; }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		Escape = 27,
		Space = 32,
		C = 99
	}
}
