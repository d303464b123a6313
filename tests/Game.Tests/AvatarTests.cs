/*
 * Plays the avatar scene through PlayRun scripts of presses, waits, taps and typing, then checks
 * what the UI shows and the rows ParseStore holds under "player", "playerCard" and "friendsList".
 * Each test builds its own PlayRun, and within a test every Do call continues from the state the
 * previous one left, so the steps' order matters. The Facebook test sets a test user on FB and
 * resets it in finally, so the user does not carry into other tests.
 */
using System.Linq;
using Facebook;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class AvatarTests
	{
		/// <summary>
		/// Single throws when no row or several rows have the username, so this lookup also asserts
		/// that the name is unique among players.
		/// </summary>
		static ParseObject Player(string name)
		{
			return ParseStore.All("player").Single(p => p.Get<string>("username") == name);
		}

		[Fact]
		public void ANewGuestChoosesAnAvatarNamesItselfAndClaimsTheStarterPack()
		{
			var run = new PlayRun("avatar").Do("wait 1", "press GuestButton", "wait 3", "press cmStone");
			Assert.Equal("Stone Warden", GameObject.Find("CardName").GetComponent<Text>().text);
			Assert.Equal("Old as the hills he guards.", GameObject.Find("FlavorText").GetComponent<Text>().text);
			run.Do("press AvatarYesButton");
			// The generated guest name is read back from the name field, and a player row with
			// exactly that username must already exist.
			string guest = GameObject.Find("NameInput").GetComponent<InputField>().text;
			Assert.StartsWith("Guest", guest);
			Assert.Equal(guest, Player(guest).Get<string>("username"));

			// After the rename the run reaches HomeScreen, and the row now found by the new name
			// holds the chosen avatar and a starter set of eight cards, all in the deck, one of
			// them the avatar card.
			run.Do("type NameInput Aria", "press NameYesButton", "wait 2", "tap OkButton", "wait 12", "press BeginButton", "frames 3");
			Assert.Equal("HomeScreen", Application.loadedLevelName);
			var me = Player("Aria");
			Assert.Equal(me.ObjectId, ServerData.Instance.my_player.playerObjectId);
			Assert.Equal("Aria", me.Get<string>("canonName"));
			Assert.Equal("cmStone", me.Get<string>("avatarCardMetaID"));
			Assert.False(me.Get<bool>("questTutDone"));
			var cards = ParseStore.All("playerCard").Where(c => c.Get<ParseObject>("playerId").ObjectId == me.ObjectId).ToList();
			Assert.Equal(8, cards.Count);
			Assert.All(cards, c => Assert.True(c.Get<bool>("inDeck")));
			Assert.Equal("cmStone", cards.Single(c => c.ObjectId == me.Get<string>("avatarCardID")).Get<ParseObject>("cardMetaId").ObjectId);
			Assert.Equal(8, ServerData.Instance.my_player.myDeck.Count);
			// myCards stays empty: the eight starter cards are counted only in myDeck.
			Assert.Equal(0, ServerData.Instance.my_player.myCards.Count);
			Assert.Single(ParseStore.All("friendsList"), f => f.Get<ParseObject>("playerId").ObjectId == me.ObjectId);
		}

		[Fact]
		public void AnEmptyNameTurnsYesOffAndATakenNameComesBackWithASuggestion()
		{
			var run = new PlayRun("avatar").Do("wait 1", "press GuestButton", "wait 3", "press cmGale", "press AvatarYesButton", "type NameInput");
			Assert.False(GameObject.Find("NameYesButton").GetComponent<Button>().interactable);

			// A name another player row already holds brings up NameTaken and puts a different
			// suggestion beginning with it into the field; no second Rowan row is written and no
			// avatar is stored.
			run.Do("type NameInput Rowan", "press NameYesButton", "frames 3");
			Assert.True(GameObject.Find("NamePanel").transform.Find("NameTaken").gameObject.activeSelf);
			string suggested = GameObject.Find("NameInput").GetComponent<InputField>().text;
			Assert.StartsWith("Rowan", suggested);
			Assert.NotEqual("Rowan", suggested);
			Assert.Single(ParseStore.All("player"), p => p.Get<string>("username") == "Rowan");
			Assert.Null(ServerData.Instance.my_player.avatarCardMetaID);
		}

		[Fact]
		public void FacebookConnectWelcomesOnlyASignedInUser()
		{
			try
			{
				// With no test user set, pressing Facebook leaves the guest choice on screen and
				// shows no welcome.
				var run = new PlayRun("avatar").Do("wait 1", "press FacebookButton", "frames 3");
				Assert.NotNull(GameObject.Find("GuestButton"));
				Assert.Null(GameObject.Find("WelcomeText"));

				FB.SetTestUser("fb42", "Ana", "Ana Lima");
				run.Do("press FacebookButton", "frames 3");
				Assert.Null(GameObject.Find("GuestButton"));
				Assert.Equal("Welcome Ana", GameObject.Find("WelcomeText").GetComponent<Text>().text);
				Assert.NotNull(GameObject.Find("LoggedInImage").GetComponent<Image>().overrideSprite);
			}
			finally
			{
				FB.SetTestUser(null, null, null);
			}
		}
	}
}
