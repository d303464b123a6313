using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Enhancement screen: the player's avatar card is enhanced by sacrificing one of the cards
/// outside the deck, listed in enhanceCardPanel. Hands the card tap and ENHANCE on to the
/// tutorial on the same object, which it starts for a player who has not done it.
/// </summary>
public class EnhancementManager : MonoBehaviour {

	public GameObject enhanceCardPanel;
	public Button enhanceCardInfo;
	public Button enhanceButton;
	// inactive card button cloned into enhanceCardPanel for each card
	public GameObject cardTemplate;

	EnhancementTutorial tutorial;
	CardData mainCard;
	CardData sacrifice;
	GameObject sacrificeObj;
	bool tutorialChecked;

	void Start () {
		tutorial = GetComponent<EnhancementTutorial>();
		ServerData srvr = ServerData.Instance;
		mainCard = srvr.my_player.getAvatar();
		srvr.cardsMetaList[mainCard.cardMetaId].loadImageToSprite(null, enhanceCardInfo.image);
		enhanceButton.interactable = false;

		foreach(KeyValuePair<string, CardData> entry in srvr.my_player.myCards)
		{
			CardData card = entry.Value;
			GameObject cardObj = Instantiate(cardTemplate) as GameObject;
			cardObj.SetActive(true);
			cardObj.transform.SetParent(enhanceCardPanel.transform, false);
			srvr.cardsMetaList[card.cardMetaId].loadImageToSprite(null, cardObj.GetComponent<Image>());
			cardObj.GetComponent<Button>().onClick.AddListener(() => OnCardPressed(card, cardObj));
		}
	}

	void Update () {
		// after every Start, so the tutorial has found this manager
		if(!tutorialChecked)
		{
			tutorialChecked = true;
			if(!ServerData.Instance.my_player.enhanceTutDone)
				tutorial.ShowBeginTutorial();
		}
	}

	void OnCardPressed(CardData card, GameObject cardObj) {
		sacrifice = card;
		sacrificeObj = cardObj;
		enhanceButton.interactable = true;
		if(tutorial.chooseCardShown && !tutorial.enhanceShown)
			tutorial.NextTutorial();
	}

	public void OnButtonPressEnhance() {
		PlayerData player = ServerData.Instance.my_player;
		if(sacrifice == null || player.silver < Values.enhanceCost)
			return;

		player.silver -= Values.enhanceCost;
		tutorial.topBar.ChangeSilver();
		player.myCards.deleteCard(sacrifice);
		Destroy(sacrificeObj);
		sacrifice = null;
		enhanceButton.interactable = false;

		mainCard.level++;
		mainCard.saveToServerObject(player.myDeck);
		player.CheckAndUpdateDailyQuest(Values.dq_enhance);
		player.savePlayer();

		if(tutorial.enhanceShown && !tutorial.doneShown)
		{
			tutorial.arrow.gameObject.SetActive(false);
			tutorial.ShowTutorialDone();
		}
	}
}
