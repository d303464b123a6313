using UnityEngine;
using System;
using System.Collections.Generic;
using Parse;

/// <summary>
/// PvP records of the player on the server: the friends list and the battle history.
/// </summary>
public class PvpServerData {
	public PvpOpponentData pvpOpponentData = new PvpOpponentData();

	/// <summary>
	/// Creates the player's (empty) friends list once the player has a name.
	/// </summary>
	public void CreateFriendsList(){
		ParseObject friends = new ParseObject("friendsList");
		friends["playerId"] = ParseObject.CreateWithoutData("player", ServerData.Instance.my_player.playerObjectId);
		friends["friends"] = new List<string>();
		friends.SaveAsync().ContinueWith(t => {
			if(sUtil.isNotParseError(t))
				Debug.Log("Friends list created");
		});
	}

	/// <summary>
	/// Records the battle just fought against pvpOpponentData.
	/// </summary>
	public void UpdatePVPHistory(bool won){
		ParseObject history = new ParseObject("pvpHistory");
		history["attackerId"] = ParseObject.CreateWithoutData("player", ServerData.Instance.my_player.playerObjectId);
		history["targetId"] = pvpOpponentData.targetObjectId;
		history["targetName"] = pvpOpponentData.targetName;
		history["isNPC"] = pvpOpponentData.isNPC;
		history["attackerWon"] = won;
		history["battleDate"] = ServerData.Instance.GetCurrentServerTime();
		history.SaveAsync();
	}
}
