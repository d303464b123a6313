using UnityEngine;
using UnityEngine.UI;

namespace Play
{
	/// <summary>The home screen: HomeScreenManager over the "Canvas" with its daily quest button and blocker,
	/// the top bar, "soundObj"; the daily quest panel (rows list with the daily reward row first, the refresh
	/// button holding the countdown, close button), the quest row, the daily reward screen and the reward window they open.</summary>
	[Scene("quests", "HomeScreen")]
	public static class QuestsScene
	{
		/// <summary>The home screen's HomeScreenManager over the "Canvas" with its blocker, and the top bar.</summary>
		public static HomeScreenManager Home()
		{
			EngineHost.SetLoadedLevel(Values.scenes[Values.scn_homeScreen]);
			Make.Camera();
			TopBar_Canvas bar = StoreScene.TopBar(Make.Obj("TopBar_Canvas"));
			HomeScreenManager home = Make.Add<HomeScreenManager>("HomeScreen");
			home.topBar = bar;
			home.mainPanel = Make.Add<Canvas>("Canvas").gameObject;
			home.blocker = Make.Obj("blocker", home.mainPanel);
			home.blocker.SetActive(false);
			return home;
		}

		public static void Build(Host host)
		{
			Make.Prefab("Prefabs/DailyQuest/DailyQuest", Row);
			Make.Prefab("Prefabs/DailyQuest/DailyQuestPanel", root =>
			{
				var m = root.AddComponent<DailyQuestManager>();
				m.blocker = Make.Add<Image>("blocker", root).gameObject;
				m.mainPanel = Make.Obj("questList", root);
				m.dailyReward = Make.Obj("DailyReward", m.mainPanel);
				Row(m.dailyReward);
				var refresh = Make.Button("refreshButton", root);
				refresh.gameObject.AddComponent<refreshButton>();
				m.timerText = Make.Text("timerText", refresh.gameObject);
				Make.Button("closeButton", root, m.CloseButton);
			});
			Make.Prefab("Prefabs/DailyReward/DailyReward", root =>
			{
				var d = root.AddComponent<DailyReward>();
				d.goldText = Make.Text("goldText", root);
				d.silverText = Make.Text("silverText", root);
				d.cardImage = Make.Add<Image>("cardImage", root);
				Make.Button("claimButton", root, d.OnButtonPressClaim);
			});
			RewardWindowParts.Prefab();

			HomeScreenManager home = Home();
			Make.Button("DailyQuestsButton", home.mainPanel, home.CheckDailyQuest);
			Make.Audio(false);
		}

		/// <summary>A quest row: background, title, reward panel (gold, silver, card), progress, slider,
		/// claw and the PLAY/CLAIM button.</summary>
		static void Row(GameObject root)
		{
			var q = root.AddComponent<DailyQuest>();
			q.bgImg = root.AddComponent<Image>();
			q.mainBGImage = q.bgImg;
			q.clawSprite = Resources.Load<Sprite>("Sprites/DailyQuest/claw");
			q.parchmentSprite = Resources.Load<Sprite>("Sprites/DailyQuest/parchment");
			q.titleText = Make.Text("titleText", root);
			q.rewardPanel = Make.Add<HorizontalLayoutGroup>("rewardPanel", root);
			q.goldPanel = Make.Obj("goldPanel", q.rewardPanel.gameObject);
			q.goldText = Make.Text("goldText", q.goldPanel);
			q.silverPanel = Make.Obj("silverPanel", q.rewardPanel.gameObject);
			q.silverText = Make.Text("silverText", q.silverPanel);
			q.cardImage = Make.Add<Image>("cardImage", q.rewardPanel.gameObject);
			q.progressText = Make.Text("progressText", root);
			q.slider = Make.Add<Slider>("slider", root);
			q.fillArea = Make.Add<Image>("fill", q.slider.gameObject);
			q.clawImage = Make.Add<Image>("clawImage", root);
			q.clawImage.gameObject.SetActive(false);
			q.claimButton = Make.Button("claimButton", root, q.OnButtonPressed);
			Make.Text("Text", q.claimButton.gameObject);
		}
	}
}
