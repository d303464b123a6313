using UnityEngine;

namespace Play
{
	/// <summary>The hidden-object round: HiddenGame with its background, bottom panel and item slots, clock and
	/// turns, hint button and area, the intro and fade objects, the two offer dialogs, the tutorial button and
	/// panel, the reward window, and the prefabs it loads. The player is sent to the hidden-object quest
	/// "Hermit's Hut" (qm1e) as the quest map would, its quest record made on start as the replay makes it.</summary>
	[Scene("hidden", "HiddenObject")]
	public static class HiddenScene
	{
		public static void Build(Host host)
		{
			EngineHost.SetLoadedLevel(Values.scenes[Values.scn_hiddenObj]);
			Make.Camera();
			Prefabs();
			PlayerData me = ServerData.Instance.my_player;
			me.seasonIdx = 1; me.episodeIdx = 2; me.locationIdx = 1; me.subLocationIdx = 0;
			Match3Scene.RoundStart();

			var g = Make.Add<HiddenGame>("HiddenGame");
			g.BG = Make.Add<SpriteRenderer>("BG", null, 0, 0.5f);
			g.BGloadText = Make.TextMesh("BGloadText", null, 0, 0.5f);
			g.BGloadText.text = "Loading...";
			g.panel = Make.Sprite("panel", null, 0, -4.2f);
			g.panel.transform.localScale = new Vector3(12, 1.2f, 1);
			g.itemPanel = Make.Obj("itemPanel");
			g.shownItemPosArr = new GameObject[6];
			for (int i = 0; i < 6; i++) g.shownItemPosArr[i] = Make.Obj("itemPos" + i, g.itemPanel, -5 + 2 * i, -4.2f);
			g.itemsMesh = Make.TextMesh("itemsMesh", g.itemPanel, 7, -4.2f);
			g.timeMesh = Make.TextMesh("timeMesh", Make.Obj("clock", null, -3, 4.3f));
			g.turnsMesh = Make.TextMesh("turnsMesh", Make.Obj("heart", null, -1, 4.3f));
			g.modePos1 = Make.Obj("modePos1", null, -1, 0.5f).transform;
			g.modePos2 = Make.Obj("modePos2", null, 1, 0.5f).transform;
			g.modesText = Make.TextMesh("modesText", null, 0, 1.5f);
			g.modesText.text = "Modes:";
			g.gameStatus = Make.TextMesh("gameStatus", null, 0, 1);

			g.hint = Make.Sprite("hintBtn", null, 7.5f, 4.3f);
			g.hintArea = Make.Add<SpriteRenderer>("hintArea");
			g.hintArea.sprite = Resources.Load<Sprite>("hintArea");
			g.hintArea.transform.localScale = new Vector3(2, 2, 1);
			g.hintPartles = Make.Add<ParticleSystem>("hintParticles", g.hintArea.gameObject);
			g.removedTimeFadeOut = Make.Add<FadeOut>("removedTime", null, -3, 3.6f);
			g.removedTimeFadeOut.gameObject.AddComponent<TextMesh>();
			g.removedTimeFadeOut.delay = 0.5f;
			g.removedTimeFadeOut.riseSpeed = 1;
			g.removedTimeFadeOut.gameObject.SetActive(false);

			g.introBG = Make.Add<SpriteRenderer>("introBG").gameObject;
			g.introBG.AddComponent<FadeOut>();
			g.introText = Make.TextMesh("introText", g.introBG, 0, 2.5f);
			g.introText.text = "Find the hidden items";
			g.gameEndFadeOut = Make.Add<SpriteRenderer>("gameEndFadeOut");
			g.gameEndFadeOut.gameObject.SetActive(false);

			g.youNeedDialog = Dialog("youNeedDialog");
			g.outOfTimeDialog = Dialog("outOfTimeDialog");
			g.tutorialBtnObj = Make.Sprite("tutorialBtn", null, -5, 4.3f).gameObject;
			var tut = Make.Sprite("tutorialPanel", null, 0, 0.5f);
			tut.transform.position = new Vector3(0, 0.5f, -1);
			tut.transform.localScale = new Vector3(6, 4, 1);
			g.tutorialPanelScr = tut.gameObject.AddComponent<GenericMsgScr>();
			tut.gameObject.SetActive(false);

			var back = Make.Sprite("backBtn", null, -8.2f, 4.3f).gameObject;	// hit by the round's raycasts too
			back.AddComponent<BoxCollider2D>();
			g.backBtn = back.AddComponent<BackButton>();
			g.backBtnObj = back;
			g.rewardWindow = RewardWindowParts.Build();
		}

		static void Prefabs()
		{
			// items of every background, on a grid over the background; numbers as the quest data gives them
			for (int bg = 1; bg <= 5; bg++)
				for (int k = 1; k <= 42; k++)
				{
					string path = "prefabs/hiddenObject/BG" + bg + "/" + k;
					float x = -4.5f + (k - 1) % 7 * 1.5f, y = 3 - (k - 1) / 7;
					Make.Prefab(path, o =>
					{
						o.transform.position = new Vector3(x, y, 0);
						o.transform.localScale = new Vector3(0.6f, 0.6f, 1);
						o.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/" + path);
						o.AddComponent<BoxCollider>();
						o.AddComponent<HOScript>();
					});
				}
			Make.Prefab("prefabs/hiddenObject/itemBG", o =>
			{
				o.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("itemBG");
				o.transform.localScale = new Vector3(1.1f, 1.1f, 1);
				Make.Add<SpriteRenderer>("itemImg", o);
				Make.Add<SpriteRenderer>("isComplete", o).color = new Color(1, 1, 1, 0);
			});
			Make.Prefab("prefabs/hiddenObject/missedTouch", o => o.AddComponent<SpriteRenderer>());
		}

		/// <summary>A No / Yes message box in front of the background.</summary>
		static GenericMsgScr Dialog(string name)
		{
			var o = Make.Add<SpriteRenderer>(name, null, 0, 0.5f).gameObject;
			o.transform.position = new Vector3(0, 0.5f, -2);
			var msg = o.AddComponent<GenericMsgScr>();
			msg.msgText = Make.TextMesh("msgText", o, 0, 0.5f);
			msg.noButton = Make.Sprite("noButton", o, -1.2f, -0.8f).gameObject;
			msg.noText = Make.TextMesh("noText", msg.noButton);
			msg.yesButton = Make.Sprite("yesButton", o, 1.2f, -0.8f).gameObject;
			msg.yesText = Make.TextMesh("yesText", msg.yesButton);
			o.SetActive(false);
			return msg;
		}
	}
}
