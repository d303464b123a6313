using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Parse;

/// <summary>
/// A card definition (a "cardMeta" record on the server). A card has one image per stage; each is
/// downloaded once and then kept in sprites.
/// </summary>
public class CardMeta {
	public string objectID;
	public string name;
	public string desc;
	public int type;			// cardType
	public int rarity;
	public int symbolType;		// 1-based index into Values.symbolNames
	public int defense;			// a new card's defense
	public bool isStartingCharacter;
	public bool starterCard;	// given to a new player
	public List<string> imageNames;
	public Uri url;				// the first stage's image
	public Sprite[] sprites;

	public void loadFromServerObject(ParseObject p){
		objectID = p.ObjectId;
		name = ServerData.GetField(p, "name", "Unknown");
		desc = ServerData.GetField(p, "desc", string.Empty);
		type = ServerData.GetField(p, "type", (int)cardType.character);
		rarity = ServerData.GetField(p, "rarity", 1);
		symbolType = ServerData.GetField(p, "symbolType", 1);
		defense = ServerData.GetField(p, "defense", 40);
		isStartingCharacter = ServerData.GetField(p, "isStartingCharacter", false);
		starterCard = ServerData.GetField(p, "starterCard", false);
		imageNames = ServerData.GetField(p, "images", new List<string>());
		url = imageUri(0);
		sprites = new Sprite[imageNames.Count];
	}

	Uri imageUri(int index){
		return new Uri(ServerData.imageBaseUrl + imageNames[index]);
	}

	/// <summary>
	/// Shows the image of the given stage (0-based; stages past the last image show the last) on
	/// whichever target is given, and counts it in Values.totalImageLoaded once it is there.
	/// </summary>
	public void loadImageToSprite(SpriteRenderer sr, Image img, int index = 0){
		index = Math.Max(0, Math.Min(index, sprites.Length - 1));
		if(sprites[index] != null){
			ServerData.SetSprite(sprites[index], sr, img);
			Values.totalImageLoaded++;
			return;
		}
		ServerData srvr = ServerData.Instance;
		srvr.StartCoroutine(srvr.DownloadSprite(imageUri(index), delegate(Sprite s) {
			sprites[index] = s;
			ServerData.SetSprite(s, sr, img);
			Values.totalImageLoaded++;
		}));
	}
}
