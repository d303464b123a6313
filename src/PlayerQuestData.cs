using System.Collections.Generic;
using Parse;

/// <summary>
/// The player's record of one quest (a "playerQuest" record on the server): wins, losses, best
/// star count and the rewards already given, in order.
/// </summary>
public class PlayerQuestData {
	public ParseObject questPO;
	public int numWins;
	public int numLoses;
	public int numStars;
	public List<string> rewardsArray = new List<string>();

	public void loadFromServerObject(ParseObject p){
		questPO = p;
		numWins = ServerData.GetField(p, "numWins", 0);
		numLoses = ServerData.GetField(p, "numLoses", 0);
		numStars = ServerData.GetField(p, "numStars", 0);
		rewardsArray = ServerData.GetField(p, "rewardsArray", new List<string>());
	}

	public void saveOrCreateServerObject(string questMapObjectId){
		if(questPO == null){
			questPO = new ParseObject("playerQuest");
			questPO["playerId"] = ParseObject.CreateWithoutData("player", ServerData.Instance.my_player.playerObjectId);
			questPO["questMapId"] = ParseObject.CreateWithoutData("questMap", questMapObjectId);
		}
		questPO["numWins"] = numWins;
		questPO["numLoses"] = numLoses;
		questPO["numStars"] = numStars;
		questPO["rewardsArray"] = rewardsArray;
		questPO.SaveAsync().ContinueWith(t => sUtil.isNotParseError(t));
	}
}
