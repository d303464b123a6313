/*
 * Tests the daily quest panel. Open seeds the player's quest ids, progress and consecutive-day
 * count inside EngineHost.Run, then opens the panel from the home screen. Rows and Row turn the
 * visible quest rows into "title progress button" strings. The tests check payouts in silver, gold
 * or cards, a quest moving to its next stage or leaving the panel, the daily reward row, and the
 * midnight refill. In-memory PlayerData is compared with the saved ParseStore "player" record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class DailyQuestTests
	{
		/// <summary>
		/// Paths name the instantiated clones. TopClaim targets the claim button under the first
		/// DailyQuest(Clone), which the tests treat as the top quest row.
		/// </summary>
		const string Panel = "Canvas/DailyQuestPanel(Clone)";
		const string List = Panel + "/questList";
		const string TopClaim = "press " + List + "/DailyQuest(Clone)/claimButton";

		// the player's quests and progress as the games left them today, then the home screen's quest button
		static PlayRun Open(string[] ids, int[] done, int consDays = 2)
		{
			var run = new PlayRun("quests");
			// The seed runs on the engine before the panel opens, so the panel is built from these
			// lists; ToList gives the player new lists, not the caller's arrays.
			EngineHost.Run(() =>
			{
				PlayerData p = ServerData.Instance.my_player;
				p.dailyQuestIds = ids.ToList();
				p.dailyQuestProgress = done.ToList();
				p.consDailyReceived = consDays;
			});
			return run.Do("press DailyQuestsButton", "frames 2");
		}

		// the quest rows in the order the panel shows them
		static List<DailyQuest> Rows()
		{
			var rows = new List<DailyQuest>();
			// Transform order is the order on screen; the daily reward row is skipped, so only
			// quest rows are returned.
			foreach (Transform t in GameObject.Find(List).transform)
				if (t.gameObject.name != "DailyReward") rows.Add(t.GetComponent<DailyQuest>());
			return rows;
		}

		static string Row(DailyQuest q)
		{
			// The claim button's Text child reads CLAIM or PLAY, so each string also shows whether
			// the quest is finished.
			return q.titleText.text + " " + q.progressText.text + " " + q.claimButton.GetComponentInChildren<Text>().text;
		}

		/// <summary>
		/// The tests assume one player record; First takes it.
		/// </summary>
		static ParseObject Saved() { return ParseStore.All("player").First(); }

		[Fact]
		public void ClaimingAFinishedQuestPaysThePlayerAndPutsTheNextStageInItsRow()
		{
			// dqPlayM3a at 3 is finished (Match Maker 3/3) and shows above Victor at 1/2, although
			// it is listed second.
			var run = Open(new[] { "dqWinM3a", "dqPlayM3a" }, new[] { 1, 3 });
			PlayerData p = ServerData.Instance.my_player;
			int gold = p.gold, silver = p.silver;
			// the finished quest comes first after the daily reward row
			Assert.Equal("DailyReward", GameObject.Find(List).transform.GetChild(0).name);
			Assert.Equal(new[] { "Match Maker 3/3 CLAIM", "Victor 1/2 PLAY" }, Rows().Select(Row));

			// The 6-second wait covers the claim's reward display; Match Maker pays 100 silver and
			// no gold.
			run.Do(TopClaim, "wait 6");
			Assert.Equal(gold, p.gold);
			Assert.Equal(silver + 100, p.silver);
			Assert.Equal((silver + 100).ToString(), GameObject.Find("TopBar_Canvas/Panel/Silver").GetComponent<Text>().text);
			Assert.Equal(new[] { "Match Master 0/5 PLAY", "Victor 1/2 PLAY" }, Rows().Select(Row));
			// The claimed id is replaced in place by the next stage, dqPlayM3b, and its progress
			// is reset to 0; the saved record gets the same lists.
			Assert.Equal(new[] { "dqWinM3a", "dqPlayM3b" }, p.dailyQuestIds);
			ParseObject saved = Saved();
			Assert.Equal(silver + 100, saved.Get<int>("silver"));
			Assert.Equal(new[] { "dqWinM3a", "dqPlayM3b" }, saved.Get<IList<string>>("dailyQuests"));
			Assert.Equal(new[] { 1, 0 }, saved.Get<IList<int>>("dailyQuestProgress"));
		}

		[Fact]
		public void ACardRewardGoesThroughTheRewardWindowAndAQuestWithNoNextStageLeavesThePanel()
		{
			var run = Open(new[] { "dqPowerA", "dqWinM3a" }, new[] { 0, 0 });
			// the games count toward the quests of their type, up to the amount needed
			EngineHost.Run(() => ServerData.Instance.my_player.CheckAndUpdateDailyQuest(Values.dq_usePowerUps, 5));
			EngineHost.Run(() => ServerData.Instance.my_player.CheckAndUpdateDailyQuest(Values.dq_winMatch3, 2));
			// Closing and reopening rebuilds the panel with the new progress.
			run.Do("press " + Panel + "/closeButton", "frames 1", "press DailyQuestsButton", "frames 2");
			Assert.Equal(new[] { "Victor 2/2 CLAIM", "Power Player 3/3 CLAIM" }, Rows().Select(Row));

			PlayerData p = ServerData.Instance.my_player;
			int gold = p.gold;
			// Victor pays 3 gold and has no next stage, so its row and its saved id are removed.
			run.Do(TopClaim, "wait 6");
			Assert.Equal(gold + 3, p.gold);
			Assert.Equal(new[] { "Power Player 3/3 CLAIM" }, Rows().Select(Row));
			Assert.Equal(new[] { "dqPowerA" }, Saved().Get<IList<string>>("dailyQuests"));

			int cards = p.GetCardTotal();
			// Counts this player's stored cmGoblin cards, so the card reward can be checked in the
			// store as well as in memory.
			Func<int> goblins = () => ParseStore.All("playerCard").Count(c => c.Get<ParseObject>("playerId").ObjectId == p.playerObjectId
				&& c.Get<ParseObject>("cardMetaId").ObjectId == "cmGoblin");
			int stored = goblins();
			// One frame after the claim the reward window is open; after it runs the card is
			// added, the gold is unchanged, and the quest moves on to dqPowerB at 0/6.
			run.Do(TopClaim, "frames 1");
			Assert.NotNull(GameObject.Find("rewardWindow"));
			run.Do("wait 6");
			Assert.Equal(cards + 1, p.GetCardTotal());
			Assert.Equal(stored + 1, goblins());
			Assert.Equal(gold + 3, p.gold);
			Assert.Equal(new[] { "Power Hungry 0/6 PLAY" }, Rows().Select(Row));
			Assert.Equal(new[] { "dqPowerB" }, Saved().Get<IList<string>>("dailyQuests"));
		}

		[Fact]
		public void TheDailyRewardRowGrowsWithTheDaysAndItsClaimOpensTheRewardScreen()
		{
			// Day count 3 with one finished quest, so a quest row remains once the daily reward is
			// taken.
			var run = Open(new[] { "dqPlayM3a" }, new[] { 3 }, consDays: 3);
			var reward = GameObject.Find(List + "/DailyReward").GetComponent<DailyQuest>();
			// day 3 is a card day: 5 + 3 * (int)2.5 gold, 100 + 3 * 50 silver
			Assert.Equal("11", reward.goldText.text);
			Assert.Equal("250", reward.silverText.text);
			Assert.True(reward.cardImage.gameObject.activeSelf);

			// The daily reward's claim closes the panel for the reward screen; claiming there
			// raises consDailyReceived from 3 to 4 and brings the panel back.
			run.Do("press " + List + "/DailyReward/claimButton", "frames 1");
			Assert.Null(GameObject.Find(Panel));
			Assert.NotNull(GameObject.Find("Canvas/DailyReward(Clone)"));
			run.Do("press Canvas/DailyReward(Clone)/claimButton", "frames 2");
			Assert.Equal(4, ServerData.Instance.my_player.consDailyReceived);
			// the panel comes back without the daily reward row, the finished quest on top
			Assert.Null(GameObject.Find(List + "/DailyReward"));
			Assert.Equal("DailyQuest(Clone)", GameObject.Find(List).transform.GetChild(0).name);
		}

		[Fact]
		public void AtMidnightTheRowsAreRefilledFromAFreshDraw()
		{
			var run = Open(new[] { "dqPlayM3a", "dqWinM3a", "dqPowerA" }, new[] { 3, 1, 2 });
			List<DailyQuest> rows = Rows();
			// the countdown runs to one second after the next midnight
			DateTime now = DateTime.UtcNow;
			// Expected seconds until one second past the next UTC midnight; at 23:00:00 this gives
			// 3601.
			double expected = (now.Date.AddDays(1).AddSeconds(1) - now).TotalSeconds;
			// The text after the last '>' is H:M:S; for example "01:00:01" gives 3600 + 0 + 1 =
			// 3601, which may be off by up to 3 s from the expected value.
			string[] hms = GameObject.Find(Panel + "/refreshButton/timerText").GetComponent<Text>().text.Split('>').Last().Split(':');
			double shown = int.Parse(hms[0]) * 3600 + int.Parse(hms[1]) * 60 + int.Parse(hms[2]);
			Assert.InRange(shown - expected, -3, 3);

			// the countdown's end
			var manager = UnityEngine.Object.FindObjectOfType(typeof(DailyQuestManager)) as DailyQuestManager;
			// ResetDailies is called directly rather than waiting for the countdown.
			EngineHost.Run(() => manager.ResetDailies());
			run.Do("frames 2");
			PlayerData p = ServerData.Instance.my_player;
			Assert.Equal(3, p.dailyQuestIds.Count);
			Assert.Equal(new[] { 0, 0, 0 }, p.dailyQuestProgress);
			// The same DailyQuest components are expected back, so the rows are refilled and not
			// recreated.
			Assert.Equal(rows, Rows());
			// Both sides are sorted because the draw order is not fixed.
			Assert.Equal(p.dailyQuestMeta.Select(q => q.name + " 0/" + q.amountCompleted + " PLAY").OrderBy(s => s), Rows().Select(Row).OrderBy(s => s));
			Assert.Equal(p.dailyQuestIds, Saved().Get<IList<string>>("dailyQuests"));
		}
	}
}
