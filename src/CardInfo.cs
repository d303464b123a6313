using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card slot of a collection row; a slot without a card is left empty.
/// </summary>
public class CardInfo : MonoBehaviour {

	// data is the player's card of that meta (shown at its stage), null when the player has none
	public void InitCard(CardMeta meta, CardData data) {
		Image image = GetComponent<Image>();
		if(meta == null)
		{
			image.sprite = null;
			image.color = Color.clear;
			return;
		}
		image.color = Color.white;
		meta.loadImageToSprite(null, image, data != null ? data.stage - 1 : 0);
	}
}
