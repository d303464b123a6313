using UnityEngine;

/// <summary>
/// An item hidden in the hidden-object background. HiddenGame marks it found when tapped and
/// raises its hintLevel once a hint has pointed at it.
/// </summary>
public class HOScript : MonoBehaviour {

	public bool found;
	public int hintLevel;

	public void init(HiddenGame game)
	{
		found = false;
		hintLevel = 0;
	}
}
