/*
 * Drives one card in the daily quests dialog. The card shows either the daily login reward or a
 * single quest with its rewards and progress, and reacts to its one button. DailyQuestManager sets
 * it up through InitDailyReward or Init, and the button's label (PLAY or CLAIM) then picks what
 * OnButtonPressed does. Claiming a quest runs ChangeDailyQuest: it grants or shows the reward,
 * hides the card, asks ServerData for a replacement and waits up to five seconds, using a
 * client-side pick if no answer comes. It then saves the player and either re-runs Init with the
 * new quest or destroys the card.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Parse;
using UnityEngine.SceneManagement;

public class DailyQuest : MonoBehaviour {

	public Sprite clawSprite;
	public Sprite parchmentSprite;
	public Image bgImg;
	Text buttonText;
	string playText = "PLAY";
	string claimText = "CLAIM";

	public Text titleText;
	public HorizontalLayoutGroup rewardPanel;
	public Text progressText;
	public Button claimButton;
	public GameObject goldPanel;
	public GameObject silverPanel;
	public Text goldText;
	public Text silverText;
	public Image cardImage;
	public Image mainBGImage;
	/// <summary>
	/// Cleared only by InitDailyReward, so a claim from the reward card opens the daily reward
	/// window instead of running the quest claim coroutine.
	/// </summary>
	bool isDailyQuest = true;

	HomeScreenManager homeScreen;

	public DailyQuestsMeta dailyQuest;

	public Slider slider;
	public Image fillArea;
	public Image clawImage;

	/// <summary>
	/// True once Init has shown a quest; false after Init receives no quest.
	/// </summary>
	public bool currentlyOn = false;
	
	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Sets the card up in reward mode, already claimable: red CLAIM button and claw shown. Gold or
	/// silver panels with a zero amount are hidden, and the slider and progress text are hidden
	/// because there is nothing to track.
	/// </summary>
	public void InitDailyReward(int silver, int gold, bool hasCardReward){
		claimButton.gameObject.SetActive(true);
		// The label Text is looked up here because OnButtonPressed compares its text to tell claim
		// from play.
		buttonText = claimButton.GetComponentInChildren<Text> ();
		buttonText.text = claimText;
		claimButton.GetComponent<Image> ().color = Color.red;
		buttonText.color = Color.white;
		
		clawImage.gameObject.SetActive(true);

		titleText.text = "Daily Reward";
		
		if(gold > 0){
			goldText.text = gold.ToString();
		}else{
			goldPanel.SetActive(false);
		}
		
		if(silver > 0){
			silverText.text = silver.ToString();
		}else{
			silverPanel.SetActive(false);
		}

		if(hasCardReward){
			cardImage.gameObject.SetActive(true);
		}else{
			cardImage.gameObject.SetActive(false);
		}
		
		slider.gameObject.SetActive (false);
		progressText.gameObject.SetActive (false);
		isDailyQuest = false;
	}
	
	/// <summary>
	/// newQuestAvailable is true when a card is re-initialised after a claim or a daily reset. It
	/// brings back the parchment look, re-enables the content Hide switched off, and makes the
	/// button white and interactable again after ChangeDailyQuest disabled it.
	/// </summary>
	public void Init(int totalDone, DailyQuestsMeta daily, bool newQuestAvailable = false, bool hasDailyReward = false)
	{
		if (newQuestAvailable) {
			bgImg.sprite = parchmentSprite;
			fillArea.color = Color.white;
			EnableDisableUI (true);

			clawImage.gameObject.SetActive (false);
			claimButton.GetComponent<Image> ().color = Color.white;
			buttonText.color = Color.black;
			claimButton.interactable = true;
			
		}

		claimButton.gameObject.SetActive(true);
		buttonText = claimButton.GetComponentInChildren<Text> ();		
		buttonText.text = playText;
		if (daily != null) {

			dailyQuest = daily;
			titleText.text = daily.name;
			
			if(daily.rewardGold > 0){
				goldText.text = daily.rewardGold.ToString();
			}else{
				goldPanel.SetActive(false);
			}
			
			if(daily.rewardSilver > 0){
				silverText.text = daily.rewardSilver.ToString();
			}else{
				silverPanel.SetActive(false);
			}
			
			// The card image is shown only when the id is found in ServerData's cardsMetaList; an
			// unknown id hides it like having no card reward.
			if(daily.rewardCardId != string.Empty){
				CardMeta card = null;
				if(ServerData.Instance.cardsMetaList.ContainsKey(daily.rewardCardId))
				{
					card = ServerData.Instance.cardsMetaList[daily.rewardCardId];
					card.loadImageToSprite(null,cardImage);
				}else{
					cardImage.gameObject.SetActive(false);
				}
			}else{
				cardImage.gameObject.SetActive(false);
			}
			
			// For example, totalDone 3 and amountCompleted 5 give the text "3/5" and a slider at 3
			// of a maximum of 5.
			progressText.text = totalDone.ToString() + "/" + daily.amountCompleted.ToString ();
			slider.maxValue = daily.amountCompleted;
			slider.value = totalDone;

			// A finished quest turns red with the claw shown. Unless re-initialised after a claim,
			// it moves to first place among its siblings, or to second place when hasDailyReward
			// is set.
			if (totalDone >= daily.amountCompleted) {
				fillArea.color = Color.red;
				clawImage.gameObject.SetActive (true);
				claimButton.GetComponent<Image> ().color = Color.red;
				buttonText.color = Color.white;
				if(!newQuestAvailable){
					if(!hasDailyReward){
						gameObject.transform.SetAsFirstSibling();
					}else{
						gameObject.transform.SetSiblingIndex(1);
					}
				}
			}

			// This label, not a separate flag, is what OnButtonPressed later uses to choose
			// between claiming and playing.
			if (totalDone < daily.amountCompleted) {
				buttonText.text = playText;
			} else {
				buttonText.text = claimText;
			}
			currentlyOn = true;
		} else {
			// With no quest, the card stays as a blank claw placeholder.
			Hide ();
			currentlyOn = false;
		}

	}


	//hides/disables obj when its not in use
	public void Hide(){
		// Used while a replacement quest loads and by the manager during a daily reset.
		bgImg.sprite = clawSprite;
		EnableDisableUI (false);
		clawImage.gameObject.SetActive (false);
	}

	void EnableDisableUI(bool enable)
	{
		titleText.gameObject.SetActive(enable);
		rewardPanel.gameObject.SetActive(enable);
		progressText.gameObject.SetActive (enable);
		claimButton.gameObject.SetActive(enable);
		slider.gameObject.SetActive(enable);
		// The reward panel's children are toggled too, so enabling re-shows gold, silver or card
		// panels an earlier set-up hid; Init then hides the zero ones again.
		foreach(Transform t in rewardPanel.transform)
		{
			t.gameObject.SetActive(enable);
		}
	}

	//call back from pressing the claim button
	public void OnButtonPressed(){
		// CLAIM goes to the claim flow; any other label counts as PLAY and opens a scene.
		if(buttonText.text == claimText)
		{
			homeScreen = FindObjectOfType(typeof(HomeScreenManager)) as HomeScreenManager;
			if(isDailyQuest)
			{
				// A quest claim starts only if ServerData reports an internet connection.
				bool isConnected = ServerData.Instance.CheckInternetConnected(true, null);
				if(isConnected)
					StartCoroutine(ChangeDailyQuest());
			}
			else
			{
				var manager = FindObjectOfType(typeof(DailyQuestManager)) as DailyQuestManager;
				if(homeScreen)
				{
					// The flag is set before opening the reward window, and the quest dialog is
					// then closed through its manager.
					DailyReward.claimedFromDailyQuest = true;
					homeScreen.OpenDailyReward();
				}
				if (manager) {
					manager.CloseButton ();
				}
			}

		}
		else
		{
			// PvP quests open the PvP menu, enhance and evolve quests open the deck builder, and
			// every other type opens episode selection.
			if(dailyQuest.questType == Values.dq_playPVP || dailyQuest.questType == Values.dq_winPVP)
			{
				Util.loadScene(Values.scenes[Values.scn_pvpMenu]);
			}
			else if(dailyQuest.questType == Values.dq_enhance || dailyQuest.questType == Values.dq_evolve)
			{
				Util.loadScene(Values.scenes[Values.scn_deckBuilder]);
			}
			else
			{
				Util.loadScene(Values.scenes[Values.scn_epiSelection]);
			}
		}
	}

	IEnumerator ChangeDailyQuest()
	{
		var myDict = new Dictionary<string, object>();
		myDict.Add("Daily Quest", dailyQuest.name);
		Util.LogEvents(Values.al_dailyQuestClaim, myDict);
		// Disabled so the claim can't run twice while waiting; Init with newQuestAvailable turns
		// it back on.
		claimButton.interactable = false;
		// With no card reward, gold and silver go straight onto the player and the top bar
		// refreshes. Otherwise the home screen's reward window is given silver, gold and the card
		// id.
		if(dailyQuest.rewardCardId == string.Empty)
		{
			ServerData.Instance.my_player.gold += dailyQuest.rewardGold;
			ServerData.Instance.my_player.silver += dailyQuest.rewardSilver;
			if(homeScreen)
			{
				homeScreen.topBar.ChangeGold();
				homeScreen.topBar.ChangeSilver();
			}
		}
		else
		{
			homeScreen.CreateRewardWindow(dailyQuest.rewardSilver,dailyQuest.rewardGold,0, rewardCardId: dailyQuest.rewardCardId);
		}
		//Load new quest
		Hide();
		// The slot index returned here is used both to request the replacement and to read its
		// progress afterwards.
		int questIndex = ServerData.Instance.my_player.RemoveDailyQuest(dailyQuest);
		ServerData.Instance.GetNewDailyQuest(dailyQuest.questType, dailyQuest.stage, questIndex);
		// Polls once per frame, adding Time.deltaTime, and stops once more than 5 seconds have
		// passed.
		float timer = 0;
		while(!ServerData.Instance.doneGettingNewQuest){
			timer += Time.deltaTime;
			if(timer > 5){
				break;
			}
			yield return null;
		}
		// Reset so the next claim waits for a new reply instead of seeing this one.
		ServerData.Instance.doneGettingNewQuest = false;
		DailyQuestsMeta newQuest = null;
		if(timer <= 5){
			Debug.Log ("Server Returned");
		}else{
			Debug.Log ("Server Never Returned After 5 Seconds");
			// On timeout, the replacement is chosen client-side with the same quest type, stage
			// and slot.
			ServerData.Instance.GetNewDailyQuest_Client(dailyQuest.questType, dailyQuest.stage, questIndex);
		}
		newQuest = ServerData.Instance.newQuestMeta;
		ServerData.Instance.my_player.savePlayer();
		// A null quest means none are left for the slot, so the card is removed.
		if(newQuest != null){
			Init(ServerData.Instance.my_player.dailyQuestProgress[questIndex], newQuest, true);
		}else{
			Debug.Log ("No more quest today. Check back tomorrow");
			Destroy(gameObject);
		}

	}
}
