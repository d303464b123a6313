/*
 * Checks the collection screen's rows, read as CollectionDetail components by collectionID: their
 * state, counts, expiry text and claim button. Claims are checked against PlayerData and the
 * ParseStore "playerCollections" and "player" records. ForgetClaims runs after the PlayRun is made
 * but before its first frames, so rows are built with nothing claimed. The last test skips it and
 * expects a recorded claim for ccFirst.
 */
using System;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CollectionTests
	{
		static CollectionDetail Row(string id)
		{
			// First throws if no row with that id is in the scene.
			return UnityEngine.Object.FindObjectsOfType(typeof(CollectionDetail)).Cast<CollectionDetail>().First(r => r.collectionID == id);
		}

		static void ForgetClaims()
		{
			// The records are copied to a list first, so the loop enumerates a fixed snapshot
			// while they are deleted.
			foreach (ParseObject p in ParseStore.All("playerCollections").ToList())
				p.DeleteAsync();
		}

		static CollectionsMeta Meta(string id)
		{
			// Edits to this metadata only take effect if made before the scene's frames build the
			// rows.
			return ServerData.Instance.collectionsList.First(c => c.objectID == id);
		}

		[Fact]
		public void RowsShowTheirStateAndCountAndAClaimGivesTheRewardsAndIsSaved()
		{
			var run = new PlayRun("collection");
			ForgetClaims();
			run.Do("frames 3");
			PlayerData me = ServerData.Instance.my_player;
			int gold = me.gold, silver = me.silver, cards = me.GetCardTotal();

			CollectionDetail first = Row("ccFirst"), dark = Row("ccDark"), relics = Row("ccRelics");
			Assert.Equal(CollectionState.AVAILABLE, first.collectionState);
			Assert.Equal("4/4 COLLECTED", first.collectedText.text);
			Assert.True(first.claimButton.interactable);
			Assert.Same(first.claimSprite, first.buttonImage.sprite);
			Assert.Equal(1f, first.rewardCard.color.a);

			Assert.Equal(CollectionState.AVAILABLE, dark.collectionState);
			// ccDark is available but only 2 of 3 collected, so its button stays off and its
			// reward card is dimmed to half alpha.
			Assert.Equal(2f / 3f, dark.collMeta.collectedPercentage, 4);
			Assert.False(dark.claimButton.interactable);
			Assert.Equal(0.5f, dark.rewardCard.color.a);
			Assert.StartsWith("expires in: ", dark.collectedText.text);

			Assert.Equal(CollectionState.LOCKED, relics.collectionState);
			Assert.True(relics.lockPanel.activeSelf);
			Assert.False(relics.collectedText.gameObject.activeSelf);
			Assert.Equal("Requires level <color=red>5</color> and season <color=red>2</color> to unlock this collection", relics.levelReqText.text);

			// The button is pressed by its full hierarchy path, which goes through the First
			// Friends row.
			run.Do("press \"Canvas/Collections/Content/First Friends/claimButton\"", "frames 2");
			Assert.Equal(CollectionState.CLAIMED, first.collectionState);
			Assert.False(first.claimButton.gameObject.activeSelf);
			Assert.Equal(gold + 10, me.gold);
			Assert.Equal(silver + 500, me.silver);
			Assert.Equal(cards + 1, me.GetCardTotal());
			// Single requires exactly one claim record, pointing at the collection and at the
			// player by object id.
			ParseObject saved = ParseStore.All("playerCollections").Single();
			Assert.Equal("ccFirst", saved.Get<ParseObject>("card_collectionId").ObjectId);
			Assert.Equal(me.playerObjectId, saved.Get<ParseObject>("playerId").ObjectId);
			Assert.Equal(gold + 10, ParseStore.All("player").Single().Get<int>("gold"));

			// the reward window counts up and its next button closes it and takes the blocker down
			Assert.True(GameObject.Find("blocker").activeSelf);
			// The 12-second wait lets the reward window's count-up finish before its next button
			// is tapped.
			run.Do("wait 12", "tap nextButton", "wait 3");
			Assert.Null(GameObject.Find("rewardWindow"));
			Assert.Null(GameObject.Find("blocker"));
		}

		[Fact]
		public void ALimitedCollectionRunningOutLocksUnlessItCanStillBeClaimed()
		{
			var run = new PlayRun("collection");
			ForgetClaims();
			// Both rows get an end 2 s after server time; ccFirst is also made limited, so it now
			// has a countdown.
			DateTime end = ServerData.Instance.GetCurrentServerTime().AddSeconds(2);
			Meta("ccDark").expiredAt = end;
			Meta("ccFirst").isLimited = true;
			Meta("ccFirst").expiredAt = end;
			run.Do("frames 3");
			CollectionDetail first = Row("ccFirst"), dark = Row("ccDark");
			// The newly limited row is expected at the top of the list.
			Assert.Equal(0, first.transform.GetSiblingIndex());
			Assert.StartsWith("expires in: 00:00:0", first.collectedText.text);

			// After 2.5 s both have expired: ccDark, not claimable, locks with EXPIRED, while
			// ccFirst can still be claimed and stays open with a prompt.
			run.Do("wait 2.5");
			Assert.True(dark.lockPanel.activeSelf);
			Assert.False(dark.collectedText.gameObject.activeSelf);
			Assert.Equal("<color=red>EXPIRED</color>", dark.levelReqText.text);
			Assert.False(first.lockPanel.activeSelf);
			Assert.Equal("<color=red>Expired. Claim you reward now!</color>", first.collectedText.text);
			Assert.True(first.claimButton.interactable);
		}

		[Fact]
		public void ARecordedClaimShowsClaimedAndATabChangeClosesSubMenus()
		{
			// Without ForgetClaims the stored claim for ccFirst is loaded.
			var run = new PlayRun("collection").Do("frames 3");
			CollectionDetail first = Row("ccFirst"), dark = Row("ccDark"), relics = Row("ccRelics");
			Assert.Equal(CollectionState.CLAIMED, first.collectionState);
			Assert.Equal("4/4 COLLECTED", first.collectedText.text);
			Assert.False(first.claimButton.gameObject.activeSelf);

			dark.subMenuPanel.SetActive(true);
			GameObject item = new GameObject("item");
			// The tab change must destroy this child; the `item == null` check uses Unity's null
			// test for destroyed objects.
			item.transform.SetParent(dark.subMenuPositions[0], false);
			run.Do("press tabCreatures");
			Assert.False(dark.subMenuPanel.activeSelf);
			Assert.True(item == null);
			Assert.True(dark.gameObject.activeSelf);
			Assert.False(relics.gameObject.activeSelf);
		}
	}
}
