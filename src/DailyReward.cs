using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Daily reward screen opened by HomeScreenManager.OpenDailyReward: the day's gold and silver,
/// growing with the consecutive days received, and a card on the days of
/// Values.dailyRewardCardDays.
/// </summary>
public class DailyReward : MonoBehaviour {

	// set when the screen was opened from the daily quest panel, which reopens after the claim
	public static bool claimedFromDailyQuest;

	public Text goldText;
	public Text silverText;
	public Image cardImage;

	int gold;
	int silver;
	string rewardCardId;

	void Start () {
		ServerData srvr = ServerData.Instance;
		int days = srvr.my_player.consDailyReceived;
		// same amounts as the daily reward row of the daily quest panel
		gold = Values.dailyGold + (days * (int)(Values.dailyGold * Values.dailyRate));
		silver = Values.dailySilver + (days * (int)(Values.dailySilver * Values.dailyRate));
		goldText.text = gold.ToString();
		silverText.text = silver.ToString();

		if(days == Values.dailyRewardCardDays[0] || days == Values.dailyRewardCardDays[1])
		{
			List<string> commonIds = new List<string>();
			foreach(KeyValuePair<string, CardMeta> meta in srvr.cardsMetaList)
			{
				if(meta.Value.rarity <= Values.rarityCommon)
					commonIds.Add(meta.Key);
			}
			rewardCardId = commonIds[Random.Range(0, commonIds.Count)];
			srvr.cardsMetaList[rewardCardId].loadImageToSprite(null, cardImage);
		}
		else
		{
			cardImage.gameObject.SetActive(false);
		}
	}

	public void OnButtonPressClaim() {
		PlayerData player = ServerData.Instance.my_player;
		HomeScreenManager homeScreen = FindObjectOfType(typeof(HomeScreenManager)) as HomeScreenManager;

		player.consDailyReceived++;
		player.lastDailyReward = ServerData.Instance.GetCurrentServerTime();
		if(rewardCardId == null)
		{
			player.gold += gold;
			player.silver += silver;
			homeScreen.topBar.ChangeGold();
			homeScreen.topBar.ChangeSilver();
			player.savePlayer();
		}
		else
		{
			// the reward window adds the currencies and the card, and saves the player
			homeScreen.CreateRewardWindow(silver, gold, 0, rewardCardId: rewardCardId);
		}

		if(claimedFromDailyQuest)
		{
			claimedFromDailyQuest = false;
			homeScreen.CheckDailyQuest();
		}
		Destroy(gameObject);
	}
}
