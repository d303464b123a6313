using System;
using System.Collections.Generic;
using Parse;

/// <summary>
/// A card collection (a "card_collection" record on the server): the cards to collect, the reward
/// card and currencies for completing it, when it unlocks and, if limited, when it ends.
/// </summary>
public class CollectionsMeta {
	public string objectID;
	public string name;
	public string[] cards;
	public string rewardCard;
	public int rewardGold;
	public int rewardSilver;
	public int unlockLevel;
	public int unlockSeason;
	public bool isLimited;
	public DateTime expiredAt;
	public float collectedPercentage;

	public void loadFromServerObject(ParseObject p){
		objectID = p.ObjectId;
		name = ServerData.GetField(p, "name", string.Empty);
		cards = ServerData.GetField(p, "cards", new List<string>()).ToArray();
		if(p.ContainsKey("rewardCard"))
			rewardCard = sUtil.getParsePointerId(p, "rewardCard");
		rewardGold = ServerData.GetField(p, "rewardGold", 0);
		rewardSilver = ServerData.GetField(p, "rewardSilver", 0);
		unlockLevel = ServerData.GetField(p, "unlockLevel", 0);
		unlockSeason = ServerData.GetField(p, "unlockSeason", 0);
		isLimited = ServerData.GetField(p, "isLimited", false);
		expiredAt = ServerData.GetField(p, "expiredAt", DateTime.MinValue);
	}
}
