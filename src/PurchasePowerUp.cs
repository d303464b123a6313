using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offer shown when a power-up has run out: the store pack to buy, its price and the gold the
/// player owns (kept up to date by uniBillData when gold is bought).
/// </summary>
public class PurchasePowerUp : MonoBehaviour {

	public Text messageText;
	public Text priceText;
	public Text totalGoldOwned;

	StoreData storeData;

	public void Init(StoreData data, string powerUpName, bool isElite) {
		storeData = data;
		string kind = isElite ? "elite power-ups" : "power-ups";
		if(powerUpName != null)
			kind = powerUpName;
		messageText.text = "You are out of " + kind + "!\nBuy " + data.packName + "?";
		priceText.text = "$" + data.price;
		totalGoldOwned.text = ServerData.Instance.my_player.gold.ToString();
	}

	public void OnButtonPressBuy() {
		foreach(PurchasableItem item in uniBillData.Instance.unibillItems)
		{
			if(item.Id == storeData.packId)
			{
				Store_Canvas.BeginUnibill(item, storeData);
				return;
			}
		}
	}

	public void OnButtonPressClose() {
		gameObject.SetActive(false);
	}
}
