using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;

/// <summary>
/// Home screen: opens the daily quests, the daily reward screen and the reward window over its
/// main panel, and hands out the player's pending tournament awards.
/// </summary>
public class HomeScreenManager : MonoBehaviour {

	public GameObject mainPanel;
	public TopBar_Canvas topBar;
	// covers the home screen while a reward window is up
	public GameObject blocker;

	public List<ParseObject> playerTourAwards = new List<ParseObject>();

	void Start () {
		StartCoroutine(LoadTourAwards());
	}

	IEnumerator LoadTourAwards() {
		var query = ParseObject.GetQuery("playerTourAward")
			.WhereEqualTo("playerId", ParseObject.CreateWithoutData("player", ServerData.Instance.my_player.playerObjectId));
		var task = query.FindAsync();
		while(!task.IsCompleted)
			yield return null;
		if(sUtil.isNotParseError(task))
			playerTourAwards.AddRange(task.Result);
	}

	/// <summary>
	/// The daily reward can be claimed once per server day.
	/// </summary>
	public bool CanClaimDaily() {
		return ServerData.Instance.GetCurrentServerTime().Date > ServerData.Instance.my_player.lastDailyReward.Date;
	}

	public void OpenDailyReward() {
		GameObject window = Instantiate(Resources.Load<GameObject>("Prefabs/DailyReward/DailyReward")) as GameObject;
		window.transform.SetParent(mainPanel.transform, false);
	}

	/// <summary>
	/// Opens the daily quest panel with the player's quests. The panel's close button calls this
	/// before the panel is destroyed, so an open panel is not opened again.
	/// </summary>
	public void CheckDailyQuest() {
		if(FindObjectOfType(typeof(DailyQuestManager)) == null)
			StartCoroutine(OpenDailyQuests());
	}

	IEnumerator OpenDailyQuests() {
		ServerData.Instance.LoadDailyQuests(false);
		while(!ServerData.Instance.dailyQuestLoaded)
			yield return null;

		GameObject panel = Instantiate(Resources.Load<GameObject>("Prefabs/DailyQuest/DailyQuestPanel")) as GameObject;
		panel.transform.SetParent(mainPanel.transform, false);
		PlayerData player = ServerData.Instance.my_player;
		panel.GetComponent<DailyQuestManager>().Init(player.dailyQuestMeta, player.dailyQuestProgress);
	}

	/// <summary>
	/// The reward window adds the currencies and the card to the player; closing it restores the
	/// main canvas and calls RemoveBlocker.
	/// </summary>
	public void CreateRewardWindow(int silver, int gold, int xp, string rewardCardId = null) {
		blocker.SetActive(true);
		mainPanel.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;

		GameObject window = Instantiate(Resources.Load("Prefabs/RewardWindow")) as GameObject;
		window.name = "rewardWindow";
		window.GetComponent<RewardsPF>().init(silver, gold, xp, false, rewardCardId);
		topBar.ChangeGold();
		topBar.ChangeSilver();
	}

	/// <summary>
	/// Gives one tournament award through the reward window and removes it from the server; the
	/// window's close hands out the next one.
	/// </summary>
	public void HandleGettingAwards(ParseObject award) {
		playerTourAwards.Remove(award);
		string cardId = null;
		if(award.ContainsKey("cardMetaId"))
			cardId = sUtil.getParsePointerId(award, "cardMetaId");
		CreateRewardWindow(award.Get<int>("silver"), award.Get<int>("gold"), 0, cardId);
		award.DeleteAsync();
	}

	public void RemoveBlocker() {
		blocker.SetActive(false);
	}
}
