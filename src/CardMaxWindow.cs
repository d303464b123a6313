using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "Too many cards" window of the top bar, opened when the player holds more cards than
/// Values.maximumInventory.
/// </summary>
public class CardMaxWindow : MonoBehaviour {

	public Text messageText;

	public void init() {
		gameObject.SetActive(true);
		messageText.text = "You have " + ServerData.Instance.my_player.GetCardTotal() + " cards, more than the " + Values.maximumInventory
			+ " you can hold. Sell or use some of them in MY CARDS.";
	}

	public void OnButtonPressMyCards() {
		gameObject.SetActive(false);
		Util.loadScene(Values.scenes[Values.scn_deckBuilder]);
	}

	public void OnButtonPressClose() {
		gameObject.SetActive(false);
	}
}
