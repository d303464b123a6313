// Stand-in for Unity's engine: UnityEngine.UI layout (LayoutElement, LayoutGroup,
// HorizontalOrVerticalLayoutGroup, HorizontalLayoutGroup) and ScrollRect. They hold their settings;
// no layout pass is run.
namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		public float minWidth { get; set; } = -1f;
		public float preferredWidth { get; set; } = -1f;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
	}
}
