/*
 * Ends a match-3 round by setting health and raising checkGameState, then follows the reward
 * window through counting, level-up, card and season rewards. Each test checks both the in-memory
 * player and the record saved in the store. Waits are in seconds of game time and must cover each
 * animation before the next assert reads. Values.maximumInventory is static and is restored in a
 * finally block so later tests keep the normal limit.
 */
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;
using static Game.Tests.InScene;

namespace Game.Tests
{
	public class RewardTests
	{
		static RewardsPF Window { get { return M3.rewardWindow; } }
		static ParseObject Saved { get { return ParseStore.All("player").First(p => p.ObjectId == "plRowan"); } }
		/// <summary>
		/// Reads a TextMesh, the world-space label of the reward window, not a UI Text.
		/// </summary>
		static string Shown(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }

		// Ends the round as the board's last hit would: the opponents fall (or the user does).
		static void EndRound(PlayRun run, bool win)
		{
			// A win zeroes every opponent; a loss zeroes only the user card.
			foreach (var c in Enemies)
				if (win) c.health = 0;
			if (!win) M3.userCard.health = 0;
			// With the flag raised, one frame lets the round see the zero health and end.
			M3.checkGameState = true;
			run.Do("frames 1");
		}

		[Fact]
		public void AWinWithALevelUpPaysCurrenciesXpLevelGoldAndTheCardAndNextLeavesForTheQuests()
		{
			var run = new PlayRun("match3").Do("wait 1");
			Me.level = 4;
			Me.xp = 690;	// + 30: level 5, a special level (20 gold)
			// Energy and blood points start low; both are saved as 5 after the level-up.
			Me.energy_current = 2;
			Me.bloodPoints_current = 1;
			// The only daily quest is a level quest, so reaching level 5 makes its progress 1.
			Me.ClearDailyQuests();
			Me.dailyQuestMeta.Add(ServerData.Instance.dailyQuestPool.First(q => q.questType == Values.dq_level));
			Me.dailyQuestIds.Add(Me.dailyQuestMeta[0].objectId);
			Me.dailyQuestProgress.Add(0);
			int silver = Me.silver, gold = Me.gold, cards = ParseStore.All("playerCard").Count;
			int held = Me.GetCardTotal(), max = Values.maximumInventory;
			Values.maximumInventory = held;	// the reward card is one too many
			try
			{
				EndRound(run, true);
				run.Do("wait 3");
				Assert.Equal("Level Up!", Shown("StartingPointForCardSpread(Clone)"));
				run.Do("wait 18");	// counting, the level-up glare, the card's appearance
			}
			finally { Values.maximumInventory = max; }
			Assert.Equal("Level 5", Shown("levelText"));
			Assert.StartsWith("You have " + (held + 1) + " cards", GameObject.Find("CardMaxText").GetComponent<UnityEngine.UI.Text>().text);
			// xp 720 is 690 plus 30; gold gains 1 for the win plus 20 for the special level;
			// silver gains 100.
			Assert.Equal(new object[] { 5, 720, gold + 1 + 20, silver + 100, 5, 5 },
				new[] { "level", "xp", "gold", "silver", "energy_current", "bloodPoints_current" }.Select(k => (object)Saved.Get<int>(k)));
			Assert.Equal((Me.gold + ""), GameObject.Find("Gold").GetComponent<UnityEngine.UI.Text>().text);
			Assert.Equal(new[] { 1 }, Me.dailyQuestProgress);
			// qm1a's card list is used up: a common artifact, saved among the player's cards
			Assert.Equal(cards + 1, ParseStore.All("playerCard").Count);
			// The newest card record points at the card meta the window showed.
			Assert.Equal(Window.rewardCard.cardMeta.objectID, ParseStore.All("playerCard").Last().Get<ParseObject>("cardMetaId").ObjectId);

			run.Do("tap nextButton", "wait 3");
			Assert.Equal(Values.scenes[Values.scn_quests], Application.loadedLevelName);
		}

		[Fact]
		public void TheFirstWinsCardTutorialShowsTheCardDetailThenEndsTheQuestTutorialAndNextGoesHome()
		{
			var run = new PlayRun("match3").Do("wait 1");
			// With the quest tutorial undone, the first win runs the card tutorial.
			Me.questTutDone = false;
			EndRound(run, true);
			run.Do("wait 12");
			Assert.StartsWith("Congratulations! You Won!", Shown("msgText"));
			// Next stays blocked while the tutorial runs.
			Assert.False(Window.nextButton.GetComponent<BoxCollider2D>().enabled);
			run.Do("tap cardTap", "frames 2");
			Assert.Equal("Here you can see all the stats and description of your card", Shown("msgText"));
			run.Do("tap okButton", "frames 2");
			Assert.True(GameObject.Find("detailArrow").activeSelf);
			run.Do("tap closeDetail", "frames 2");
			Assert.Null(GameObject.Find("cardDetail"));
			Assert.True(Saved.Get<bool>("questTutDone"));
			// The saved tutorial mode becomes the player's t_pvpAttacked value.
			Assert.Equal(Me.t_pvpAttacked, Saved.Get<int>("tutorialMode"));
			run.Do("tap nextButton", "wait 3");
			Assert.Equal(Values.scenes[Values.scn_homeScreen], Application.loadedLevelName);
		}

		[Fact]
		public void ReplayTakesTheEnergyAndReloadsTheRoundElseOpensTheLowEnergyStoreMessage()
		{
			var run = new PlayRun("match3").Do("wait 1");
			var round = M3;
			// After a loss, replay spends one energy, leaving 4, and loads the round anew.
			EndRound(run, false);
			run.Do("wait 6", "tap replayBtn", "wait 2");
			Assert.Equal(4, Me.energy_current);
			Assert.NotSame(round, M3);	// the round was loaded again
			Assert.Equal(Values.scenes[Values.scn_match3], Application.loadedLevelName);

			run.Do("wait 1");
			// With no energy, replay opens the low-energy store prompt instead and keeps the
			// reward window open.
			Me.energy_current = 0;
			EndRound(run, false);
			run.Do("wait 6", "tap replayBtn");
			Assert.Equal(0, Me.energy_current);
			Assert.Equal("You need 1", GameObject.Find("StoreText").GetComponent<UnityEngine.UI.Text>().text);
			Assert.True(Window.gameObject.activeSelf);
			run.Do("press CloseStoreMessage", "tap nextButton", "wait 3");
			Assert.Equal(Values.scenes[Values.scn_quests], Application.loadedLevelName);
		}

		[Fact]
		public void TheSeasonRewardsAreClaimedAtTheMiddleAndEndOfTheSeason()
		{
			// Both cases run in one test, each on a fresh round.
			foreach (bool middle in new[] { true, false })
			{
				var run = new PlayRun("match3").Do("wait 1");
				// season 1's first half (episodes 0, 1) won once; for its end, every quest and the middle claimed
				foreach (var q in middle ? new[] { "qm1c" } : new[] { "qm1c", "qm1d", "qm1e", "qm1f" })
					Me.questsDict[q] = new PlayerQuestData { numWins = 1, numStars = 1 };
				// For the end case the middle reward counts as already claimed, so only the season
				// reward is due.
				if (!middle) Me.seasonMiddleRewardClmd[0] = 1;
				EndRound(run, true);
				run.Do("wait 3");
				Assert.Equal(middle ? "Mid Season Reward" : "Season Reward", Shown("StartingPointForCardSpread(Clone)"));
				run.Do("wait 8");
				// The first middle flag reads 1 in both cases: claimed now or set before.
				Assert.Equal(new[] { 1, 0 }, Saved.Get<IList<int>>("seasonMiddleRewardClmd"));
				Assert.Equal(new[] { middle ? 0 : 1, 0 }, Saved.Get<IList<int>>("seasonRewardClaimed"));
				Assert.Null(GameObject.Find("StartingPointForCardSpread(Clone)"));
			}
		}
	}
}
