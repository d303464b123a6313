using UnityEngine;
using System.Collections;

public class TwitterUtil : MonoBehaviour {



	public static void PostImageToTwitter (Sprite tweetSprite, string message){

		// Card backs are skipped entirely: nothing is posted and no event logged.
		if (tweetSprite.name != "backcard") {

			byte[] encodedImage = tweetSprite.texture.EncodeToPNG ();

			TwitterSNS.Instance ().PostImage (encodedImage, message);

			Util.LogEvents (Values.al_twitterEvent, null);
			
		}
	}

	public static IEnumerator PostImageFromURL (CardMeta cardMeta, string message){


		string url = cardMeta.url.AbsoluteUri;

		WWW www = new WWW(url);

		// Yielding the WWW suspends the coroutine until the download finishes; unlike
		// PostImageToTwitter, no card-back check is made, and a failed download posts nothing.
		yield return www;

		if (string.IsNullOrEmpty (www.error)) {
			byte[] imgBytes = www.bytes;

			TwitterSNS.Instance ().PostImage (imgBytes, message);

			Util.LogEvents (Values.al_twitterEvent, null);
		}
		www.Dispose ();
	}

	public static void LogOut(){

		TwitterSNS.Instance ().Logout ();

	}
}
