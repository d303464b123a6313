using UnityEngine;
using System;

/// <summary>
/// Message box in the world: a text with one button (OK), two buttons (No / Yes) or none. A tap on
/// a button closes the box and calls that button's action. With no button but an action, a tap on
/// the box itself closes it; with neither, only close() does. The buttons need colliders.
/// </summary>
public class GenericMsgScr : MonoBehaviour {

	public TextMesh msgText;
	public GameObject okButton;
	public TextMesh okText;
	public GameObject noButton;
	public TextMesh noText;
	public GameObject yesButton;
	public TextMesh yesText;

	private Action okAction;
	private Action noAction;
	private Action yesAction;

	/// <summary>
	/// A null message keeps the box's own text; a null or empty button text shows no button.
	/// </summary>
	public void init(string msg, string button = null, Action callback = null)
	{
		show(msg);
		okAction = callback;
		if (okButton != null && !string.IsNullOrEmpty(button))
		{
			okButton.SetActive(true);
			okText.text = button;
		}
	}

	public void init(string msg, string noText, string yesText, Action noCallback, Action yesCallback)
	{
		show(msg);
		noAction = noCallback;
		yesAction = yesCallback;
		noButton.SetActive(true);
		this.noText.text = noText;
		yesButton.SetActive(true);
		this.yesText.text = yesText;
	}

	public void close()
	{
		gameObject.SetActive(false);
	}

	private void show(string msg)
	{
		gameObject.SetActive(true);
		if (msg != null)
			msgText.text = msg;
		okAction = noAction = yesAction = null;
		if (okButton != null)
			okButton.SetActive(false);
		if (noButton != null)
			noButton.SetActive(false);
		if (yesButton != null)
			yesButton.SetActive(false);
	}

	void Update()
	{
		if (Input.touchCount == 0 || Input.GetTouch(0).phase != TouchPhase.Ended)
			return;
		RaycastHit[] hits = Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), 40f);
		foreach (RaycastHit hit in hits)
		{
			if (isButton(hit, okButton))
				press(okAction);
			else if (isButton(hit, noButton))
				press(noAction);
			else if (isButton(hit, yesButton))
				press(yesAction);
			else if (hit.transform == transform && okAction != null && (okButton == null || !okButton.activeSelf))
				press(okAction);
			else
				continue;
			return;
		}
	}

	private bool isButton(RaycastHit hit, GameObject button)
	{
		return button != null && button.activeInHierarchy && hit.transform == button.transform;
	}

	private void press(Action action)
	{
		close();
		if (action != null)
			action();
	}
}
