// Stand-in for Unity's engine: Camera (orthographic, looking along +z, unrotated) and Screen.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		private float? aspectSet;

		public float orthographicSize { get; set; } = 5f;

		// Width over height; the screen's unless set.
		public float aspect
		{
			get { return aspectSet ?? (float)Screen.width / Screen.height; }
			set { aspectSet = value; }
		}

		// The enabled camera of an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject g in EngineHost.objects)
				{
					if (g.destroyed || g.tag != "MainCamera" || !g.activeInHierarchy) continue;
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		// Screen pixels (origin bottom left) to world; z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3(c.x + (position.x / Screen.width * 2f - 1f) * w, c.y + (position.y / Screen.height * 2f - 1f) * h, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3(((position.x - c.x) / w + 1f) / 2f * Screen.width, ((position.y - c.y) / h + 1f) / 2f * Screen.height, position.z - c.z);
		}

		// From the near clip plane (0.3 in front of the camera) straight ahead.
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0.3f)), new Vector3(0f, 0f, 1f));
		}
	}

	// A 1136 x 640 phone screen, held landscape as the game is.
	public sealed class Screen
	{
		public static int width { get { return 1136; } }
		public static int height { get { return 640; } }
	}
}
