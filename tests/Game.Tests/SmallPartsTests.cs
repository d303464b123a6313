/*
 * Runs the evolve and debug scenes and small helpers through the host: the timing of the evolve
 * animation and the title arrows, the debug list loading a player's stored cards, and image
 * posting to Twitter with its analytics event. The Twitter and analytics objects record calls and
 * image bytes in lists, which the last test clears before it posts.
 */
using System;
using System.IO;
using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The evolve animation, the title arrows, the debug player list and Twitter sharing.</summary>
	public class SmallPartsTests
	{
		[Fact]
		public void EvolveCardsWaitTwoSecondsThenMeetAndTheEvolvedCardShows()
		{
			// At 1.9 seconds the cards are still at their start positions of -3 and 3; a second
			// later they have met and been replaced.
			var run = new PlayRun("evolve").Do("wait 1.9");
			Assert.Equal(-3f, GameObject.Find("cardLeft").transform.position.x);
			Assert.Equal(3f, GameObject.Find("cardRight").transform.position.x);
			Assert.Null(GameObject.Find("evolvedCard"));
			run.Do("wait 1");
			Assert.Null(GameObject.Find("cardLeft"));
			Assert.Null(GameObject.Find("cardRight"));
			Assert.NotNull(GameObject.Find("evolvedCard"));
		}

		[Fact]
		public void TitleArrowsMoveHalfAUnitOutwardThenSnapBack()
		{
			var run = new PlayRun("evolve").Do("frames 50");
			Transform left = GameObject.Find("titleArrowLeft").transform, right = GameObject.Find("titleArrowRight").transform;
			// Arrow positions scale with the camera aspect against 4:3; on a 4:3 screen the ratio
			// is 1 and the rest positions are -4 and 4.
			float ratio = Camera.main.aspect / (4f / 3f);
			// At frame 50 each arrow sits 0.25 outside its rest position; by frame 102 it is back
			// within 0.02 of rest.
			Assert.Equal(-4f * ratio - 0.25f, left.position.x, 3);
			Assert.Equal(4f * ratio + 0.25f, right.position.x, 3);
			run.Do("frames 52");
			Assert.InRange(left.position.x, -4f * ratio - 0.02f, -4f * ratio);
			Assert.InRange(right.position.x, 4f * ratio, 4f * ratio + 0.02f);
		}

		[Fact]
		public void DebugListLoadsThePressedPlayersCardsAndSelectsOne()
		{
			var run = new PlayRun("debug").Do("frames 2", "press Rowan", "frames 2", "press \"Rune Blade\"");
			var loader = (DebugPlayerLoader)UnityEngine.Object.FindObjectOfType(typeof(DebugPlayerLoader));
			var cards = loader.cardPanel.GetComponentsInChildren<DebugPlayerButton>();
			// The fixture player's stored cards, compared with the buttons by id.
			var stored = ParseStore.All("playerCard").Where(c => c.Get<ParseObject>("playerId").ObjectId == "plRowan");
			Assert.Equal(stored.Select(c => c.ObjectId).OrderBy(i => i), cards.Select(b => b.PlayerData.id).OrderBy(i => i));
			Assert.Equal("plRowan", PlayerPrefs.GetString("playerObjectId"));
			Assert.Equal("Selected Rune Blade", loader.cardsText.text);
			// The selected card's button is disabled and every other one is pressable.
			Assert.All(cards, b => Assert.Equal(b.name != "Rune Blade", b.GetComponent<Button>().interactable));
			Assert.Equal("1 players\nLoading cards for player plRowan Rowan\n10 cards of Rowan\nSelected player card Rune Blade pc03\n",
				loader.outputText.text);
		}

		[Fact]
		public void CardImageIsPostedAsPngWithTheMessageAndACardBackIsNot()
		{
			var twitter = TwitterSNS.Instance();
			twitter.Calls.Clear();
			twitter.Images.Clear();
			new PlayRun("evolve").Do("frames 1");
			var tex = new Texture2D(3, 2);
			// The index bits give each of the 3 by 2 pixels a distinct colour, so a wrong encoding
			// shows up in the pixel compare.
			tex.SetPixels(Enumerable.Range(0, 6).Select(i => new Color(i & 1, (i >> 1) & 1, i >> 2, 1f)).ToArray());
			var sprite = Sprite.Create(tex, new Rect(0, 0, 3, 2), new Vector2(0.5f, 0.5f), 100f);
			sprite.name = "cards/ember1";
			var util = new GameObject("twitterButton").AddComponent<TwitterUtil>();
			Amplitude.Instance.Calls.Clear();
			EngineHost.Run(() =>
			{
				TwitterUtil.PostImageToTwitter(sprite, "My new card!");
				// The card back is posted too, but only one call may be recorded.
				TwitterUtil.PostImageToTwitter(Resources.Load<Sprite>("backcard"), "A card back");
			});
			Assert.Single(twitter.Calls);
			Assert.EndsWith("bytes: My new card!", twitter.Calls[0]);
			var posted = new Texture2D(1, 1);
			// Decoding the posted bytes and comparing pixels shows the sprite was encoded as PNG.
			Assert.True(posted.LoadImage(twitter.Images[0]));
			Assert.Equal(tex.GetPixels(), posted.GetPixels());
			Assert.Equal(new[] { "logEvent Twitter {}" }, Amplitude.Instance.Calls);

			// from the card's image address: the downloaded bytes are posted as they are
			string file = Path.Combine(Path.GetTempPath(), "twitter-test-card.png");
			byte[] image = new Texture2D(2, 2).EncodeToPNG();
			File.WriteAllBytes(file, image);
			var meta = ServerData.Instance.cardsMetaList["cmEmber"];
			// Points the card's image address at a temporary PNG file so the download reads its
			// bytes.
			meta.url = new Uri(file);
			EngineHost.Run(() => util.StartCoroutine(TwitterUtil.PostImageFromURL(meta, "From the server")));
			EngineHost.RunFrames(1);
			// The file is deleted right after the frame that read it, before any assert can fail.
			File.Delete(file);
			Assert.Equal(image, twitter.Images[1]);
			Assert.EndsWith("bytes: From the server", twitter.Calls[1]);
		}
	}
}
