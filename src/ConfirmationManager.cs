using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Confirmation panel: a message with a confirm button that runs the given action, and a close
/// button. Either button removes the panel.
/// </summary>
public class ConfirmationManager : MonoBehaviour {

	public Text titleText;
	public Text messageText;
	public Text costText;
	public Text confirmButtonText;
	public Button closeButton;

	UnityAction confirmAction;

	// cost 0 hides the cost text
	public void Init(string message, UnityAction onConfirm, string title, int cost, string buttonText) {
		confirmAction = onConfirm;
		messageText.text = message;
		titleText.text = title;
		costText.gameObject.SetActive(cost > 0);
		costText.text = cost.ToString();
		confirmButtonText.text = buttonText;
	}

	public void OnButtonPressConfirm() {
		confirmAction.Invoke();
		Destroy(gameObject);
	}

	public void OnButtonPressClose() {
		Destroy(gameObject);
	}
}
