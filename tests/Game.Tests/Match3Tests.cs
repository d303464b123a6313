using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Parse;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class Match3Tests
	{
		static Match3Mode M3 { get { return (Match3Mode)UnityEngine.Object.FindObjectOfType(typeof(Match3Mode)); } }
		static T Field<T>(string name) { return (T)typeof(Match3Mode).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(M3); }
		static ItemScript[,] Board { get { return Field<ItemScript[,]>("itemsArray"); } }
		static CardObj[] Enemies { get { return Field<CardObj[]>("enemyCards"); } }
		static PlayerData Me { get { return ServerData.Instance.my_player; } }
		static bool Over { get { return M3.youWin.enabled || M3.youLose.enabled; } }
		static ParseObject Quest { get { return ParseStore.All("playerQuest").First(q => q.ObjectId == "pq01"); } }

		// Runs frames until the board waits for a move (idle) or the round is over.
		static void Settle(PlayRun run)
		{
			for (int n = 0; n < 600 && !Over && Field<int>("gameState") != 0; n++) run.Do("frames 1");
		}

		static int[,] Types()
		{
			var t = new int[6, 6];
			foreach (ItemScript s in Board) t[s.i, s.j] = s.type;
			return t;
		}

		// Types with a run of 3 or more in a row or column.
		static IEnumerable<int> Runs(int[,] t)
		{
			for (int i = 0; i < 6; i++)
				for (int j = 0; j < 6; j++)
				{
					if (i < 4 && t[i, j] == t[i + 1, j] && t[i, j] == t[i + 2, j]) yield return t[i, j];
					if (j < 4 && t[i, j] == t[i, j + 1] && t[i, j] == t[i, j + 2]) yield return t[i, j];
				}
		}

		// The first swap with a right or lower neighbour whose runs pass the test, as a drag command.
		static string Move(Func<List<int>, bool> good)
		{
			int[,] t = Types();
			for (int i = 0; i < 6; i++)
				for (int j = 0; j < 6; j++)
					foreach (var d in new[] { (1, 0), (0, 1) })
					{
						int i2 = i + d.Item1, j2 = j + d.Item2;
						if (i2 > 5 || j2 > 5) continue;
						(t[i, j], t[i2, j2]) = (t[i2, j2], t[i, j]);
						bool ok = good(Runs(t).ToList());
						(t[i, j], t[i2, j2]) = (t[i2, j2], t[i, j]);
						if (ok) return "drag \"[" + i + " " + j + "]\" \"[" + i2 + " " + j2 + "]\"";
					}
			return null;
		}

		// Plays moves until the round ends: matches of the living opponents' symbols first, else any match.
		static void PlayToWin(PlayRun run)
		{
			for (int turn = 0; turn < 80 && !Over; turn++)
			{
				Settle(run);
				if (Over) break;
				var targets = Enemies.Where(e => e.health > 0).Select(e => e.symbolType).ToList();
				run.Do(Move(r => r.Any(targets.Contains)) ?? Move(r => r.Count > 0) ?? "frames 1");
			}
		}

		[Fact]
		public void RoundPlayedToAWinSavesTheQuestAndOpensTheRewardWindow()
		{
			var run = new PlayRun("match3");
			int silver = Me.silver, gold = Me.gold, xp = Me.xp;
			var quests = Me.dailyQuestMeta.Select((q, k) => (q.questType, k)).Where(q => q.questType == 1 || q.questType == 2).ToList();
			var progress = Me.dailyQuestProgress.ToList();
			run.Do("wait 1");	// the opening check runs after 0.8 s
			Settle(run);
			Assert.Equal(36, Board.Cast<ItemScript>().Count(s => s != null));
			Assert.Equal(2, Enemies.Select(e => e.cardMeta.objectID).Distinct().Count(id => new[] { "cmGoblin", "cmWraith", "cmDrake" }.Contains(id)));

			PlayToWin(run);
			Assert.True(M3.youWin.enabled);
			Assert.False(M3.youLose.enabled);
			Assert.True(Enemies.All(e => e.health <= 0) && M3.userCard.health > 0);
			run.Do("wait 12", "show");

			// rewards: 100 silver, 1 gold, 30 xp of qm1a; its reward list is used up, so a common artifact
			Assert.Equal(3, Quest.Get<int>("numWins"));
			var rewards = Quest.Get<IList<string>>("rewardsArray");
			Assert.Equal(3, rewards.Count);
			Assert.Contains(rewards[2], new[] { "caAmulet", "caTome" });
			Assert.True(Quest.Get<int>("numStars") >= 2);
			Assert.Equal(new[] { silver + 100, gold + 1, xp + 30 }, new[] { Me.silver, Me.gold, Me.xp });
			Assert.True(M3.rewardWindow.gameObject.activeSelf);
			Assert.Contains("silverAmt: 100", run.Output.ToString());
			Assert.Contains("goldAmt: 1", run.Output.ToString());
			Assert.Equal("You Win", M3.rewardWindow.congratsText.text);
			foreach (var q in quests) Assert.Equal(Math.Min(progress[q.k] + 1, Me.dailyQuestMeta[q.k].amountCompleted), Me.dailyQuestProgress[q.k]);
		}
	}
}
