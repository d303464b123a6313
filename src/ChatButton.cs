using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Opens the chat panel. On the episode map the canvas goes to overlay and the map's back button
/// and season arrows stop taking taps while the chat is open; ChatManager.CloseChatPanel turns
/// them back.
/// </summary>
public class ChatButton : MonoBehaviour {

	public Canvas mainCanvas;
	public GameObject backButton;
	public GameObject arrowLeft;
	public GameObject arrowRight;

	public void OnButtonPressChat() {
		GetComponent<Button>().interactable = false;
		if(Application.loadedLevelName == Values.scenes[Values.scn_epiSelection])
		{
			if(mainCanvas)
				mainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
			if(backButton)
				backButton.GetComponent<BoxCollider2D>().enabled = false;
			if(arrowLeft)
				arrowLeft.GetComponent<BoxCollider>().enabled = false;
			if(arrowRight)
				arrowRight.GetComponent<BoxCollider>().enabled = false;
		}
		StartCoroutine(OpenChat());
	}

	IEnumerator OpenChat() {
		GameObject chatObj = Instantiate(Resources.Load<GameObject>("Prefabs/Chat/Chat Panel")) as GameObject;
		if(mainCanvas)
			chatObj.transform.SetParent(mainCanvas.transform, false);
		ChatManager chat = chatObj.GetComponent<ChatManager>();
		chat.Init();
		// the panel's Start puts it below the screen; it slides up once that has run
		yield return null;
		chat.StartCoroutine(chat.MoveChatPanel());
	}
}
