using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;

/// <summary>
/// Debug screen: lists the server's players as DebugPlayerButtons; pressing one makes it the
/// player (PlayerPrefs "playerObjectId", then the player is loaded again) and lists its cards;
/// pressing a card selects it. Every step is written to the output text.
/// </summary>
public class DebugPlayerLoader : MonoBehaviour {

	public Text outputText;
	public Text cardsText;
	public Transform playerPanel;
	public Transform cardPanel;
	// inactive button (Button, Text child, DebugPlayerButton) cloned for each entry
	public GameObject buttonTemplate;

	void Start () {
		StartCoroutine(ListButtons(ParseObject.GetQuery("player").FindAsync(), playerPanel, (p, data) => {
			data.isPlayer = true;
			data.name = p.Get<string>("username");
		}, " players"));
	}

	public void SelectPlayer(string id, string name, string deviceId) {
		PlayerPrefs.SetString("playerObjectId", id);
		ServerData.Instance.LoadPlayer();
		foreach(Transform child in cardPanel)
			Destroy(child.gameObject);
		var cards = ParseObject.GetQuery("playerCard")
			.WhereEqualTo("playerId", ParseObject.CreateWithoutData("player", id)).FindAsync();
		StartCoroutine(ListButtons(cards, cardPanel, (p, data) => {
			data.isPlayerCard = true;
			data.cardId = ServerData.Instance.cardsMetaList[sUtil.getParsePointerId(p, "cardMetaId")];
			data.name = data.cardId.name;
		}, " cards of " + name));
	}

	// One button per record the query finds, filled in by fill; then the count goes to the output.
	IEnumerator ListButtons(Task<IEnumerable<ParseObject>> task, Transform panel, Action<ParseObject, DebugPlayerData> fill, string what) {
		while(!task.IsCompleted)
			yield return null;
		if(!sUtil.isNotParseError(task))
			yield break;

		int count = 0;
		foreach(ParseObject p in task.Result)
		{
			DebugPlayerData data = new DebugPlayerData();
			data.parent = this;
			data.id = p.ObjectId;
			fill(p, data);
			CreateButton(panel, data);
			count++;
		}
		DebugOutput(count + what);
	}

	void CreateButton(Transform panel, DebugPlayerData data) {
		GameObject obj = Instantiate(buttonTemplate) as GameObject;
		obj.name = data.name;
		obj.SetActive(true);
		obj.transform.SetParent(panel, false);
		obj.GetComponentInChildren<Text>().text = data.name;
		DebugPlayerButton button = obj.GetComponent<DebugPlayerButton>();
		button.PlayerData = data;
		obj.GetComponent<Button>().onClick.AddListener(button.OnButtonPressLoadCards);
	}

	/// <summary>
	/// Marks the pressed card: its button turns off, the others on.
	/// </summary>
	public void ActivateButton(bool isCard, string id, string name) {
		foreach(DebugPlayerButton button in cardPanel.GetComponentsInChildren<DebugPlayerButton>())
			button.GetComponent<Button>().interactable = button.PlayerData.id != id;
		cardsText.text = "Selected " + name;
	}

	public void DebugOutput(string s) {
		Debug.Log(s);
		outputText.text += s + "\n";
	}
}
