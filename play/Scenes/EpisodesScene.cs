/*
 * Builds the episode selection level. GenerateEpisodes sits on the scroll view's content and gets
 * its panels, the registered episode button and line prefabs, the lock image, and the tutorial
 * masks, message and arrow. It also gets the back and next-quest colliders, the season arrows and
 * label, and the event quests. The level's music, sound and chat button are added last.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>The episode map: GenerateEpisodes on the scroll panel, its prefabs, tutorial pieces,
	/// season arrows and label, the event-quest button, back button, music, sound and chat button.</summary>
	[Scene("episodes", "EpisodeSelection")]
	public static class EpisodesScene
	{
		public static void Build(Host host)
		{
			// Sets the level name that Show prints and that the scripts compare with
			// Values.scenes.
			EngineHost.SetLoadedLevel(Values.scenes[Values.scn_epiSelection]);
			Make.Camera();
			var canvas = Make.Add<Canvas>("Canvas");
			canvas.gameObject.AddComponent<RectTransform>();
			var bg = Make.Add<Image>("Background", canvas.gameObject);
			var scroll = Make.Add<ScrollRect>("Scroll View", canvas.gameObject);

			var gen = Make.Add<GenerateEpisodes>("Episode Panel", scroll.gameObject);
			// One RectTransform is both the scroll view's content and the generator's scroll
			// panel, so whatever the generator lays out is what scrolls.
			gen.scrollPanelTrans = gen.gameObject.AddComponent<RectTransform>();
			scroll.content = gen.scrollPanelTrans;
			gen.scrollRect = scroll;
			gen.backgroundImg = bg.gameObject.AddComponent<RectTransform>();
			gen.topPanel = Make.Obj("Top Panel", gen.gameObject);
			gen.midPanel = Make.Obj("Mid Panel", gen.gameObject);
			gen.midPanelLayOut = gen.midPanel.AddComponent<HorizontalLayoutGroup>();
			gen.botPanel = Make.Obj("Bottom Panel", gen.gameObject);

			// Make.Prefab returns the registered root, so the generator holds the same object that
			// Resources.Load gives for this path.
			gen.episodeButton = Make.Prefab("Prefabs/EpisodeMenu/EpisodeButton", root =>
			{
				root.AddComponent<Image>();
				root.AddComponent<Button>();
				var ev = root.AddComponent<EpisodeValue>();
				// The button's "Info" text starts hidden, and the timer text sits under a "Timer"
				// child.
				Make.Text("Info", root).gameObject.SetActive(false);
				ev.episodeTimeText = Make.Text("TimerText", Make.Obj("Timer", root));
			});
			gen.forwardLine = Make.Prefab("Prefabs/EpisodeMenu/ForwardLine", root => root.AddComponent<Image>());
			gen.backwardLine = Make.Prefab("Prefabs/EpisodeMenu/BackwardLine", root => root.AddComponent<Image>());
			gen.lockImage = Make.Add<Image>("Lock", canvas.gameObject);
			gen.lockImage.gameObject.SetActive(false);

			gen.topBarMask = Make.Obj("TopBarMask", canvas.gameObject);
			gen.topBarMask.SetActive(false);
			gen.canvasMask = Make.Obj("CanvasMask", canvas.gameObject);
			gen.canvasMask.SetActive(false);
			gen.tutorialMsgScr = Make.Add<GenericMsgScr>("TutorialMsg");
			gen.tutorialMsgScr.msgText = Make.TextMesh("MsgText", gen.tutorialMsgScr.gameObject);
			// The collider gives the tutorial message a 6 by 3 area that taps can hit.
			gen.tutorialMsgScr.gameObject.AddComponent<BoxCollider>().size = new Vector3(6, 3, 1);
			gen.tutorialMsgScr.gameObject.SetActive(false);
			gen.arrow = Make.Add<arrowBounce>("TutorialArrow");
			gen.arrow.arrowPointingTo = arrowDirection.down;

			var back = Make.Button("backBtn", canvas.gameObject, gen.EpisodeSelectionBackButton);
			// The back button's 2D collider is stored as backBtn, next to its onClick handler.
			gen.backBtn = back.gameObject.AddComponent<BoxCollider2D>();
			gen.nextQuestBtn = Make.Add<BoxCollider2D>("nextQuestBtn", canvas.gameObject);

			// Season arrows at x -7 and 7, each bouncing toward its own side.
			gen.seasonArrowLeft = Make.Sprite("ArrowLeft", null, -7, 0).gameObject.AddComponent<arrowBounce>();
			gen.seasonArrowLeft.arrowPointingTo = arrowDirection.left;
			gen.seasonArrowRight = Make.Sprite("ArrowRight", null, 7, 0).gameObject.AddComponent<arrowBounce>();
			gen.seasonArrowRight.arrowPointingTo = arrowDirection.right;
			gen.seasonText = Make.Text("SeasonText", canvas.gameObject);

			gen.eventQuests = Make.Add<EventQuests>("EventQuests", canvas.gameObject);
			gen.eventQuests.eventButton = Make.Button("EventButton", canvas.gameObject, gen.eventQuests.OnButtonPressEvent).gameObject;

			// Adds the music and sound objects unless an earlier scene left them in place.
			Make.Audio(true);
			var chat = Make.Button("ChatButton", canvas.gameObject).gameObject.AddComponent<ChatButton>();
			chat.GetComponent<Button>().onClick.AddListener(chat.OnButtonPressChat);
			chat.mainCanvas = canvas;
			// The chat button is given the back button and both season arrows.
			chat.backButton = back.gameObject;
			chat.arrowLeft = gen.seasonArrowLeft.gameObject;
			chat.arrowRight = gen.seasonArrowRight.gameObject;
		}
	}
}
