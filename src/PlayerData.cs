using UnityEngine;
using System;
using System.Collections.Generic;
using Parse;

/// <summary>
/// The player (a "player" record on the server) with their cards, quests, power-ups and daily
/// quests. isValid is false until the player is loaded and while a save is under way.
/// </summary>
public class PlayerData {
	public ParseObject playerPO;
	public bool isValid;

	public string playerObjectId;
	public string username;
	public string canonName;
	public string avatarCardID;
	public string avatarCardMetaID;
	public string developerPayLoadString;

	// Facebook session
	public bool fb_loggedIn;
	public string fb_firstName;
	public string fb_fullName;
	public Sprite fb_ProfilePictureSprite;

	public int level = 1;
	public int xp;
	public int gold;
	public int silver;
	public int energy_current = 5;
	public int energy_max = 5;
	public int bloodPoints_current = 5;
	public int bloodPoints_max = 5;
	public int locks;
	public int consDailyReceived;
	public DateTime lastDailyReward;
	public int purchasedGold;
	public int purchasedSilver;
	public bool paidUser;
	public int pvpLossCount;
	public int pveLossCount;

	// the quest being played
	public int seasonIdx = 1;
	public int episodeIdx;
	public int locationIdx;
	public int subLocationIdx;

	public bool questTutDone;
	public bool pvpTutFirst;
	public bool enhanceTutDone;
	public bool cardStealingTutDone;
	public bool canUseChat = true;
	public bool hasNewCollection;
	public int tutorialMode;
	public readonly int t_pvpAttacked = 1;
	public readonly int t_store = 2;

	public List<int> m3CommonPowerUps = new List<int> { 0, 0, 0, 0 };
	public List<int> m3ElitePowerUps = new List<int> { 0, 0 };
	public List<int> memCommonPowerUps = new List<int> { 0, 0, 0, 0 };
	public List<int> memElitePowerUps = new List<int> { 0, 0 };
	public List<int> commonPowerUps = new List<int>();
	public List<int> elitePowerUps = new List<int>();
	// claimed reward tiers (0..3) of each story season, season 1 first
	public List<int> seasonMiddleRewardClmd = new List<int>();
	public List<int> seasonRewardClaimed = new List<int>();

	public CardDataList myCards = new CardDataList();
	public CardDataList myDeck = new CardDataList();
	public List<CardData> newCards = new List<CardData>();
	public Dictionary<string, PlayerQuestData> questsDict = new Dictionary<string, PlayerQuestData>();
	public ChosenVictimInfo chosenVictim;
	public List<string> chatSubscribedChannels = new List<string>();

	// today's daily quests: ids on the server, the quests, and the progress of each
	public List<string> dailyQuestIds = new List<string>();
	public List<DailyQuestsMeta> dailyQuestMeta = new List<DailyQuestsMeta>();
	public List<int> dailyQuestProgress = new List<int>();
	public DateTime dailyQuestDate;

	// total xp needed for each level, level 1 first
	static int[] xpTable = { 0, 100, 250, 450, 700, 1000, 1350, 1750, 2200, 2700,
		3250, 3850, 4500, 5200, 5950, 6750, 7600, 8500, 9450, 10450 };

	public void loadFromServerObject(ParseObject p){
		playerPO = p;
		playerObjectId = p.ObjectId;
		developerPayLoadString = p.ObjectId;
		username = ServerData.GetField(p, "username", string.Empty);
		canonName = ServerData.GetField(p, "canonName", username);
		avatarCardID = ServerData.GetField<string>(p, "avatarCardID", null);
		avatarCardMetaID = ServerData.GetField<string>(p, "avatarCardMetaID", null);
		level = ServerData.GetField(p, "level", level);
		xp = ServerData.GetField(p, "xp", xp);
		gold = ServerData.GetField(p, "gold", gold);
		silver = ServerData.GetField(p, "silver", silver);
		energy_current = ServerData.GetField(p, "energy_current", energy_current);
		energy_max = ServerData.GetField(p, "energy_max", energy_max);
		bloodPoints_current = ServerData.GetField(p, "bloodPoints_current", bloodPoints_current);
		bloodPoints_max = ServerData.GetField(p, "bloodPoints_max", bloodPoints_max);
		locks = ServerData.GetField(p, "locks", locks);
		consDailyReceived = ServerData.GetField(p, "consDailyReceived", consDailyReceived);
		lastDailyReward = ServerData.GetField(p, "lastDailyReward", lastDailyReward);
		purchasedGold = ServerData.GetField(p, "purchasedGold", purchasedGold);
		purchasedSilver = ServerData.GetField(p, "purchasedSilver", purchasedSilver);
		paidUser = ServerData.GetField(p, "paidUser", paidUser);
		pvpLossCount = ServerData.GetField(p, "pvpLossCount", pvpLossCount);
		pveLossCount = ServerData.GetField(p, "pveLossCount", pveLossCount);
		seasonIdx = ServerData.GetField(p, "seasonIdx", seasonIdx);
		episodeIdx = ServerData.GetField(p, "episodeIdx", episodeIdx);
		locationIdx = ServerData.GetField(p, "locationIdx", locationIdx);
		subLocationIdx = ServerData.GetField(p, "subLocationIdx", subLocationIdx);
		questTutDone = ServerData.GetField(p, "questTutDone", questTutDone);
		pvpTutFirst = ServerData.GetField(p, "pvpTutFirst", pvpTutFirst);
		enhanceTutDone = ServerData.GetField(p, "enhanceTutDone", enhanceTutDone);
		cardStealingTutDone = ServerData.GetField(p, "cardStealingTutDone", cardStealingTutDone);
		canUseChat = ServerData.GetField(p, "canUseChat", canUseChat);
		tutorialMode = ServerData.GetField(p, "tutorialMode", tutorialMode);
		m3CommonPowerUps = ServerData.GetField(p, "m3CommonPowerUps", m3CommonPowerUps);
		m3ElitePowerUps = ServerData.GetField(p, "m3ElitePowerUps", m3ElitePowerUps);
		memCommonPowerUps = ServerData.GetField(p, "memCommonPowerUps", memCommonPowerUps);
		memElitePowerUps = ServerData.GetField(p, "memElitePowerUps", memElitePowerUps);
		commonPowerUps = ServerData.GetField(p, "commonPowerUps", commonPowerUps);
		elitePowerUps = ServerData.GetField(p, "elitePowerUps", elitePowerUps);
		seasonMiddleRewardClmd = ServerData.GetField(p, "seasonMiddleRewardClmd", seasonMiddleRewardClmd);
		seasonRewardClaimed = ServerData.GetField(p, "seasonRewardClaimed", seasonRewardClaimed);
		dailyQuestIds = ServerData.GetField(p, "dailyQuests", dailyQuestIds);
		dailyQuestProgress = ServerData.GetField(p, "dailyQuestProgress", dailyQuestProgress);
		dailyQuestDate = ServerData.GetField(p, "dailyQuestDate", dailyQuestDate);
	}

	/// <summary>
	/// Writes the player to the server; isValid is false until the save is done.
	/// </summary>
	public void savePlayer(){
		ParseObject p = playerPO;
		p["username"] = username;
		p["canonName"] = canonName;
		if(avatarCardID != null) p["avatarCardID"] = avatarCardID;
		if(avatarCardMetaID != null) p["avatarCardMetaID"] = avatarCardMetaID;
		p["level"] = level;
		p["xp"] = xp;
		p["gold"] = gold;
		p["silver"] = silver;
		p["energy_current"] = energy_current;
		p["energy_max"] = energy_max;
		p["bloodPoints_current"] = bloodPoints_current;
		p["bloodPoints_max"] = bloodPoints_max;
		p["locks"] = locks;
		p["consDailyReceived"] = consDailyReceived;
		p["lastDailyReward"] = lastDailyReward;
		p["purchasedGold"] = purchasedGold;
		p["purchasedSilver"] = purchasedSilver;
		p["paidUser"] = paidUser;
		p["pvpLossCount"] = pvpLossCount;
		p["pveLossCount"] = pveLossCount;
		p["seasonIdx"] = seasonIdx;
		p["episodeIdx"] = episodeIdx;
		p["locationIdx"] = locationIdx;
		p["subLocationIdx"] = subLocationIdx;
		p["questTutDone"] = questTutDone;
		p["pvpTutFirst"] = pvpTutFirst;
		p["enhanceTutDone"] = enhanceTutDone;
		p["cardStealingTutDone"] = cardStealingTutDone;
		p["canUseChat"] = canUseChat;
		p["tutorialMode"] = tutorialMode;
		p["m3CommonPowerUps"] = m3CommonPowerUps;
		p["m3ElitePowerUps"] = m3ElitePowerUps;
		p["memCommonPowerUps"] = memCommonPowerUps;
		p["memElitePowerUps"] = memElitePowerUps;
		p["commonPowerUps"] = commonPowerUps;
		p["elitePowerUps"] = elitePowerUps;
		p["seasonMiddleRewardClmd"] = seasonMiddleRewardClmd;
		p["seasonRewardClaimed"] = seasonRewardClaimed;
		p["dailyQuests"] = dailyQuestIds;
		p["dailyQuestProgress"] = dailyQuestProgress;
		p["dailyQuestDate"] = dailyQuestDate;
		isValid = false;
		p.SaveAsync().ContinueWith(t => {
			sUtil.isNotParseError(t);
			isValid = true;
		});
	}

	public void AddGold(int amount){
		gold += amount;
		savePlayer();
	}

	public void AddSilver(int amount){
		silver += amount;
		savePlayer();
	}

	/// <summary>
	/// Adds xp and raises the level as far as xpTable allows; true when the level went up.
	/// </summary>
	public bool addXPAndCheckLevelup(int amount){
		xp += amount;
		bool leveledUp = false;
		while(level < xpTable.Length && xp >= xpTable[level]){
			level++;
			leveledUp = true;
		}
		return leveledUp;
	}

	public void SubtractEnergy(int amount){
		energy_current -= amount;
	}

	public void SubtractCommonPowerups(int type, int amount, Values.miniGameType game){
		List<int> powerUps = game == Values.miniGameType.match3 ? m3CommonPowerUps : memCommonPowerUps;
		powerUps[type] = Math.Max(0, powerUps[type] - amount);
		savePlayer();
	}

	public void SubtractElitePowerups(int type, int amount, Values.miniGameType game){
		List<int> powerUps = game == Values.miniGameType.match3 ? m3ElitePowerUps : memElitePowerUps;
		powerUps[type] = Math.Max(0, powerUps[type] - amount);
		savePlayer();
	}

	public int getTutorialState(){
		return tutorialMode;
	}

	public void setTutorialState(int state){
		tutorialMode = state;
	}

	public int GetCardTotal(){
		return myCards.Count + myDeck.Count;
	}

	public CardData getAvatar(){
		if(avatarCardID == null)
			return null;
		CardData avatar = myDeck.getCardbyID(avatarCardID);
		return avatar != null ? avatar : myCards.getCardbyID(avatarCardID);
	}

	/// <summary>
	/// Gives the player a new card of the meta; it joins myCards once saved.
	/// </summary>
	public CardData initPlayerCard(CardMeta meta){
		CardData card = new CardData();
		card.cardMeta = meta;
		card.cardMetaId = meta.objectID;
		card.defense = meta.defense;
		newCards.Add(card);
		card.saveToServerObject(myCards);
		return card;
	}

	/// <summary>
	/// Gives the player a new card of the meta straight into the deck (joins myDeck once saved).
	/// </summary>
	public CardData initPlayerCardToDeck(CardMeta meta){
		CardData card = new CardData();
		card.cardMeta = meta;
		card.cardMetaId = meta.objectID;
		card.defense = meta.defense;
		card.inDeck = true;
		card.saveToServerObject(myDeck);
		return card;
	}

	/// <summary>
	/// Makes sure the quest has a record before it is played.
	/// </summary>
	public void saveOrCreatePlayerQuestDataOnStart(string questMapObjectId){
		PlayerQuestData quest;
		if(!questsDict.TryGetValue(questMapObjectId, out quest)){
			quest = new PlayerQuestData();
			questsDict.Add(questMapObjectId, quest);
		}
		quest.saveOrCreateServerObject(questMapObjectId);
	}

	/// <summary>
	/// Reward tier rewardType (1..3) of a season is earned when every quest of the season (of its
	/// first half for the middle reward) was won with at least rewardType stars. Returns 1 (middle)
	/// or 2 (end of season) when it is earned, else 0.
	/// </summary>
	public int isSeasonRewardsComplete(ServerData srvr, int seasonIdx, int rewardType, bool middle){
		SeasonMeta season;
		if(!srvr.seasonsDict.TryGetValue(seasonIdx, out season))
			return 0;
		int episodes = middle ? season.myEpisodes.Count / 2 : season.myEpisodes.Count;
		if(episodes == 0)
			return 0;
		for(int i = 0; i < episodes; i++){
			foreach(LocationMeta location in season.myEpisodes[i].locationsList){
				foreach(SubLocationMeta sub in location.subLocations){
					PlayerQuestData quest;
					if(!questsDict.TryGetValue(sub.questMapObjectId, out quest) || quest.numWins == 0 || quest.numStars < rewardType)
						return 0;
				}
			}
		}
		return middle ? 1 : 2;
	}

	/// <summary>
	/// True when a card collection opens at the player's (new) level.
	/// </summary>
	public bool CheckNewCollections(){
		return ServerData.Instance.collectionsList.Exists(c => c.unlockLevel == level);
	}

	public void CheckAndUpdateDailyQuest(int questType, int amount = 1){
		for(int i = 0; i < dailyQuestMeta.Count; i++){
			if(dailyQuestMeta[i].questType == questType)
				dailyQuestProgress[i] = Mathf.Min(dailyQuestProgress[i] + amount, dailyQuestMeta[i].amountCompleted);
		}
	}

	public void ClearDailyQuests(){
		dailyQuestIds.Clear();
		dailyQuestMeta.Clear();
		dailyQuestProgress.Clear();
	}

	/// <summary>
	/// Takes a claimed quest out of today's list; returns its slot, where a replacement goes.
	/// </summary>
	public int RemoveDailyQuest(DailyQuestsMeta quest){
		int index = dailyQuestMeta.IndexOf(quest);
		if(index >= 0){
			dailyQuestIds.RemoveAt(index);
			dailyQuestMeta.RemoveAt(index);
			dailyQuestProgress.RemoveAt(index);
		}
		return index;
	}
}
