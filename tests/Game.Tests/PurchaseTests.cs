/*
 * Drives the store scene through the command host and checks the purchase flow. An offer opens a
 * yes/no window whose Yes button turns pressable only after a second; billing answers unpaid
 * unless Unibiller.TestPurchasesSucceed is set, and each attempt leaves one purchaseHistory record
 * in the store. Further tests cover receipt checks against the player's payload, the prompts
 * telling what the player lacks, and the loading overlay. The success flag is static, so each test
 * that sets it clears it in a finally block, keeping later tests unpaid.
 */
using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class PurchaseTests
	{
		/// <summary>
		/// GameObject.Find returns only active objects, so a hidden or missing label makes this
		/// throw rather than return text.
		/// </summary>
		static string Shown(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

		/// <summary>
		/// Single fails when more or fewer than one attempt was recorded.
		/// </summary>
		static ParseObject History() { return ParseStore.All("purchaseHistory").Single(); }

		[Fact]
		public void UnpaidPurchaseClosesTheDialogShowsTheFailureAndSavesTheAttempt()
		{
			// Three frames after the offer opens, Yes is still disabled; the one-second wait below
			// turns it on.
			var run = new PlayRun("store").Do("frames 1", "press Offer_gold_small", "frames 3");
			var yes = GameObject.Find("Yes").GetComponent<Button>();
			Assert.False(yes.interactable);
			run.Do("wait 1");
			Assert.True(yes.interactable);
			// The held button stays readable after the window leaves and is disabled again for the
			// next offer.
			run.Do("press No");
			Assert.Null(GameObject.Find("YesNoWindow"));
			Assert.False(yes.interactable);

			run.Do("press Offer_gold_small", "wait 1", "press Yes", "frames 2");
			Assert.Null(GameObject.Find("YesNoWindow"));
			// The loading overlay inside the window is off once billing has answered.
			Assert.False(yes.transform.parent.Find("Loading").gameObject.activeSelf);
			Assert.Equal("Purchase Failed : USER_CANCELLED", Shown("MessageText"));
			var h = History();
			Assert.False(h.Get<bool>("purchased"));
			Assert.Equal("gold_small", h.Get<string>("packId"));
			Assert.Equal("USER_CANCELLED", h.Get<string>("error"));
			// Gold stays at the fixture's 120, as nothing was paid.
			Assert.Equal(120, ServerData.Instance.my_player.gold);
		}

		[Theory]
		[InlineData("gold_small", true, 50)]
		[InlineData("featured_pack", true, 300)]
		[InlineData("silver_large", false, 7000)] // on sale: the sale value
		public void PaidPurchaseGivesThePackOnceAndSavesIt(string packId, bool gold, int amount)
		{
			var run = new PlayRun("store").Do("frames 1", "press Offer_" + packId, "wait 1");
			PlayerData me = ServerData.Instance.my_player;
			// The balance before, in the currency the pack pays in.
			int before = gold ? me.gold : me.silver;
			// The flag is set only around Yes, and the finally clears it even if the press throws.
			Unibiller.TestPurchasesSucceed = true;
			try { run.Do("press Yes", "frames 5"); }
			finally { Unibiller.TestPurchasesSucceed = false; }

			Assert.Null(GameObject.Find("YesNoWindow"));
			Assert.Equal(before + amount, gold ? me.gold : me.silver);
			// The purchased total starts at 0, so it equals the amount only if the pack was
			// counted once.
			Assert.Equal(amount, gold ? me.purchasedGold : me.purchasedSilver);
			Assert.True(me.paidUser);
			Assert.Equal((before + amount).ToString(), Shown(gold ? "Gold" : "Silver"));
			var saved = ParseStore.All("player").Single(p => p.ObjectId == me.playerObjectId);
			Assert.Equal(before + amount, saved.Get<int>(gold ? "gold" : "silver"));
			Assert.True(saved.Get<bool>("paidUser"));
			var h = History();
			Assert.True(h.Get<bool>("purchased"));
			Assert.Equal(packId, h.Get<string>("packId"));
			// A successful attempt saves an empty error.
			Assert.Equal("", h.Get<string>("error"));
			// The receipt carries the player's developer payload, the value the receipt check
			// compares against.
			Assert.Contains(me.developerPayLoadString, h.Get<string>("receipt"));
		}

		[Theory]
		[InlineData(false, "GOOGLE")]
		[InlineData(true, "AMAZON")]
		public void ReceiptNotVerifiedIsRefusedAndSavedAsRejected(bool amazon, string store)
		{
			var run = new PlayRun("store").Do("frames 1", "press Offer_gold_small", "wait 1");
			// Selects which store's check runs; the message and the saved error name that store.
			ServerData.Instance.useAmazonIAP = amazon;
			Unibiller.TestPurchasesSucceed = true;
			try
			{
				// The first path needs only Yes; the other starts billing directly with a payload
				// that is not this player's, so its receipt cannot match.
				if (amazon) run.Do("press Yes");
				else EngineHost.Run(() => {
					// a receipt bought under another player's payload
					Store_Canvas.purchasedStoreData = ServerData.Instance.store.storeData.Find(d => d.packId == "gold_small");
					Unibiller.initiatePurchase("gold_small", "another player");
				});
				run.Do("frames 3");
			}
			finally { Unibiller.TestPurchasesSucceed = false; }

			Assert.Equal(store + " WAS UNABLE TO VERIFY THIS PURCHASE", Shown("MessageText"));
			Assert.Equal(store + " VALIDATION REJECTED", History().Get<string>("error"));
			// A rejected receipt grants nothing and leaves the player unpaid.
			Assert.Equal(120, ServerData.Instance.my_player.gold);
			Assert.False(ServerData.Instance.my_player.paidUser);
		}

		[Theory]
		[InlineData("energy", "StoreText", "You need 1", "STORE", "StoreScreen")]
		[InlineData("bp", "StoreText", "You need 1", "STORE", "StoreScreen")]
		[InlineData("powerUp", "StoreAltText", "Need stronger cards? \n earn more gold by battling other players", "BATTLE", "PVPMenu")]
		[InlineData("hidden", "StoreAltText", "Losing too often? \n Try evolving or enhancing your cards to be more powerful", "MY CARDS", "DeckBuilder")]
		[InlineData("generic", "StoreAltText", "Having trouble? \nBuy more powerful cards!", "STORE", "StoreScreen")]
		public void StorePromptTellsWhatIsShortAndItsButtonGoesThere(string kind, string textName, string text, string button, string level)
		{
			// Each Need_ button opens the prompt for one kind of shortage.
			var run = new PlayRun("store").Do("frames 1", "press Need_" + kind);
			Assert.Equal(text, Shown(textName));
			Assert.Equal(button, Shown("StoreButtonText"));
			// Only the generic prompt comes without an item image.
			Assert.Equal(kind != "generic", GameObject.Find("ItemImage") != null);
			// A blocker sits behind the prompt while it is open.
			Assert.NotNull(GameObject.Find("Blocker"));
			run.Do("press StoreButton", "frames 1");
			// loadedLevelName names the scene the prompt's button loaded.
			Assert.Equal(level, Application.loadedLevelName);
		}

		[Fact]
		public void BloodPointPromptAsksTheAmountAndCloseHidesIt()
		{
			var run = new PlayRun("store").Do("frames 1");
			// Opens the blood-point prompt with an amount of 3, which becomes the number in its
			// text.
			EngineHost.Run(() => GameObject.Find("TopBar_Canvas").GetComponent<TopBar_Canvas>().LoadStoreMessage(storePackType.bp, 3));
			Assert.Equal("You need 3", Shown("StoreText"));
			run.Do("press CloseStoreMessage");
			Assert.Null(GameObject.Find("StoreMessage"));
			Assert.Null(GameObject.Find("Blocker"));
			// Closing also clears the dialog close callback, so no later close runs it.
			Assert.Null(Util.closeDialogCallback);
		}

		[Fact]
		public void LockScreenTurnsThePulseIntoAHalfDarkScreenOnTheNextFrame()
		{
			var run = new PlayRun("store").Do("frames 1", "press Offer_gold_small", "wait 1");
			// The overlay lives inside the yes/no window, found once the offer is open.
			var loading = GameObject.Find("YesNoWindow").transform.Find("Loading").GetComponent<LoadingScript>();
			EngineHost.Run(() => { loading.gameObject.SetActive(true); loading.LoadScreenOn(); });
			run.Do("frames 2");
			// LockScreen keeps the old text this frame and shows Saving from the next one.
			EngineHost.Run(() => loading.LockScreen("Saving"));
			Assert.Equal("LOADING...", Shown("LoadingText"));
			run.Do("frames 1");
			Assert.Equal("Saving", Shown("LoadingText"));
			run.Do("wait 1");
			// After the lock the overlay is black at half alpha, with black text.
			Assert.Equal(new Color(0, 0, 0, 0.5f), loading.GetComponent<Image>().color);
			Assert.Equal(Color.black, GameObject.Find("LoadingText").GetComponent<Text>().color);

			// a later pulse has the image's own tint again
			EngineHost.Run(() => loading.LoadScreenOn());
			run.Do("frames 1");
			// A new pulse restores the white tint at the same half alpha.
			Assert.Equal(new Color(1, 1, 1, 0.5f), loading.GetComponent<Image>().color);
		}
	}
}
