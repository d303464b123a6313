/*
 * Builds and runs the daily quests dialog. If the home screen allows it, it first sets up the
 * daily login reward card, then starts a countdown to the next server midnight and creates one
 * DailyQuest card per quest under mainPanel, initialising each with its progress. When the
 * countdown ends, ResetQuest hides all cards, clears and reloads the player's quests, waits for
 * dailyQuestLoaded and calls Init again with stillInDailyWindow true, which reuses the existing
 * cards.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Parse;

public class DailyQuestManager : MonoBehaviour {

	//gameobjs
	public GameObject mainPanel, blocker;
	
	//textobjs
	public Text timerText;

	//lists
	List<DailyQuest> dailyQuestList = new List<DailyQuest>();

	HomeScreenManager homeScreen;
	bool hasDailyReward = false;
	public GameObject dailyReward;

	// Use this for initialization
	void Start () {
	}


	public void Init(List<DailyQuestsMeta> questList, List<int> progress, bool stillInDailyWindow = false){
		homeScreen = FindObjectOfType(typeof(HomeScreenManager)) as HomeScreenManager;
		if(homeScreen)
		{
			if(homeScreen.CanClaimDaily())
			{
				dailyReward.SetActive(true);
				int days = ServerData.Instance.my_player.consDailyReceived;
				// Each consecutive day adds the base amount times dailyRate, cut to an int. For
				// example, base 100, rate 0.1 and 3 days give 100 + 3 × 10 = 130.
				int gold = Values.dailyGold + (days * (int)(Values.dailyGold * Values.dailyRate));
				int silver = Values.dailySilver + (days * (int)(Values.dailySilver * Values.dailyRate));
				bool hasCard = false;
				// A card is included only on the two day counts listed in dailyRewardCardDays.
				if(days == Values.dailyRewardCardDays[0] || days == Values.dailyRewardCardDays[1])
				{
					hasCard = true;
				}
				dailyReward.GetComponent<DailyQuest>().InitDailyReward(silver, gold, hasCard);
				hasDailyReward = true;
			}
			else
			{
				dailyReward.SetActive(false);
			}
		}
		Util.AddCloseDialogToBackButton(CloseButton);
		DateTime now = ServerData.Instance.GetCurrentServerTime();
		Debug.Log("current Date: " + now);
		DateTime tomorrow = now.AddDays(1);
		Debug.Log("Next Date: " + tomorrow);
		// Removes tomorrow's hours, minutes and seconds and adds one second back. For example, now
		// 14:30:20 gives 00:00:01 on the next day.
		DateTime midnight = tomorrow.AddHours(-tomorrow.Hour).AddMinutes(-tomorrow.Minute).AddSeconds(-tomorrow.Second + 1);
		Debug.Log ("Midnight: " + midnight);
		TimeSpan timeLeft = midnight.Subtract (now);
		double timeInSeconds = timeLeft.TotalSeconds;
		StartCoroutine (Util.CountDown (timeInSeconds, timerText, () => {
			ResetDailies ();
		}, "<color=black>Time Left: </color>"));

		int amt = questList.Count;
		Debug.Log ("AMOUNT :" + amt);
		// Cards are created only on the first call; a reset passes true and re-initialises the
		// cards already in dailyQuestList.
		if(!stillInDailyWindow)
		{
		// instantiate daily quest items to be added to panel
		for(int i = 0; i < amt; i++){
			GameObject dailyQuest = Instantiate(Resources.Load<GameObject>("Prefabs/DailyQuest/DailyQuest")) as GameObject;
			dailyQuest.transform.SetParent(mainPanel.transform, false);

			DailyQuest data = dailyQuest.GetComponent<DailyQuest>();
			
			dailyQuestList.Add(data);
		}
		}
		if(questList.Count <= 0){
			for(int i = 0; i < amt; i++){
				dailyQuestList[i].Init(0,null);
			}
		}else{
			int index = 0;
			if(amt < questList.Count)
			{
				amt = questList.Count;
			}
			for(; index < amt; index++)
			{
				if(index < questList.Count)
				{
					// progress is indexed in step with questList. stillInDailyWindow goes through
					// as newQuestAvailable so that cards hidden during a reset get their normal
					// look back.
					dailyQuestList[index].Init(progress[index],questList[index],stillInDailyWindow,hasDailyReward);
				}else{
					dailyQuestList[index].Init(0,null);
				}
			}
		}
		
	}

	public void CloseButton()
	{
		// Lets the home screen re-check quest state before the dialog is destroyed.
		if(homeScreen) { homeScreen.CheckDailyQuest(); }
		Util.ResetPhysicalBackButton();
		Destroy(gameObject);
	}

	public void ResetDailies()
	{
		StartCoroutine(ResetQuest());
	}

	IEnumerator ResetQuest()
	{
		//loop through the list and hide all quest objects
		for(int i = 0; i < dailyQuestList.Count; i++){
			// Every card becomes a placeholder while the new list loads.
			dailyQuestList[i].Hide();
		}
		//clear daily quest lists in serverdata
		ServerData.Instance.my_player.ClearDailyQuests ();
		//reload daily quest list from parse
		ServerData.Instance.LoadDailyQuests (true);
		//wait for that list to be done loading
		while(!ServerData.Instance.dailyQuestLoaded){
			yield return null;
		}

		// The reloaded player lists feed the same Init, reusing the existing cards.
		Init (ServerData.Instance.my_player.dailyQuestMeta, ServerData.Instance.my_player.dailyQuestProgress, true);
	}
}
