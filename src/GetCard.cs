using UnityEngine;

/// <summary>
/// The screen part that shows a newly got card: it holds the arrow of the first-card tutorial and
/// can hide the top bar under it.
/// </summary>
public class GetCard : MonoBehaviour {

	public GameObject tutorialArrow;

	public void HideTopBar()
	{
		GameObject topBar = GameObject.Find("TopBar_Canvas");
		if (topBar != null)
			topBar.SetActive(false);
	}
}
