/*
 * Drives a match-3 round through the command host and checks the power-ups. Each test starts the
 * scene, lets the board settle, then presses power-up buttons, taps board cells and reads back the
 * board, the opponents, the on-screen counts and what the store saved for the fixture player.
 * Board, opponents and gameState are read through private fields of the running round, so these
 * tests depend on those field names. Settle must follow any step that moves the board, because the
 * asserts read it only once it waits for a move again.
 */
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.InScene;

namespace Game.Tests
{
	public class PowerUpTests
	{
		/// <summary>
		/// Reads the list from the stored player record rather than the in-memory player, so a
		/// passing assert proves the value was saved; First throws if the fixture player is absent.
		/// </summary>
		static IList<int> Saved(string key) { return ParseStore.All("player").First(p => p.ObjectId == "plRowan").Get<IList<int>>(key); }
		/// <summary>
		/// Reads the label under a power-up button, which shows the count as x and a number, e.g.
		/// x0 after the last hammer.
		/// </summary>
		static string Count(string button) { return GameObject.Find(button).GetComponentInChildren<Text>().text; }

		// Runs frames until the board waits for a move.
		static void Settle(PlayRun run)
		{
			// Steps one frame at a time while the private gameState is not 0; the 900-frame cap
			// keeps a board that never settles from hanging the test, and the loop then returns
			// without failing.
			for (int n = 0; n < 900 && Field<int>("gameState") != 0; n++) run.Do("frames 1");
		}

		static PlayRun Start()
		{
			// The one-second wait lets the scene finish starting before the board is settled.
			var run = new PlayRun("match3").Do("wait 1");
			Settle(run);
			return run;
		}

		// Types of no card in a pattern with no run of three, also after [0 0] and [4 5] are switched.
		static void Pattern()
		{
			// Keeps only symbol types that neither an opponent nor the user card uses, so the
			// pattern's symbols belong to no card; at least three must remain or the index below
			// fails.
			var free = Enumerable.Range(0, Values.symbolNames.Length).Except(Enemies.Concat(new[] { M3.userCard }).Select(c => c.symbolType)).ToList();
			// The type follows (i + 2j) mod 3: along i the three types cycle 0, 1, 2, and along j
			// they step 0, 2, 1, so no three neighbours in a row or column share a type.
			foreach (ItemScript s in Board) s.type = free[(s.i + 2 * s.j) % 3];
		}

		[Fact]
		public void TheHammerBreaksTheSymbolTappedNextAndTheCountGoesDownAndIsSaved()
		{
			var run = Start();
			// The reference is kept before the tap; a destroyed Unity object compares equal to
			// null, which is how the assert below sees it broken.
			var hit = Board[2, 3];
			run.Do("press \"PU hammer\"", "frames 2", "tap \"[2 3]\"");
			Settle(run);
			Assert.True(hit == null);
			// Counts the non-null cells of the whole board; 36 is what is expected to remain after
			// the single broken symbol.
			Assert.Equal(36, Board.Cast<ItemScript>().Count(s => s != null));
			Assert.Equal("x0", Count("PU hammer"));
			// The second slot went from 1 to 0; the next test shows the untouched starting counts
			// 2, 1, 1, 0.
			Assert.Equal(new[] { 2, 0, 1, 0 }, Saved("m3CommonPowerUps"));
			Assert.Equal(1, Saved("dailyQuestProgress")[0]);	// dqPowerA, use 3 power-ups
			Assert.Contains("Used Power Up {powerUpName=hammer}", run.Output.ToString());
		}

		[Fact]
		public void WithNoneLeftThePowerUpPackIsOfferedAndNothingIsSpent()
		{
			var run = Start();
			// The last slot starts at 0, so pressing switch opens the purchase offer instead of
			// arming the power-up.
			run.Do("press \"PU switch\"");
			var offer = (PurchasePowerUp)Object.FindObjectOfType(typeof(PurchasePowerUp));
			Assert.Equal("You are out of Switch!\nBuy Power-Up Pack?", offer.messageText.text);
			Assert.Equal(new[] { "$1.99", "120" }, new[] { offer.priceText.text, offer.totalGoldOwned.text });
			// gameState still 0 shows the board was not put into a power-up mode.
			Assert.Equal(0, Field<int>("gameState"));
			Assert.Equal(new[] { 2, 1, 1, 0 }, Saved("m3CommonPowerUps"));
			Assert.Equal(0, Me.dailyQuestProgress[0]);

			// Buy goes to billing, which answers unpaid: the attempt is saved and the counts stay
			run.Do("press buyButton", "frames 3");
			// Single fails unless the unpaid attempt left exactly one history record.
			var h = ParseStore.All("purchaseHistory").Single();
			// Ties the shown price to the store entry of the pack the record names, prefixed with
			// a dollar sign.
			Assert.Equal(offer.priceText.text, "$" + ServerData.Instance.store.storeData.Find(d => d.packId == h.Get<string>("packId")).price);
			Assert.False(h.Get<bool>("purchased"));
			Assert.Equal(new[] { 2, 1, 1, 0 }, Saved("m3CommonPowerUps"));
		}

		[Fact]
		public void EachPowerUpDoesItsWorkAndTheListShowsWhatIsLeft()
		{
			var run = Start();
			// Gives one of the fourth common kind and of the second elite kind, so each power-up
			// used below has a count.
			Me.m3CommonPowerUps[3] = Me.m3ElitePowerUps[1] = 1;
			var before = Board.Cast<ItemScript>().ToList();
			run.Do("press \"PU shuffle\"");
			Settle(run);
			var after = Board.Cast<ItemScript>().ToList();
			// The same symbol objects, sorted by hash, but in a different board order: the shuffle
			// moved symbols rather than replacing them.
			Assert.True(before.OrderBy(s => s.GetHashCode()).SequenceEqual(after.OrderBy(s => s.GetHashCode())) && !before.SequenceEqual(after));

			// the list, opened, shows the counts now; the bomb clears every symbol of the kind tapped
			run.Do("press powerUpButton");
			// Child 2 of a list entry holds its count label; shuffle went from 2 to 1.
			Assert.Equal("x1", GameObject.Find("PowerUp shuffle").transform.GetChild(2).GetComponent<Text>().text);
			// Rebuilding the pattern keeps the bomb's result apart from matches; the 12 checked
			// below are the cells the pattern gave the type of [1 1].
			Pattern();
			var kind = Board.Cast<ItemScript>().Where(s => s.type == Board[1, 1].type).ToList();
			run.Do("press \"PowerUp bomb\"", "frames 2", "tap \"[1 1]\"");
			Settle(run);
			// Using a power-up from the list closes the list panel.
			Assert.False(M3.powerUpPanel.activeSelf);
			Assert.True(kind.Count == 12 && kind.All(s => s == null));

			// the switch swaps the two symbols tapped next
			Pattern();
			// Both references are kept so the assert can check each moved into the other's cell;
			// the pattern has no run of three after this swap, so nothing is cleared.
			ItemScript a = Board[0, 0], b = Board[4, 5];
			run.Do("press \"PU switch\"", "frames 2", "tap \"[0 0]\"", "tap \"[4 5]\"");
			Settle(run);
			Assert.True(Board[0, 0] == b && Board[4, 5] == a);

			// heal the user card; damage a living opponent
			M3.userCard.health = 10;
			run.Do("press \"PU heal\"", "wait 1");
			Assert.True(M3.userCard.health > 10);
			// Summed over all opponents, so a drop on any one of them passes.
			int foes = Enemies.Sum(e => e.health);
			run.Do("press \"PU damage\"", "wait 2");
			Assert.True(Enemies.Sum(e => e.health) < foes);
			// One shuffle and both last slots are spent; the second slot, not used here, keeps its
			// 1.
			Assert.Equal(new[] { 1, 1, 0, 0 }, Saved("m3CommonPowerUps"));
			Assert.Equal(new[] { 0, 0 }, Saved("m3ElitePowerUps"));
			Assert.Equal(3, Saved("dailyQuestProgress")[0]);
		}

		[Fact]
		public void WithMoreEliteKindsThanEliteActionsTheOpenedListStillShowsTheCounts()
		{
			// The round is created but not yet waited on, so the elite list can grow before the
			// scene builds its power-up list.
			var run = new PlayRun("match3");
			Me.m3ElitePowerUps.AddRange(new[] { 1, 1 });	// four elite kinds, two with an action
			run.Do("wait 1");
			Settle(run);
			// Set after settling, so only a refresh when the list opens can show 5; both the bar
			// button and the list entry must read x5.
			Me.m3CommonPowerUps[0] = 5;
			run.Do("press powerUpButton");
			Assert.Equal("x5", Count("PU shuffle"));
			Assert.Equal("x5", GameObject.Find("PowerUp shuffle").transform.GetChild(2).GetComponent<Text>().text);
		}

		[Fact]
		public void TheHintShowsAfter15IdleSecondsButNotSoonAfterAPowerUp()
		{
			var run = Start();
			// A move after settling starts the idle time the hint counts.
			run.Do("drag \"[0 0]\" \"[1 0]\"");
			Settle(run);
			run.Do("wait 15");
			Assert.True(M3.powerUpHintDialog.activeSelf);
			// A tap at a point away from the dialog dismisses the hint.
			run.Do("tapat 0 -4");
			Assert.False(M3.powerUpHintDialog.activeSelf);

			// Using a power-up holds the hint off, so 16 idle seconds after the next move still
			// show none.
			run.Do("press \"PU shuffle\"");
			Settle(run);
			run.Do("drag \"[0 0]\" \"[1 0]\"");
			Settle(run);
			run.Do("wait 16");
			Assert.False(M3.powerUpHintDialog.activeSelf);
		}

		[Fact]
		public void TheReplayButtonAsksAndOnYesReplaysTheTutorialFromTheFirstQuest()
		{
			var run = Start();
			// Moved off the first episode so the reset back to 0 is visible.
			Me.episodeIdx = 1;
			run.Do("press powerUpButton", "press tutReplayButton");
			var confirm = (ConfirmationManager)Object.FindObjectOfType(typeof(ConfirmationManager));
			Assert.Equal("Replay Match3 Tutorial?\n(Note: All your progress will be lost)", confirm.messageText.text);
			run.Do("press confirmButton", "frames 3");
			Assert.Equal(new[] { 1, 0, 0, 0 }, new[] { Me.seasonIdx, Me.episodeIdx, Me.locationIdx, Me.subLocationIdx });
			Assert.StartsWith("Welcome to the match 3", M3.genericMessage.msgText.text);
			// canReplayTut is static, so it is read on the class; it is off once the replay has
			// started.
			Assert.True(M3.genericMessage.gameObject.activeSelf && !Match3Mode.canReplayTut);
		}
	}
}
