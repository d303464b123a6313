/*
 * Checks the enhancement screen in two modes: the first-time tutorial, which blocks input with
 * masks and messages and moves the arrow, and normal enhancement afterwards. Results are checked
 * through silver, removal of the sacrificed card and the avatar card's level, both in memory and
 * in ParseStore.
 */
using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class EnhancementTutorialTests
	{
		/// <summary>
		/// The first child of EnhanceCardPanel; its Button.enabled shows whether cards can be
		/// picked yet.
		/// </summary>
		static Button FirstCard()
		{
			return GameObject.Find("EnhanceCardPanel").transform.GetChild(0).GetComponent<Button>();
		}

		static EnhancementTutorial Tutorial()
		{
			return GameObject.Find("EnhancementScreen").GetComponent<EnhancementTutorial>();
		}

		/// <summary>
		/// FirstOrDefault gives null once the card's record is deleted.
		/// </summary>
		static ParseObject SavedCard(string id)
		{
			return ParseStore.All("playerCard").FirstOrDefault(c => c.ObjectId == id);
		}

		[Fact]
		public void NewPlayerWalksTheTutorialThroughTheFirstEnhancement()
		{
			var run = new PlayRun("enhance").Do("frames 2");
			PlayerData me = ServerData.Instance.my_player;
			EnhancementTutorial tutorial = Tutorial();
			string sacrifice = me.myCards.Cards.Keys.First();
			Assert.True(tutorial.tutorialMask.activeSelf);
			Assert.False(FirstCard().enabled);

			// Two OK taps step through the opening messages before the cards unlock.
			run.Do("tap OkButton", "tap OkButton");
			Assert.True(FirstCard().enabled);
			Assert.StartsWith("Tap on any of these cards", tutorial.genericMessage.msgText.text);

			run.Do("press EnhanceCard(Clone)");
			// Choosing a card already records the tutorial as done, in PlayerPrefs and in the
			// player record, before any enhancement.
			Assert.Equal(1, PlayerPrefs.GetInt("ActivateEnhanceTutorial"));
			Assert.True(ParseStore.All("player")[0].Get<bool>("enhanceTutDone"));
			// Silver is 2700 at this point; the enhancement below brings the saved value to 2500.
			Assert.Equal(2700, me.silver);
			Assert.False(tutorial.backButton.interactable);
			// one unit above ENHANCE (4, -2), bouncing down toward it
			Vector3 arrow = tutorial.arrow.transform.position;
			Assert.Equal(4f, arrow.x);
			Assert.InRange(arrow.y, -1.31f, -1f);
			Assert.Equal(arrowDirection.down, tutorial.arrow.arrowPointingTo);

			run.Do("press EnhanceButton");
			Assert.StartsWith("Congratulations!", tutorial.genericMessage.msgText.text);
			run.Do("tap OkButton");
			Assert.False(tutorial.genericMessage.gameObject.activeSelf);
			Assert.False(tutorial.tutorialMask3.activeSelf);
			Assert.True(tutorial.backButton.interactable);
			ParseObject saved = ParseStore.All("player")[0];
			Assert.Equal(2500, saved.Get<int>("silver"));
			Assert.Null(SavedCard(sacrifice));
			Assert.Null(me.myCards.getCardbyID(sacrifice));
			// One enhancement leaves the avatar card at level 3.
			Assert.Equal(3, SavedCard(me.avatarCardID).Get<int>("level"));
		}

		[Fact]
		public void PlayerWhoDidTheTutorialEnhancesOnlyWithACardAndTheSilver()
		{
			var run = new PlayRun("enhance");
			PlayerData me = ServerData.Instance.my_player;
			// Both are set before the first frames, so the screen opens in normal mode with silver
			// one short of the cost.
			me.enhanceTutDone = true;
			me.silver = Values.enhanceCost - 1;
			string sacrifice = me.myCards.Cards.Keys.First();
			// Pressing Enhance with no card chosen shows no tutorial message and leaves the cards
			// selectable.
			run.Do("frames 2", "press EnhanceButton");
			Assert.False(Tutorial().genericMessage.gameObject.activeSelf);
			Assert.True(FirstCard().enabled);

			// With a card chosen but one silver short, nothing is spent or deleted.
			run.Do("press EnhanceCard(Clone)", "press EnhanceButton");
			Assert.NotNull(SavedCard(sacrifice));
			Assert.Equal(Values.enhanceCost - 1, me.silver);

			me.silver = Values.enhanceCost;
			// With exactly enhanceCost, the enhancement goes through and leaves 0 silver.
			run.Do("press EnhanceButton");
			Assert.Null(SavedCard(sacrifice));
			Assert.Equal(0, me.silver);
			Assert.Equal(3, SavedCard(me.avatarCardID).Get<int>("level"));
		}
	}
}
