using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Store screen tabs. Also holds the pack being bought (purchasedStoreData), which uniBillData
/// reads when the billing result comes, and the power-up sprites other screens show.
/// </summary>
public class Store_Canvas : MonoBehaviour {

	public static StoreData purchasedStoreData;

	public List<Button> tabButtons = new List<Button>();
	public List<GameObject> tabPanels = new List<GameObject>();

	static string[] commonPowerUpSprites = { "shuffle", "hammer", "bomb", "switch" };
	static string[] elitePowerUpSprites = { "heal", "damage" };

	void Start () {
		OnButtonPressTab(tabButtons[Values.currStoreTab]);
	}

	public void OnButtonPressTab(Button tab) {
		Values.currStoreTab = tabButtons.IndexOf(tab);
		for(int i = 0; i < tabButtons.Count; i++)
		{
			tabButtons[i].interactable = i != Values.currStoreTab;
			tabPanels[i].SetActive(i == Values.currStoreTab);
		}
	}

	/// <summary>
	/// Starts the purchase of the pack with the player's developer payload; the receipt has to
	/// carry the same payload for uniBillData to give the pack.
	/// </summary>
	public static void BeginUnibill(PurchasableItem item, StoreData data) {
		purchasedStoreData = data;
		Unibiller.initiatePurchase(item, ServerData.Instance.my_player.developerPayLoadString);
	}

	/// <summary>
	/// Sprite of the match-3 power-up at index (indexes past the list take its last one), or of
	/// the memory game's power-up when isMemory.
	/// </summary>
	public static Sprite PowerUpSprite(bool isElite, int index, bool isMemory) {
		string[] names = isElite ? elitePowerUpSprites : commonPowerUpSprites;
		string name = names[Mathf.Min(index, names.Length - 1)];
		return Resources.Load<Sprite>("Sprites/PowerUp/" + (isMemory ? "memory_" : "") + name);
	}
}
