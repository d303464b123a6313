// Stand-in for Unity's engine: Sprite (a rectangle of a Texture2D with a pivot and a pixels-per-unit scale).
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		private Rect rect;
		private Vector2 pivotN;
		private float pixelsPerUnit;

		// pivot is normalised (0..1 of the rect), as in Unity.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pivotN = pivot;
			s.pixelsPerUnit = pixelsPerUnit;
			return s;
		}

		// Local bounds in units, relative to the pivot.
		public Bounds bounds
		{
			get
			{
				float w = rect.width / pixelsPerUnit, h = rect.height / pixelsPerUnit;
				return new Bounds(new Vector3((0.5f - pivotN.x) * w, (0.5f - pivotN.y) * h, 0f), new Vector3(w, h, 0f));
			}
		}
	}
}
