/*
 * Checks the season map built by GenerateEpisodes: episode and trophy slot order, locks and unlock
 * timers, season switching by arrows and event button, the new-player tutorial, and the season
 * reward trophy. Player fields are set after each PlayRun is made and before its frames run, so
 * the map is built from them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.InScene;

namespace Game.Tests
{
	public class EpisodesTests
	{
		static GenerateEpisodes Map { get { return (GenerateEpisodes)UnityEngine.Object.FindObjectOfType(typeof(GenerateEpisodes)); } }
		/// <summary>
		/// A lock is a "Lock(Clone)" child; FindChild returns null when there is none.
		/// </summary>
		static bool Locked(string episode) { return GameObject.Find(episode).transform.FindChild("Lock(Clone)") != null; }
		/// <summary>
		/// The Timer child is looked up directly, so each episode is expected to have one; only its
		/// active flag matters.
		/// </summary>
		static bool Timer(string episode) { return GameObject.Find(episode).transform.FindChild("Timer").gameObject.activeSelf; }
		static bool Active(string name) { return GameObject.Find(name) != null; }

		static string[] Slots()
		{
			Transform top = Map.topPanel.transform, bot = Map.botPanel.transform;
			// Slots alternate between panels: even indexes come from the top, odd ones from the
			// bottom, so top Ep0, Ep1, Ep3 and bottom Reward, Ep2, Reward give the expected six.
			// This order assumes the top panel has as many children as the bottom or one more.
			return Enumerable.Range(0, top.childCount + bot.childCount)
				.Select(i => (i % 2 == 0 ? top.GetChild(i / 2) : bot.GetChild(i / 2)).name).ToArray();
		}

		[Fact]
		public void SeasonMapShowsEpisodesLocksAndTrophiesAndOpensAnEpisode()
		{
			var run = new PlayRun("episodes").Do("frames 2");
			Assert.Equal(new[] { "Episode 0", "Season Reward", "Episode 1", "Episode 2", "Episode 3", "Season Reward" }, Slots());
			Assert.Equal(5, Map.midPanel.transform.childCount);
			// lock index 1: the first episode with a quest not yet won
			Assert.Equal(new[] { false, false, true, true }, new[] { "Episode 0", "Episode 1", "Episode 2", "Episode 3" }.Select(Locked));
			Assert.Equal("Season 1", Map.seasonText.text);
			Assert.Equal(new[] { "0/3 Mid Season Rewards", "0/3 Season Rewards" },
				Map.episodes.Where(e => e.name == "Season Reward").Select(e => e.transform.FindChild("Info").GetComponent<Text>().text));
			Assert.True(Active("ArrowLeft") && Active("ArrowRight") && Active("EventButton"));

			run.Do("press \"Episode 1\"");
			Assert.Equal(1, Me.episodeIdx);
			// The scene load is checked in the run's output, not by an actual scene change.
			Assert.Contains("scene: " + Values.scenes[Values.scn_quests], run.Output.ToString());	// the level load asked for
		}

		[Fact]
		public void ArrowsAndEventButtonSwitchTheSeasonWithinItsBounds()
		{
			// The right arrow moves from season 1 to 2 and is hidden at the last season.
			var run = new PlayRun("episodes").Do("frames 2", "tap ArrowRight", "frames 1");
			Assert.Equal(2, Me.seasonIdx);
			Assert.Equal("Season 2", Map.seasonText.text);
			Assert.Equal(6, Slots().Length);
			Assert.False(Active("ArrowRight"));

			run.Do("tap ArrowLeft", "frames 1");
			Assert.Equal(1, Me.seasonIdx);
			Assert.Equal("Episode 3", Slots()[4]);

			// The event button goes to season index 0, which has no left arrow or event button.
			run.Do("press EventButton", "frames 1");
			Assert.Equal(0, Me.seasonIdx);
			Assert.Equal("Harvest Moon Event", Map.seasonText.text);
			Assert.Equal(new[] { "Episode 0" }, Slots());	// no trophy slots in the event season
			Assert.Equal(0, Map.midPanel.transform.childCount);
			Assert.False(Active("ArrowLeft") || Active("EventButton"));
			Assert.True(Active("ArrowRight"));
		}

		[Fact]
		public void LevelDateAndLockIndexEachLockAnEpisodeAndATimerEndsAtItsDate()
		{
			var run = new PlayRun("episodes");
			// The season is set before the frames, so the map opens on season 2 with the player's
			// level still too low.
			Me.seasonIdx = 2;
			run.Do("frames 2");
			// level 3 is below the level season 2 needs
			Assert.True(Locked("Episode 0"));

			// A fresh PlayRun for the second scenario, this time with the unlock level reached.
			run = new PlayRun("episodes");
			Me.seasonIdx = 2;
			Me.level = Values.season2UnlockLevel;
			// Episode 3 gets an unlock date 2 s ahead, so its timer should run out during the wait
			// below.
			ServerData.Instance.seasonsDict[2].myEpisodes[3].locationsList[0].subLocations[0].episodeUnlockDate = DateTime.UtcNow.AddSeconds(2);
			run.Do("frames 2");
			Assert.False(Locked("Episode 0"));
			Assert.True(Locked("Episode 1") && Timer("Episode 1"));	// date far ahead
			Assert.True(Locked("Episode 2") && !Timer("Episode 2"));	// past the lock index
			Assert.True(Timer("Episode 3"));
			// After 3 s episode 3's timer has ended at its date, while episode 1's far date keeps
			// its timer running.
			run.Do("wait 3");
			Assert.False(Timer("Episode 3"));
			Assert.True(Timer("Episode 1"));
		}

		[Fact]
		public void NewPlayerIsPutOnSeasonOneWithTheTutorialAndTheOtherControlsOff()
		{
			var run = new PlayRun("episodes");
			// With the quest tutorial not done, season 2 is overridden back to season 1.
			Me.questTutDone = false;
			Me.seasonIdx = 2;
			run.Do("frames 3");
			Assert.Equal(1, Me.seasonIdx);
			Assert.Equal("Season 1", Map.seasonText.text);
			Assert.StartsWith("Something strange", Map.tutorialMsgScr.msgText.text);
			Assert.True(Active("TutorialMsg") && Active("TutorialArrow") && Active("CanvasMask") && Active("TopBarMask"));
			Assert.False(Active("ArrowLeft") || Active("ArrowRight") || Active("EventButton"));
			Assert.False(Map.backBtn.enabled || Map.nextQuestBtn.enabled);
			Assert.False(GameObject.Find("ChatButton").GetComponent<Button>().interactable);
		}

		[Fact]
		public void TrophyShowsTheClaimedRewardsAndHoldsTheEpisodesUntilASecondAfterClosing()
		{
			var run = new PlayRun("episodes");
			// Two mid-season rewards claimed in the first slot give the "2/3" in the message.
			Me.seasonMiddleRewardClmd[0] = 2;
			// to season 2 and back first: the map is built anew each time
			run.Do("frames 2", "tap ArrowRight", "frames 1", "tap ArrowLeft", "frames 1", "press \"Season Reward\"");
			Assert.Equal(6, Map.episodes.Count);
			Assert.EndsWith("You have received 2/3 Mid Season Rewards", Map.tutorialMsgScr.msgText.text);
			Func<bool> buttonsOn = () => Map.episodes.All(e => e.GetComponent<Button>().enabled);
			Assert.True(Map.episodes.All(e => !e.GetComponent<Button>().enabled));

			run.Do("tap TutorialMsg");
			Assert.False(Active("TutorialMsg"));
			// Episode buttons come back about a second after closing: still off at 0.8 s, on by
			// 1.1 s.
			run.Do("wait 0.8");
			Assert.False(buttonsOn());
			run.Do("wait 0.3");
			Assert.True(buttonsOn());
		}
	}
}
