using UnityEngine;

/// <summary>
/// Card detail panel of the collections screen (on the "Script" object).
/// </summary>
public class OpenCardDetail : MonoBehaviour {

	public GameObject cardDetailPanel;

	public void OpenCardDetailPanel() {
		cardDetailPanel.SetActive(true);
	}
}
