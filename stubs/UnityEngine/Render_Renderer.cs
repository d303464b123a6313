// Stand-in for Unity's engine: renderers (Renderer, SpriteRenderer, TrailRenderer) and Material.
// Nothing is drawn; they hold what the scripts set and give the bounds the scripts measure.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material mat;

		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }

		public Material material
		{
			get { if (mat == null) mat = new Material(); return mat; }
			set { mat = value; }
		}

		// World box centred on the object: the local size (a sprite's size in units, else a unit box)
		// times the size of the transform's world scale.
		public Bounds bounds
		{
			get
			{
				Vector3 size = LocalSize();
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
			}
		}

		internal virtual Vector3 LocalSize()
		{
			return new Vector3(1f, 1f, 1f);
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

		internal override Vector3 LocalSize()
		{
			return sprite == null ? new Vector3(0f, 0f, 0f) : sprite.bounds.size;
		}
	}

	public sealed class TrailRenderer : Renderer
	{
	}

	public class Material : Object
	{
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

		internal Material()
		{
		}
	}
}
