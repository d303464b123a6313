using UnityEngine;
using System;
using System.Collections.Generic;
using Parse;

/// <summary>
/// The store's packs (the "store" records on the server), the purchase history, and the cards a
/// bought card pack gives.
/// </summary>
public class StoreServer {
	public List<StoreData> storeData = new List<StoreData>();
	public List<string> cardPackRewardIds = new List<string>();
	public bool hasCardPackRewards;

	public void LoadStoreData(IEnumerable<ParseObject> packs){
		storeData.Clear();
		foreach(ParseObject p in packs){
			StoreData d = new StoreData();
			d.objectId = p.ObjectId;
			d.type = d.storeType = (storePackType)Enum.Parse(typeof(storePackType), ServerData.GetField(p, "type", "generic"));
			d.packId = ServerData.GetField(p, "packId", string.Empty);
			d.packName = ServerData.GetField(p, "packName", string.Empty);
			d.packDesc = ServerData.GetField(p, "packDesc", string.Empty);
			d.price = ServerData.GetField(p, "price", 0f);
			d.onSale = ServerData.GetField(p, "onSale", false);
			d.saleDesc = ServerData.GetField(p, "saleDesc", string.Empty);
			d.saleItemValue = ServerData.GetField(p, "saleItemValue", 0);
			d.itemValue = ServerData.GetField(p, "itemValue", 0);
			d.commonPowerUps = ServerData.GetField(p, "commonPowerUps", 0);
			d.elitePowerUps = ServerData.GetField(p, "elitePowerUps", 0);
			d.locksInCardPack = ServerData.GetField(p, "locksInCardPack", 0);
			d.cardIds = ServerData.GetField(p, "cardIds", new List<string>());
			d.bundleName = ServerData.GetField(p, "bundleName", d.packName);
			d.extraCardPackId = ServerData.GetField(p, "extraCardPackId", string.Empty);
			storeData.Add(d);
		}
	}

	/// <summary>
	/// Records a store event for the player: purchased is true when the store took the payment.
	/// </summary>
	public void SavePurchaseHistory(bool purchased, string packId, string description, string error, string receipt){
		ParseObject record = new ParseObject("purchaseHistory");
		record["playerId"] = ParseObject.CreateWithoutData("player", ServerData.Instance.my_player.playerObjectId);
		record["purchased"] = purchased;
		record["packId"] = packId;
		record["description"] = description;
		record["error"] = error;
		record["receipt"] = receipt;
		record.SaveAsync().ContinueWith(t => sUtil.isNotParseError(t));
	}

	/// <summary>
	/// The cards of the pack (packId or objectId) as the server's store record lists them; sets
	/// hasCardPackRewards when cardPackRewardIds is ready.
	/// </summary>
	public void GetCardPackRewards(string packId, string playerId){
		cardPackRewardIds = new List<string>(storeData.Find(d => d.packId == packId || d.objectId == packId).cardIds);
		hasCardPackRewards = true;
	}
}
