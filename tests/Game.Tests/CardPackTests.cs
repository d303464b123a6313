/*
 * Buys the featured offer in the cardpack scene and follows the CardPackPanel that opens. The
 * tests check which card slots show, what the server rows gain in cards, locks and power-ups, how
 * REVEAL turns into CLAIM, and where the buttons lead when the player's cards pass
 * Values.maximumInventory. Static switches such as Unibiller.TestPurchasesSucceed and
 * Values.maximumInventory are changed around a single step and restored in finally, so a failing
 * assertion does not leave them changed for other tests.
 */
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class CardPackTests
	{
		/// <summary>
		/// GameObject.Find gives null for a missing name, so a missing object fails here with a
		/// NullReferenceException rather than with an assertion.
		/// </summary>
		static string Shown(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

		/// <summary>
		/// Gives null once no panel exists, which the first test checks after CLAIM.
		/// </summary>
		static CardPackPanel Panel() { return (CardPackPanel)Object.FindObjectOfType(typeof(CardPackPanel)); }

		// The home screen's featured offer, bought: billing's test switch answers it paid.
		static void Buy(PlayRun run)
		{
			Unibiller.TestPurchasesSucceed = true;
			try { run.Do("press FeaturedOffer", "frames 3"); }
			finally { Unibiller.TestPurchasesSucceed = false; }
		}

		[Fact]
		public void PaidFeaturedPackDealsItsCardsPowerUpsAndLockRevealsThemAndClaimCloses()
		{
			var run = new PlayRun("cardpack").Do("frames 1");
			PlayerData me = ServerData.Instance.my_player;
			var common = new List<int>(me.m3CommonPowerUps);
			var elite = new List<int>(me.m3ElitePowerUps);
			// records counts the playerCard rows before buying, so Skip(records) later yields only
			// the rows appended by the purchase.
			int cards = me.GetCardTotal(), records = ParseStore.All("playerCard").Count();
			Buy(run);

			CardPackPanel panel = Panel();
			Assert.Same(GameObject.Find("Canvas").transform, panel.transform.parent);
			// The panel has seven card slots; the pack fills the first four and hides the rest,
			// and no slot's override sprite differs from its own sprite yet.
			Assert.Equal(new[] { true, true, true, true, false, false, false }, panel.storeCards.Select(c => c.gameObject.activeSelf));
			Assert.All(panel.storeCards, c => Assert.Same(c.GetComponent<Image>().sprite, c.GetComponent<Image>().overrideSprite));
			Assert.Equal("REVEAL", Shown("RevealClaimText"));
			Assert.False(panel.myDeckButton.interactable);

			// the cards of the featured pack's extra pack, sorted by rarity, join the player and the server
			var saved = ParseStore.All("playerCard").Skip(records).Select(c => c.Get<ParseObject>("cardMetaId").ObjectId);
			Assert.Equal(new[] { "cmGoblin", "cmWraith", "caAmulet", "cmDrake" }, saved);
			Assert.Equal(cards + 4, me.GetCardTotal());
			var player = ParseStore.All("player").Single(p => p.ObjectId == me.playerObjectId);
			Assert.Equal(2, player.Get<int>("locks"));
			Assert.Equal("1", Shown("LockCount"));
			// 2 common and 1 elite power-up over the player's kinds, each kind gained shown with its count and sprite
			var gotCommon = player.Get<IList<int>>("m3CommonPowerUps").Select((n, i) => n - common[i]).ToList();
			var gotElite = player.Get<IList<int>>("m3ElitePowerUps").Select((n, i) => n - elite[i]).ToList();
			Assert.Equal(2, gotCommon.Sum());
			Assert.Equal(1, gotElite.Sum());
			// Expected labels list each kind that gained, common kinds first and then elite, as
			// the gained count and the PowerUpSprite name. Example: common gains [0,2,0] and elite
			// gains [1,0] give "2 <common sprite 1>" and then "1 <elite sprite 0>".
			var expected = gotCommon.Select((n, i) => n + " " + Store_Canvas.PowerUpSprite(false, i, false).name).Where((s, i) => gotCommon[i] > 0)
				.Concat(gotElite.Select((n, i) => n + " " + Store_Canvas.PowerUpSprite(true, i, false).name).Where((s, i) => gotElite[i] > 0));
			var shown = GameObject.Find("PowerUpPanel").GetComponentsInChildren<Text>()
				.Select(t => t.text + " " + t.transform.parent.GetComponentInChildren<Image>().overrideSprite.name);
			Assert.Equal(expected, shown);

			// One frame after the press the label still reads REVEAL; only after a one-second wait
			// do the four cards show their reward sprites and the label turn to CLAIM.
			run.Do("press RevealClaim", "frames 1");
			Assert.Equal("REVEAL", Shown("RevealClaimText"));
			run.Do("wait 1");
			Assert.All(panel.storeCards.Take(4), c => Assert.Same(c.cardRewardImage.sprite, c.GetComponent<Image>().overrideSprite));
			Assert.Equal("CLAIM", Shown("RevealClaimText"));
			Assert.True(panel.myDeckButton.interactable);
			run.Do("press RevealClaim");
			Assert.Null(Panel());
		}

		/// <summary>
		/// Under the limit, MyDeck opens DeckBuilder. Over it, both MyDeck and RevealClaim end on
		/// HomeScreen with the panel still open and showing the over-limit message.
		/// </summary>
		[Theory]
		[InlineData(false, "MyDeck", "DeckBuilder")]
		[InlineData(true, "MyDeck", "HomeScreen")]
		[InlineData(true, "RevealClaim", "HomeScreen")]
		public void PastTheInventoryTheButtonsOpenTheFullWindowInstead(bool full, string button, string level)
		{
			var run = new PlayRun("cardpack").Do("frames 1");
			Buy(run);
			run.Do("press RevealClaim", "wait 1");
			// The limit is a static that every test shares, so the old value is saved here and
			// restored in finally.
			int was = Values.maximumInventory;
			Values.maximumInventory = full ? 13 : 14; // the player holds 10 cards and the pack's 4
			try { run.Do("press " + button, "frames 1"); }
			finally { Values.maximumInventory = was; }

			Assert.Equal(level, Application.loadedLevelName);
			if (!full) return;
			Assert.NotNull(Panel());
			Assert.Equal("You have 14 cards, more than the 13 you can hold. Sell or use some of them in MY CARDS.", Shown("CardMaxText"));
		}
	}
}
