// Stand-in for Unity's engine: UnityEngine.UI graphics (UIBehaviour, Graphic, MaskableGraphic, Image, Text).
// Nothing is drawn; they hold what the scripts set.
namespace UnityEngine.UI
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}

	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		private Sprite m_OverrideSprite;

		public Sprite sprite { get; set; }

		// Shown instead of sprite while set.
		public Sprite overrideSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
			set { m_OverrideSprite = value; }
		}
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = "";
		public TextAnchor alignment { get; set; }
		public int resizeTextMaxSize { get; set; } = 40;
	}
}
