/*
 * Plays hidden-object rounds. Start sets gold, waits out the intro and closes the tutorial. Taps
 * on item objects by name are finds, and taps at a fixed point are misses that cost turns. The
 * tests check the HUD TextMeshes, hints, win and lose results, the quest record in ParseStore
 * "playerQuest", the rewards, and the out-of-turns offer and gold-pack purchase through Unibiller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Parse;
using UnityEngine;
using Xunit;
using static Game.Tests.InScene;

namespace Game.Tests
{
	public class HiddenObjectTests
	{
		static HiddenGame Game { get { return (HiddenGame)Object.FindObjectOfType(typeof(HiddenGame)); } }
		// the record of the scene's quest, Hermit's Hut (qm1e), made when the round starts
		static ParseObject Quest { get { return ParseStore.All("playerQuest").Single(q => q.Get<ParseObject>("questMapId").ObjectId == "qm1e"); } }
		/// <summary>
		/// Reads the TextMesh of a named object; each HUD value and message is checked through it.
		/// </summary>
		static string Shown(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }
		/// <summary>
		/// The offer messages break lines with Environment.NewLine, so expected texts join on it.
		/// </summary>
		static readonly string NL = System.Environment.NewLine;

		// The intro runs and the tutorial, shown to a new device, is closed; `gold` is the player's gold for the round.
		static PlayRun Start(int gold = 120)
		{
			// Gold is set before the intro's frames, so the round and its offers start from that
			// amount.
			var run = new PlayRun("hidden");
			Me.gold = gold;
			run.Do("wait 4");
			Assert.NotNull(GameObject.Find("tutorialPanel"));
			return run.Do("tap tutorialPanel");
		}

		static void MissTurns(PlayRun run, int n)
		{
			// Each tap at (0, -2.3) counts as a miss and costs a turn; the final frames let the
			// last result show.
			for (int i = 0; i < n; i++) run.Do("tapat 0 -2.3");
			run.Do("frames 2");
		}

		[Fact]
		public void FindingEveryItemWinsWithStarsFromTheTimeLeftAndSavesTheQuestRecord()
		{
			var run = Start();
			Me.ClearDailyQuests();
			// Today's quests are replaced with the stage-1 hidden-object play and win quests, so
			// the round's progress can be read back.
			foreach (var q in ServerData.Instance.dailyQuestPool.Where(q => q.stage == 1 && (q.questType == Values.dq_playHO || q.questType == Values.dq_winHO)))
			{
				Me.dailyQuestIds.Add(q.objectId);
				Me.dailyQuestMeta.Add(q);
				Me.dailyQuestProgress.Add(0);
			}
			int silver = Me.silver, gold = Me.gold, xp = Me.xp, cards = ParseStore.All("playerCard").Count;
			Assert.Equal("0/6", Shown("itemsMesh"));
			Assert.Equal("x5", Shown("turnsMesh"));

			run.Do("tap 1", "tapat 0 -2.3");	// a find, then a miss costs a turn
			Assert.Equal("1/6", Shown("itemsMesh"));
			Assert.Equal("x4", Shown("turnsMesh"));
			Assert.True(GameObject.Find("1").GetComponent<SpriteRenderer>().enabled);
			string clock = Shown("timeMesh");
			run.Do("tap hintBtn");	// costs 10 s and rings the first unfound item
			Assert.Equal(1, GameObject.Find("2").GetComponent<HOScript>().hintLevel);
			// The seconds part starts at index 3 of the clock; a hint takes 10 s off it, so
			// "01:40" becomes "01:30".
			Assert.Equal(int.Parse(clock.Substring(3)) - 10, int.Parse(Shown("timeMesh").Substring(3)));
			run.Do("wait 1");	// the circle pops in around the item
			Bounds area = GameObject.Find("hintArea").GetComponent<SpriteRenderer>().bounds, item = GameObject.Find("2").renderer.bounds;
			// The hint circle's bounds must contain the item's bounds on both axes.
			Assert.True(area.min.x <= item.min.x && area.min.y <= item.min.y && item.max.x <= area.max.x && item.max.y <= area.max.y);

			run.Do("tap 2", "tap 3", "tap 4", "tap 5", "tap 6", "frames 2");
			Assert.Equal("You Win!", Shown("gameStatus"));
			run.Do("wait 15");
			// more than 60% of the 100 s left: three stars; the first reward of the quest's list
			Assert.Equal(new object[] { 1, 0, 3 }, new[] { "numWins", "numLoses", "numStars" }.Select(k => (object)Quest.Get<int>(k)));
			Assert.Equal(new[] { "caBlade" }, Quest.Get<IList<string>>("rewardsArray"));
			Assert.Equal("caBlade", Game.rewardWindow.rewardCard.cardMeta.objectID);
			Assert.Equal(cards + 1, ParseStore.All("playerCard").Count);
			// A win pays 200 silver, 3 gold and 50 xp; the loss below pays half the silver and xp
			// and no gold.
			Assert.Equal(new[] { silver + 200, gold + 3, xp + 50 }, new[] { Me.silver, Me.gold, Me.xp });
			Assert.Equal("You Win", Game.rewardWindow.congratsText.text);
			Assert.Equal(new[] { 1 }, Me.dailyQuestProgress);	// a hidden-object round played
		}

		[Fact]
		public void WithNoQuestRecordOrNoSubLocationTheRoundStillRunsToItsResult()
		{
			// no record of the quest yet: its fixed items are looked for
			var run = new PlayRun("hidden");
			// With qm1e removed before the frames, the quest has no record and its fixed items are
			// used.
			Me.questsDict.Remove("qm1e");
			run.Do("wait 4", "tap tutorialPanel", "tap 1");
			Assert.Equal("1/6", Shown("itemsMesh"));

			// no current sub-location: random items, and the round ends with its result
			run = new PlayRun("hidden");
			// Sub-location 9 is not current, so items are random; the private findItemList is read
			// by reflection to tap each item.
			Me.subLocationIdx = 9;
			run.Do("wait 4", "tap tutorialPanel");
			foreach (int item in (List<int>)typeof(HiddenGame).GetField("findItemList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game))
				run.Do("tap " + item);
			run.Do("frames 2");
			Assert.Equal("You Win!", Shown("gameStatus"));
			run.Do("frames 2");
			Assert.Equal("You Win", Game.rewardWindow.congratsText.text);
			// The round must finish without any exception written to the output.
			Assert.DoesNotContain("Exception", run.Output.ToString());
		}

		[Fact]
		public void OutOfTurnsWithEnoughGoldBuysTimeAndTurnsAndNoEndsTheRoundAtHalfPay()
		{
			var run = Start();
			int silver = Me.silver, xp = Me.xp;
			MissTurns(run, 5);
			Assert.Equal("Out of turns.", Shown("gameStatus"));
			// With 120 gold the offer is 60 s and 3 turns for 15 gold, and the items are hidden
			// until it is answered.
			Assert.Equal("You have 120" + NL + "Get 60 seconds and 3 turns for 15       ?", Shown("msgText"));
			Assert.Null(GameObject.Find("1"));	// the items are put away meanwhile
			string clock = Shown("timeMesh");
			run.Do("tap yesButton", "frames 2");
			Assert.Equal("x3", Shown("turnsMesh"));
			// The minutes part of the clock goes up by one after buying.
			Assert.Equal(int.Parse(clock.Substring(0, 2)) + 1, int.Parse(Shown("timeMesh").Substring(0, 2)));
			// Saved gold is 120 - 15 = 105.
			Assert.Equal(105, ParseStore.All("player").Single().Get<int>("gold"));
			run.Do("tap 1");
			Assert.Equal("1/6", Shown("itemsMesh"));

			MissTurns(run, 3);
			Assert.Equal("You have 105" + NL + "Get 60 seconds and 3 turns for 15       ?", Shown("msgText"));
			run.Do("tap noButton", "wait 15");
			Assert.Equal(new object[] { 0, 1 }, new[] { "numWins", "numLoses" }.Select(k => (object)Quest.Get<int>(k)));
			Assert.Empty(Quest.Get<IList<string>>("rewardsArray"));
			Assert.Equal(new[] { silver + 100, 105, xp + 25 }, new[] { Me.silver, Me.gold, Me.xp });
			Assert.Equal("You Lose", Game.rewardWindow.congratsText.text);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void OutOfTurnsWithoutEnoughGoldOffersTheSmallestGoldPackWhosePurchaseReopensTheOffer(bool paid)
		{
			// Only 10 gold against the 15 cost, so accepting leads to a gold-pack offer for the 5
			// short.
			var run = Start(10);
			MissTurns(run, 5);
			run.Do("tap yesButton", "frames 2");
			Assert.Equal("You have 10" + NL + "You need 5" + NL + " Buy Pouch of Gold      for $0.99?", Shown("msgText"));
			run.Do("tap noButton", "frames 2");	// back to the offer
			Assert.StartsWith("You have 10" + NL + "Get 60 seconds", Shown("msgText"));
			run.Do("tap yesButton", "frames 2");
			// The purchase result is set only for this tap and reset in finally, so later tests
			// see the default.
			Unibiller.TestPurchasesSucceed = paid;
			try { run.Do("tap yesButton", "frames 3"); }
			finally { Unibiller.TestPurchasesSucceed = false; }

			// Each attempt leaves one purchase history record naming the pack and whether it was
			// bought.
			var h = ParseStore.All("purchaseHistory").Single();
			Assert.Equal("gold_small", h.Get<string>("packId"));
			Assert.Equal(paid, h.Get<bool>("purchased"));
			if (!paid)
			{
				Assert.Equal("USER_CANCELLED", h.Get<string>("error"));
				Assert.Equal(10, Me.gold);
				Assert.Null(GameObject.Find("msgText"));	// no offer: the round waits for gold
				Assert.Equal("x0", Shown("turnsMesh"));
				return;
			}
			// The paid pack raises gold from 10 to 60; buying time then takes 15, and the saved
			// gold is 45.
			Assert.Equal("You have 60" + NL + "Get 60 seconds and 3 turns for 15       ?", Shown("msgText"));
			run.Do("tap yesButton", "frames 2");
			Assert.Equal("x3", Shown("turnsMesh"));
			Assert.Equal(45, ParseStore.All("player").Single().Get<int>("gold"));
		}
	}
}
