using UnityEngine;
using Parse;

/// <summary>
/// A card owned by a player (a "playerCard" record on the server). isValid is false while the card
/// is being saved; a new card gets its cardDataObjectId, and joins its list, when the save is done.
/// </summary>
public class CardData {
	public ParseObject cardPO;
	public string cardDataObjectId;
	public string cardMetaId;
	public CardMeta cardMeta;
	public int stage = 1;
	public int level = 1;
	public int defense;
	public bool inDeck;
	public bool isValid;

	public void loadFromServerObject(ParseObject p){
		cardPO = p;
		cardDataObjectId = p.ObjectId;
		cardMetaId = sUtil.getParsePointerId(p, "cardMetaId");
		ServerData.Instance.cardsMetaList.TryGetValue(cardMetaId, out cardMeta);
		stage = ServerData.GetField(p, "stage", 1);
		level = ServerData.GetField(p, "level", 1);
		defense = ServerData.GetField(p, "defense", cardMeta != null ? cardMeta.defense : 0);
		inDeck = ServerData.GetField(p, "inDeck", false);
		isValid = true;
	}

	/// <summary>
	/// Saves the card as the player's; once saved it is added to list (the player's cards or deck).
	/// </summary>
	public void saveToServerObject(CardDataList list){
		if(cardPO == null)
			cardPO = new ParseObject("playerCard");
		cardPO["playerId"] = ParseObject.CreateWithoutData("player", ServerData.Instance.my_player.playerObjectId);
		cardPO["cardMetaId"] = ParseObject.CreateWithoutData("cardMeta", cardMetaId);
		cardPO["stage"] = stage;
		cardPO["level"] = level;
		cardPO["defense"] = defense;
		cardPO["inDeck"] = inDeck;
		isValid = false;
		cardPO.SaveAsync().ContinueWith(t => {
			if(sUtil.isNotParseError(t)){
				cardDataObjectId = cardPO.ObjectId;
				list.addCard(this);
				isValid = true;
			}
		});
	}

	public void deleteFromServer(){
		if(cardPO != null)
			cardPO.DeleteAsync().ContinueWith(t => sUtil.isNotParseError(t));
	}
}
