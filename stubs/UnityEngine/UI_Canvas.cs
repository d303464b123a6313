// Stand-in for Unity's engine: Canvas, CanvasGroup, RenderMode and TouchScreenKeyboard (no on-screen
// keyboard exists here: one that is opened is done only when the host sets its text and done).
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
	}

	public sealed class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1f;
	}

	public sealed class TouchScreenKeyboard
	{
		public static bool hideInput { get; set; }

		public string text { get; set; }
		public bool done { get; set; }
		public bool wasCanceled { get; private set; }

		public static TouchScreenKeyboard Open(string text)
		{
			return new TouchScreenKeyboard { text = text };
		}
	}
}
