using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// A reward card of a card pack, shown face down until flipped. Its Image shows the back; the
/// hidden cardRewardImage holds the card's own image, swapped in halfway through the flip.
/// </summary>
public class Store_Card : MonoBehaviour {

	public Image cardRewardImage;
	public bool isFlipped;

	ChooseAvatar chooseAvatar;

	// chooseAvatar is null when the card belongs to a CardPackPanel
	public void Init(CardMeta meta, ChooseAvatar chooseAvatar) {
		this.chooseAvatar = chooseAvatar;
		isFlipped = false;
		gameObject.SetActive(true);
		GetComponent<Image>().overrideSprite = null;
		meta.loadImageToSprite(null, cardRewardImage);
	}

	public void OnButtonPressCard() {
		if(!isFlipped)
			StartCoroutine(FlipCard());
	}

	/// <summary>
	/// Turns the card edge-on, swaps in its image and turns it back, then tells the screen that
	/// one more card is face up. A card already face up is left as it is.
	/// </summary>
	public IEnumerator FlipCard() {
		if(isFlipped)
			yield break;
		isFlipped = true;

		RectTransform rect = GetComponent<RectTransform>();
		for(float angle = 0f; angle <= 90f; angle += 10f)
		{
			rect.localEulerAngles = new Vector3(0, angle, 0);
			yield return null;
		}
		GetComponent<Image>().overrideSprite = cardRewardImage.sprite;
		for(float angle = 90f; angle >= 0f; angle -= 10f)
		{
			rect.localEulerAngles = new Vector3(0, angle, 0);
			yield return null;
		}

		if(chooseAvatar != null)
			chooseAvatar.ChangeRevealButton();
		else
			GetComponentInParent<CardPackPanel>().CheckRevealButton();
	}
}
