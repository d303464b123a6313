using UnityEngine;

/// <summary>
/// The back button of a scene ("backBtn": a sprite with a BoxCollider2D). A tap on it, or the
/// physical (Android) back key, goes back; the back key first closes an open dialog that
/// registered itself with Util.AddCloseDialogToBackButton.
/// </summary>
public class BackButton : MonoBehaviour {

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (Util.closeDialogCallback != null)
				Util.closeDialogCallback();
			else
				backButtonLogic();
			return;
		}
		// The button's collider is 2D (Match3Mode turns it off in the tutorial): a tap counts
		// inside its sprite while the collider is on.
		BoxCollider2D box = GetComponent<BoxCollider2D>();
		if (box == null || !box.enabled || Input.touchCount == 0 || Input.GetTouch(0).phase != TouchPhase.Ended)
			return;
		Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Bounds b = renderer.bounds;
		if (p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y)
			backButtonLogic();
	}

	/// <summary>
	/// Leaves a quest round (match-3, hidden object) for the quest list, since the scene before a
	/// replayed round is the round itself; any other scene goes back to the scene it came from.
	/// </summary>
	public static void backButtonLogic()
	{
		string scene = Application.loadedLevelName;
		if (scene == Values.scenes[Values.scn_match3] || scene == Values.scenes[Values.scn_hiddenObj])
			Util.loadScene(Values.scenes[Values.scn_quests]);
		else
			Util.loadScene(Util.backButtonLastScene);
	}
}
