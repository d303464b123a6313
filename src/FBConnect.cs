using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook;

/// <summary>
/// Facebook sign-in for the player (name and profile picture) and the post about a new avatar.
/// </summary>
public class FBConnect {

	public void init(){
		FB.Init(delegate {
			FB.Login("public_profile", OnLogin);
		});
	}

	void OnLogin(bool loggedIn){
		if(!loggedIn){
			Debug.Log("Facebook login cancelled or failed");
			return;
		}
		FB.API("me", delegate(IDictionary<string, object> result) {
			if(result.ContainsKey("error")){
				Debug.Log("Facebook: " + result["error"]);
				return;
			}
			ServerData srvr = ServerData.Instance;
			PlayerData player = srvr.my_player;
			player.fb_firstName = result["first_name"] as string;
			player.fb_fullName = result["name"] as string;
			player.fb_loggedIn = true;
			// the profile picture is served from the image folder as fb_<user id>.png
			srvr.StartCoroutine(srvr.DownloadSprite(new Uri(ServerData.imageBaseUrl + "fb_" + FB.UserId + ".png"),
				delegate(Sprite picture) { player.fb_ProfilePictureSprite = picture; }));
		});
	}

	public void Brag_NewAvatar(){
		PlayerData player = ServerData.Instance.my_player;
		CardMeta avatar;
		if(player.avatarCardMetaID == null || !ServerData.Instance.cardsMetaList.TryGetValue(player.avatarCardMetaID, out avatar))
			return;
		FB.Feed(string.Empty, avatar.name, player.username + " has chosen " + avatar.name + " as avatar", avatar.desc,
			delegate(bool posted) { Debug.Log("Facebook post " + (posted ? "done" : "failed")); });
	}
}
