using System;
using System.Collections.Generic;
using Parse;

/// <summary>
/// A quest on the episode map (a "questMap" record on the server): where it sits in the season,
/// its opponents or hidden-object items, difficulty, energy cost and rewards.
/// </summary>
public class SubLocationMeta {
	public string questMapObjectId;
	public int season;
	public int episode;
	public int location;
	public string season_label;
	public string locationName;
	public List<string> opponentMetaIdList;
	public List<string> rewardsList;
	public int rewardGold;
	public int rewardSilver;
	public int rewardXP;
	// match-3: one difficulty per reward already earned; hidden object: [seconds, turns]
	public List<int> battleDifficulty;
	// hidden object only: [scene number, item numbers...]
	public List<int> hiddenObjItems;
	public int energy_req;
	public DateTime episodeUnlockDate;
	public Uri episodeImgURL;

	public void loadFromServerObject(ParseObject p){
		questMapObjectId = p.ObjectId;
		season = ServerData.GetField(p, "season", 0);
		episode = ServerData.GetField(p, "episode", 0);
		location = ServerData.GetField(p, "location", 0);
		season_label = ServerData.GetField(p, "season_label", string.Empty);
		locationName = ServerData.GetField(p, "locationName", string.Empty);
		opponentMetaIdList = ServerData.GetField(p, "opponentMetaIdList", new List<string>());
		rewardsList = ServerData.GetField(p, "rewardsList", new List<string>());
		rewardGold = ServerData.GetField(p, "rewardGold", 0);
		rewardSilver = ServerData.GetField(p, "rewardSilver", 0);
		rewardXP = ServerData.GetField(p, "rewardXP", 0);
		battleDifficulty = ServerData.GetField<List<int>>(p, "battleDifficulty", null);
		hiddenObjItems = ServerData.GetField<List<int>>(p, "hiddenObjItems", null);
		energy_req = ServerData.GetField(p, "energy_req", 0);
		episodeUnlockDate = ServerData.GetField(p, "episodeUnlockDate", DateTime.MinValue);
		string img = ServerData.GetField(p, "episodeImgURL", string.Empty);
		if(img != string.Empty)
			episodeImgURL = new Uri(ServerData.imageBaseUrl + img);
	}
}
