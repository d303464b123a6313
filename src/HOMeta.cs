/// <summary>
/// One hidden-object scene: its background name, how many items it holds (numbered 1..numItems)
/// and the item numbers the picture lacks.
/// </summary>
public class HOMeta {
	public string BGName;
	public int numItems;
	public int[] missingItems;
}
