using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;
using static Game.Tests.InScene;

namespace Game.Tests
{
	public class Match3Tests
	{
		static bool Over { get { return M3.youWin.enabled || M3.youLose.enabled; } }
		static ParseObject Quest { get { return ParseStore.All("playerQuest").First(q => q.ObjectId == "pq01"); } }

		// Runs frames until the board waits for a move (idle) or the round is over.
		static void Settle(PlayRun run)
		{
			for (int n = 0; n < 600 && !Over && Field<int>("gameState") != 0; n++) run.Do("frames 1");
		}

		static PlayRun Start()
		{
			var run = new PlayRun("match3").Do("wait 1");	// the opening check runs after 0.8 s
			Settle(run);
			return run;
		}

		// Today's daily quests: play a match-3 round, win one.
		static void MatchQuestsToday()
		{
			Me.ClearDailyQuests();
			foreach (var q in ServerData.Instance.dailyQuestPool.Where(q => q.stage == 1 && q.questType <= 2))
			{
				Me.dailyQuestIds.Add(q.objectId);
				Me.dailyQuestMeta.Add(q);
				Me.dailyQuestProgress.Add(0);
			}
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

		// The first swap with the next cell right or down whose runs pass the test, as a drag command.
		static string Move(Func<List<int>, bool> good)
		{
			int[,] t = Types();
			for (int k = 0; k < 72; k++)
			{
				int i = k / 12, j = k / 2 % 6, i2 = i + 1 - k % 2, j2 = j + k % 2;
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
		public void RoundPlayedToAWinOnANewSubLocationSavesItsQuestAndOpensTheRewardWindow()
		{
			var run = new PlayRun("match3");
			Me.episodeIdx = 2;	// Mountain Pass (qm1d), never played: the round makes its record
			EngineHost.Run(() => Util.loadScene("Match3"));
			run.Do("frames 1", "wait 1");
			Settle(run);
			int silver = Me.silver, gold = Me.gold, xp = Me.xp, cards = ParseStore.All("playerCard").Count;
			MatchQuestsToday();
			Assert.Equal(36, Board.Cast<ItemScript>().Count(s => s != null));
			Assert.Equal(2, Enemies.Select(e => e.cardMeta.objectID).Distinct().Intersect(new[] { "cmDrake", "cmGoblin", "cmLich" }).Count());

			PlayToWin(run);
			Assert.True(M3.youWin.enabled && !M3.youLose.enabled && M3.userCard.health > 0);
			run.Do("wait 12", "show");

			// rewards of qm1d: 180 silver, 2 gold, 45 xp and the card of its list
			var quest = ParseStore.All("playerQuest").Single(q => q.Get<ParseObject>("questMapId").ObjectId == "qm1d");
			Assert.Equal(1, quest.Get<int>("numWins"));
			Assert.Equal(new[] { "cmDrake" }, quest.Get<IList<string>>("rewardsArray"));
			Assert.Equal("cmDrake", M3.rewardWindow.rewardCard.cardMeta.objectID);
			Assert.Equal(cards + 1, ParseStore.All("playerCard").Count);
			Assert.Equal(new[] { silver + 180, gold + 2, xp + 45 }, new[] { Me.silver, Me.gold, Me.xp });
			Assert.Contains("silverAmt: 180", run.Output.ToString());
			Assert.Contains("goldAmt: 2", run.Output.ToString());
			Assert.Equal("You Win", M3.rewardWindow.congratsText.text);
			Assert.Equal(new[] { 1, 1 }, Me.dailyQuestProgress);	// played, won
		}

		// Sets the board's types, rows top to bottom: a, b, c types of no card, E the first opponent's, U the user's.
		static void Arrange(params string[] rows)
		{
			var free = Enumerable.Range(0, Values.symbolNames.Length).Except(Enemies.Concat(new[] { M3.userCard }).Select(c => c.symbolType)).ToList();
			for (int j = 0; j < 6; j++)
				for (int i = 0; i < 6; i++)
				{
					char c = rows[j][i];
					Board[i, j].type = c == 'E' ? Enemies[0].symbolType : c == 'U' ? M3.userCard.symbolType : free[c - 'a'];
				}
		}

		// Drags and runs the turn to its end; gives the combo counts shown meanwhile.
		static List<string> Turn(PlayRun run, string drag)
		{
			var shown = new List<string>();
			run.Do(drag, "frames 1");
			for (int n = 0; n < 600 && Field<int>("gameState") != 0; n++)
			{
				run.Do("frames 1");
				shown.Add(M3.comboTextFade.comboText == null ? "" : M3.comboTextFade.comboText.text);
			}
			return shown;
		}

		[Fact]
		public void MatchesHitOrHealByTheirSymbolAndCascadesCountAsCombos()
		{
			var run = Start();
			M3.userCard.health = 30;
			Enemies[0].health = Enemies[1].health = 40;
			// a run of a type no card has, and the fall lines up a second run: weak shots at both, both shoot back
			Arrange("abcabc", "bcabca", "caacab", "abcaac", "bcabca", "aabcab");
			Assert.Contains("2X", Turn(run, "drag \"[2 5]\" \"[2 4]\""));
			Assert.True(Enemies[0].health < 40 && Enemies[1].health < 40 && M3.userCard.health < 30);
			Assert.Equal(36, Board.Cast<ItemScript>().Count(s => s != null));

			// a run of the first opponent's symbol hits it alone, and nobody shoots back
			int user = M3.userCard.health, foe0 = Enemies[0].health, foe1 = Enemies[1].health;
			Arrange("abcabc", "bcabca", "cabcab", "abcabc", "bcEbca", "EEbcab");
			Turn(run, "drag \"[2 5]\" \"[2 4]\"");
			Assert.Equal(foe0 - 5, Enemies[0].health);
			Assert.Equal(new[] { foe1, user }, new[] { Enemies[1].health, M3.userCard.health });

			// a run of the user's symbol heals, by a tenth of the user's max health
			Arrange("abcabc", "bcabca", "cabcab", "abcabc", "bcUbca", "UUbcab");
			Turn(run, "drag \"[2 5]\" \"[2 4]\"");
			Assert.Equal(user + 5, M3.userCard.health);

			// runs of two types no card has at once: half of each hits every opponent, as hard as a run of its own symbol
			foe0 = Enemies[0].health;
			foe1 = Enemies[1].health;
			Arrange("abcabc", "bcabca", "cabcab", "abcabc", "aabcab", "bbacab");
			Turn(run, "drag \"[2 5]\" \"[2 4]\"");
			Assert.Equal(new[] { foe0 - 5, foe1 - 5 }, new[] { Enemies[0].health, Enemies[1].health });
		}

		[Fact]
		public void SwapsWithoutAMatchBringTheOpponentsShotsUntilTheUserLoses()
		{
			var run = Start();
			MatchQuestsToday();
			int silver = Me.silver, gold = Me.gold, xp = Me.xp;
			var foes = Enemies.Select(e => e.health).ToArray();
			for (int turn = 0; turn < 40 && !Over; turn++)
			{
				int user = M3.userCard.health;
				Turn(run, Move(r => r.Count == 0));
				Assert.True(M3.userCard.health < user);
			}
			Assert.True(M3.youLose.enabled && !M3.youWin.enabled);
			Assert.Equal(foes, Enemies.Select(e => e.health).ToArray());
			run.Do("wait 1");
			Assert.Equal(2, Quest.Get<int>("numLoses"));
			Assert.Equal(2, Quest.Get<int>("numWins"));
			Assert.Equal(new[] { silver + 50, gold, xp + 15 }, new[] { Me.silver, Me.gold, Me.xp });
			Assert.Equal("You Lose", M3.rewardWindow.congratsText.text);
			Assert.Equal(new[] { 1, 0 }, Me.dailyQuestProgress);
		}

		static string Message { get { return M3.genericMessage.gameObject.activeSelf ? M3.genericMessage.msgText.text : null; } }

		[Fact]
		public void ANewPlayerIsGuidedThroughTheTutorialToAWinAndTheNextBoardOffersAReplay()
		{
			var run = new PlayRun("match3");
			Me.questTutDone = false;
			run.Do("frames 2");
			Assert.StartsWith("Welcome to the match 3", Message);
			run.Do("tap okButton", "frames 2");
			Assert.Equal("Match 3 of any symbol to initiate an attack.", Message);
			var before = Types();
			run.Do("drag \"[3 3]\" \"[3 4]\"", "frames 5");	// not a marked symbol
			Assert.Equal(before, Types());
			Turn(run, "drag \"[2 1]\" \"[2 0]\"");
			run.Do("frames 3");
			Assert.Equal("Match 3 of an opponent's symbols to attack him and get a bonus", Message);
			Turn(run, "drag \"[1 2]\" \"[0 3]\"");
			run.Do("frames 2");
			Assert.Equal("Match 3 of your symbol to heal yourself", Message);
			Turn(run, "drag \"[4 5]\" \"[5 5]\"");
			Assert.StartsWith("You have learned", Message);
			run.Do("tap okButton", "frames 2");
			PlayToWin(run);
			Assert.True(M3.youWin.enabled);
			Assert.Equal(1, PlayerPrefs.GetInt("secondMatch3"));
			// qm1a's reward list is used up: a common artifact, not added to the list
			Assert.Contains(M3.rewardWindow.rewardCard.cardMeta.objectID, new[] { "caAmulet", "caTome" });
			Assert.Equal(2, Me.questsDict["qm1a"].rewardsArray.Count);

			// the reward window's tutorial ends it (its own job); the next board offers a replay
			Me.questTutDone = true;
			EngineHost.Run(() => Util.loadScene("Match3"));
			run.Do("frames 3");
			Assert.Equal("Do you want to replay the Match 3 tutorial?", GameObject.Find("2BtnGenericMessage(Clone)").GetComponent<GenericMsgScr>().msgText.text);
		}

		[Fact]
		public void AUserFallingWithTheLastOpponentLoses()
		{
			var run = Start();
			M3.userCard.health = Enemies[0].health = Enemies[1].health = 0;
			M3.checkGameState = true;
			run.Do("frames 1");
			Assert.True(M3.youLose.enabled && !M3.youWin.enabled);
		}
	}
}
