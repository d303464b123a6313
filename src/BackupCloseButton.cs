using UnityEngine;

/// <summary>
/// Close button of the card detail opened in the reward-card tutorial. Init hands the physical
/// back button to it, so back closes the detail (its parent) instead of leaving the scene.
/// </summary>
public class BackupCloseButton : MonoBehaviour {

	public void Init()
	{
		Util.AddCloseDialogToBackButton(Close);
	}

	// Also the handler of the button itself.
	public void Close()
	{
		Util.ResetPhysicalBackButton();
		transform.parent.gameObject.SetActive(false);
	}
}
