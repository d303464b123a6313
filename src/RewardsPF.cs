using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TapjoyUnity;

public class RewardsPF : MonoBehaviour
{
	public CardObj rewardCard;
	public ParticleSortingFix cardParticlesTop;
	public ParticleSortingFix cardParticleBottom;
	
	public TextMesh silverAmt;
	public TextMesh goldAmt;
	public TextMesh congratsText;
	public SpriteRenderer cardGlare;
	public SpriteRenderer blackFade;
	
	public GameObject replayBtn;
	
	private BackButton backBtn;
	public Transform windowSilver;
	public Transform windowGold;
	public GameObject bMessageButton;
	public GameObject nextButton;
	public GameObject speedUpButton;
	public GameObject myCardButton;
	
	public GameObject[] starObjs;
	
	public GenericMsgScr genericMessage;
	public arrowBounce tutorialArrow;
	public BoxCollider2D cardObjCollider;
	
	private string tutorialText1 = "Congratulations! You Won! You’ve received a new card as a reward, tap on it to see more details."; 
	private string tutorialText2 = "Here you can see all the stats and description of your card";
	private string tutorialText3 = "now let's move this card into your deck so you can be ready for a card battle. Tap on MY CARDS";
	private string tutorialText4 = "Hint: To use this card in battle, tap on MY DECK to drag it into your deck";
	
	public AudioClip a_silverReward;
	public string bragMessage;
	
	private TopBar_Canvas topBarScr;
	private LevelUp levelUpScr;
	private float rotate;
	private ParticleSortingFix particleSmoke;
	private PlayerData player;
	private ServerData srvr;
	
	private RaycastHit hit;
	
	private int state;
	private const int s_drop = -1;
	private const int s_currencyGold = 1;
	private const int s_currencySilver = 2;
	private const int s_topBar = 3;
	private const int s_cardAppear = 4;
	private const int s_done = 5;
	private int s_wait = 6;
	private const int s_xpEarned = 7;
	private const int s_raiseWindow = 8;
	private const int s_end = 9;
    private const int s_leveledUpAnimation = 10;
	private float speed;
	private int viewZ =18;
	private float accelleratorInit = 0.01f;
	
	private const float accelleration = 1.01f;
	
	private Vector3 centerPos;
	private Vector3 backBtnTarget;
	
	private Vector3 exitPos;
	
	private int finalSilver;
	private int finalGold;
	
	private int curSilver;
	private int curGold;
	
	private int finalXP;
	
	private int subState;
	private float alpha;
	private bool showUserBar;
	private float rotateAmt;
	private Vector3 coinScale = new Vector3(.18f, .18f, .15f);
	private Vector3 coinPosSilver = new Vector3(4.1f, .32f, 0f);
	private Vector3 coinPosGold = new Vector3(-4.1f, .32f, 0f);
	private float userBarHeight = 1.8f;
	
	private string[] defeatMessages = new string[6];
	private bool leveledUp = false;
	private bool userWon = false;
	public float overallSpeed = 30;
	public int currencyCountSpeed = 1;
	public int goldCountSpeed = 1;
	public float cardRotateSpeed =100;
	public float starsSpeed = 2f;
	public bool canUpdatePVPHistory = true;
    private bool playSoundOnce = true;
	
	private int stars;
    private System.Action replayFunction;
	private bool replayPressed =false;
	private bool isPVP = false;
	private bool runOnce;
	private bool runAnimOnce = true;
	 float timer;
	public string combatMessage;
	public static bool isRewardScreenLoaded;
	public bool selectMessageShown = false;
	
	public bool isStore = false;
	
	private string rateString = "AlreadyRated";
	private string hintString = "HintShown";
    public GameObject facebookButton;
	public GameObject twitterButton;
	
	public GameObject popUpMessage;
	private bool ratingDialogOpened;
	GameSound sounds;
	GenericMsgScr ratingMsgScr;
	
	private int questTutorial = 0;
	private int canGetSeasonRewardType = 0;
	private bool stopMessage = false;
	
    void Start() 
    {
        if (GameObject.Find("soundObj") != null) {
            sounds = GameObject.Find("soundObj").GetComponent<GameSound>();
        }
        
        isRewardScreenLoaded = false;
        questTutorial = PlayerPrefs.GetInt("questTutorial", questTutorial);
    }
	
	public void handleShowRatingDialog()
	{
		if(!ratingDialogOpened)
		{
			GameObject aMsgObj = Instantiate(Resources.Load("Prefabs/Utilities/2BtnGenericMessage")) as GameObject;
			
			if(Application.loadedLevelName == Values.scenes[Values.scn_battle])
			{
				aMsgObj.transform.position = new Vector3(0f,0,-8f);
			}
			else if(Application.loadedLevelName == Values.scenes[Values.scn_hiddenObj])
			{
				aMsgObj.transform.position = new Vector3(0f,0,2f);
				aMsgObj.transform.localScale = new Vector3(2.24f, 2.24f, 2.24f);
			}
			else
			{
				aMsgObj.transform.position = new Vector3(0f,0,0f);
			}
			
			ratingMsgScr = aMsgObj.GetComponent<GenericMsgScr>();
			ratingMsgScr.init(Values.rateMessage, "LATER", "RATE", ratingCancelCallback, ratingRateCallback);
			if(cardObjCollider.enabled == true)
				cardObjCollider.enabled = false;
			
			
			ratingDialogOpened = true;
			leveledUp = false;
		}
	}
	
	void ratingCancelCallback()
	{
		Debug.Log("ratingCancelCallback");
		leveledUp= false;
		if(replayPressed)
			replayFunction();
		
		
	}
	
	void ratingRateCallback()
	{
		Debug.Log("ratingRateCallback");
		PlayerPrefs.SetInt(rateString, 1);
		
		#if UNITY_ANDROID
		Application.OpenURL("market://details?id=com.example.cardgame");
		#elif UNITY_IPHONE
		Application.OpenURL(Values.rateURLiOS);
		#endif
		if(replayPressed)
			replayFunction();
	}
	
	
	private void Starter()
	{
		isRewardScreenLoaded = false;
		bMessageButton.SetActive(false);
		hit = new RaycastHit();
		
		if(showUserBar)
		{
			//get a reference to backButton
			GameObject go = GameObject.Find("backBtn");
			if(go != null)
			{
				backBtn = go.GetComponent<BackButton>();
				backBtnTarget = backBtn.transform.position.AssignVecY( backBtn.transform.position.y - userBarHeight);
			}
			
			GameObject gameObj = Instantiate(Resources.Load("Prefabs/TopBar/TopBar_Canvas")) as GameObject;
			topBarScr = gameObj.GetComponent<TopBar_Canvas>();
			topBarScr.name = "TopBar_Canvas";
			topBarScr.panel.GetComponent<CanvasGroup>().alpha = 0;
			topBarScr.rewardsUp = true;
		}
		else
			userBarHeight = 1.6f;
		
		
		float camZpos = Camera.main.transform.position.z + 18f;
		centerPos = new Vector3 (0, -userBarHeight/2f, camZpos);
		
		rewardCard.pushToCustomLayer(Util.l_rewardsObjects);
		rewardCard.setAlpha(0);

		Vector3 myScreenInWorld = Camera.main.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, viewZ));
		transform.position = transform.position.AssignVecY( myScreenInWorld.y + transform.renderer.bounds.size.y /2f);
		transform.position = transform.position.AssignVecZ(camZpos);
		
		Debug.Log("myScreenInWorld.y" + myScreenInWorld.y);
		
		speed = accelleratorInit;
		particleSmoke = (Instantiate(Resources.Load("Prefabs/ParticleSmokeReward")) as GameObject).GetComponent<ParticleSortingFix>();
		particleSmoke.particleSystem.enableEmission = false;
		particleSmoke.setLayer(Util.layersArray[Util.l_rewardsParticles], 0);
		particleSmoke.selfDestruct = false;
		cardParticlesTop.selfDestruct = false;
		cardParticleBottom.selfDestruct = false;
		cardGlare.color = Color.clear;
		
		exitPos = transform.position;
		
		isRewardScreenLoaded = true;
		
		BuildDefeatMessages();
	}
	
	private void BuildDefeatMessages()
	{
		int i = 0;
		foreach (battleMessage bm in srvr.battleMessages)
		{
			if (bm.type == (int)battleMsgType.wonAgainstUser)
			{
				defeatMessages[i] = bm.message;
				++i;
			}
		}
	}

    public void initStealing(int silverAmout, int goldAmt, int xpAmt, bool showUserBar, CardData stealingCard, int stars)
    {
        init(silverAmout, goldAmt, xpAmt, showUserBar, null, stars, true);
        if (stealingCard != null)
        {
            srvr.SwapCardData(stealingCard);
            Transform t = rewardCard.transform;
            rewardCard.init(stealingCard);
        }
        
        if (stealingCard != null)
        {
            rewardCard.cardMeta = srvr.cardsMetaList[stealingCard.cardMetaId];
            rewardCard.cardMeta.loadImageToSprite(rewardCard.GetComponent<SpriteRenderer>(), null, stealingCard.stage-1);
        }
        else
        {
            rewardCard.cardMeta = null;
        }
    }
    public void init(int silverAmout, int goldAmt, int xpAmt, bool showUserBar, string cardMetaId, int stars, bool isPVP = false)
    {
		isRewardScreenLoaded = false;
		this.isPVP = isPVP;
		init(silverAmout, goldAmt, xpAmt, showUserBar, cardMetaId);
		 stars = -1;
		if(stars >= 0)
			this.stars = stars;
		else
			this.stars = -1;
	}
	
	private void setValuesBasedOnScene()
	{
		if(Application.loadedLevelName == Values.scenes[Values.scn_battle])
		{
			transform.position = new Vector3(.2f, -.9f, -8f);
			transform.localScale = new Vector3(2f, 2f, 1.8f);
		}
		else if(Application.loadedLevelName == Values.scenes[Values.scn_match3])
		{
			transform.position = new Vector3(.35f, -.71f, 8f);
			transform.localScale = new Vector3(2f, 2f, 1.8f);
		}
		else if(Application.loadedLevelName == Values.scenes[Values.scn_hiddenObj])
		{
			transform.position = new Vector3(0f, -.34f, -9.7f);
			transform.localScale = new Vector3(1.9f, 1.9f, 1.66f);
		}
		else if(Application.loadedLevelName == Values.scenes[Values.scn_cardCollection])
		{
			transform.position = new Vector3(0f, 0, 8f);
			transform.localScale = new Vector3(.9f, .9f, .9f);
		}
		else if(Application.loadedLevelName == Values.scenes[Values.scn_homeScreen])
		{
			transform.position = new Vector3(0f, 0, 8f);
			transform.localScale = new Vector3(.9f, .9f, .9f);
		}
		else if(Application.loadedLevelName == Values.scenes[Values.scn_wheelOfFortune])
		{
			transform.position = new Vector3(0f, -.8f, 0f);
			transform.localScale = new Vector3(2f, 2f, 1.8f);
		}
		else
		{
			transform.position = new Vector3(0f, 0, 8f);
			transform.localScale = new Vector3(2.09f, 2.08f, 1.83f);
		}
	}

    public void init(int silverAmout, int goldAmt, int xpAmt, bool showUserBar, string cardMetaId)
    {
        gameObject.SetActive(true);
        srvr = ServerData.Instance;
        
		isRewardScreenLoaded = false;
		
		player = srvr.my_player;
		leveledUp = player.addXPAndCheckLevelup(xpAmt);
		
		if (Application.loadedLevelName == Values.scenes[Values.scn_battle] || Application.loadedLevelName == Values.scenes[Values.scn_hiddenObj] || Application.loadedLevelName == Values.scenes[Values.scn_match3])
		{
			//check for season rewards
			if(player.seasonIdx > 0 && !isPVP)
			{
				Debug.Log("CHECKING END OF SEASON REWARDS");
				//this checks only the story/quest rewards
				//type 1 = middle claimable reward
				//type 2 = end of season claimable reward
				int rewardType = 0;
				if(player.seasonMiddleRewardClmd.Count >= player.seasonIdx)
				{
					rewardType = player.seasonMiddleRewardClmd[player.seasonIdx - 1];
				}
				if(rewardType <3)
				{
					//middle type season rewards
					canGetSeasonRewardType = player.isSeasonRewardsComplete(srvr, player.seasonIdx, rewardType + 1, true);
				}
				if(canGetSeasonRewardType == 0)
				{
					//end of season reward types
					if(player.seasonRewardClaimed.Count >= player.seasonIdx)
					{
						rewardType = player.seasonRewardClaimed[player.seasonIdx - 1];
					}
					
					if(rewardType <3)
					{
						canGetSeasonRewardType = player.isSeasonRewardsComplete(srvr, player.seasonIdx, rewardType + 1, false);
					}
				}

			}
		}
		
		Debug.Log("canGetSeasonReward: " + canGetSeasonRewardType);
		
		setValuesBasedOnScene();
		
		if(leveledUp)
        {
			player.CheckAndUpdateDailyQuest(Values.dq_level);
        	Dictionary<string, object> eventParams = new Dictionary<string, object> ();
			eventParams.Add("Level", player.level);
			
			Util.LogEvents(Values.al_levelUp, eventParams);
			
			//season check here, should we unlock a season?
			player.hasNewCollection =  player.CheckNewCollections();
			
			string key = "Season ";
			for(int i=2; i<=srvr.seasonsDict.Count-srvr.eventSeasonCountOffset; ++i)
			{
				int levelLock = Util.getSeasonLevelUnlockValue(i); //at what player level do we unlock this season?
				if(player.level == levelLock)
				{
					key+=i.ToString();
					PlayerPrefs.SetInt(key, i);
					break;
				}
			}
			
			
			//Tapjoy reward event for leveling up
			if(player.level == 2)
			{
				string tapjoyID = string.Empty;
				
				tapjoyID = "YOUR_TAPJOY_LEVEL2_ACTION_ID";
				Tapjoy.ActionComplete(tapjoyID);
			} 
			else if(player.level == 3)
			{
				string tapjoyID = string.Empty;
				tapjoyID = "YOUR_TAPJOY_LEVEL3_ACTION_ID";
				Tapjoy.ActionComplete(tapjoyID);
			}
			
			if(player.level == 5)
            {
				#if UNITY_ANDROID
				GameCenterUtil.ReportAchievement(Values.ach_level5Android, 100f);
				#endif
			}
			else if(player.level == 10)
            {
				#if UNITY_ANDROID
				GameCenterUtil.ReportAchievement(Values.ach_level10Android, 100f);
				#endif
			}
			else if(player.level == 20)
			{
				#if UNITY_ANDROID	
				GameCenterUtil.ReportAchievement(Values.ach_level20Android, 100f);
				#endif
			}
		
        }
		
		levelUpScr = GameObject.Find("levelUp").GetComponent<LevelUp>();

		bool isFoundInSpecialLevels = false;
		//get the reward gold for leveling up
		if(leveledUp)
		{
			//assign energy and bloodpoint full for leveling
			ServerData.Instance.my_player.energy_current = ServerData.Instance.my_player.energy_max;
			ServerData.Instance.my_player.bloodPoints_current = ServerData.Instance.my_player.bloodPoints_max;
			
			
			//check if we are in a special level
			foreach(var keyvalue in Values.levelUpIncentives)
			{
				if(ServerData.Instance.my_player.level == keyvalue.Key)
				{
					isFoundInSpecialLevels = true;
					goldAmt += keyvalue.Value.levelUpGold;
					break;
				}
			}
			
			if(!isFoundInSpecialLevels)
				goldAmt += Values.levelUpGoldReward;
		}
		

		if(goldAmt <= 0 && silverAmout <= 0 && cardMetaId != null)
		{
			windowGold.gameObject.SetActive(false);
			windowSilver.gameObject.SetActive(false);
		}
		
		player.gold = player.gold + goldAmt;
		if(goldAmt > 0)
		{
			Dictionary<string, object> retParams = new Dictionary<string, object> ();
			string location = string.Empty;
			
			if(Application.loadedLevelName == Values.scenes[Values.scn_battle])
			{
				location = "battle";
			}
			else if(Application.loadedLevelName == Values.scenes[Values.scn_match3])
			{
				location = "match3";
			}
			else if(Application.loadedLevelName == Values.scenes[Values.scn_hiddenObj])
			{
				location = "memory";
			}
			else
			{
				location = "others";
			}
			
			retParams.Add("location", location);
			retParams.Add("amount", goldAmt);
			Util.LogEvents(Values.al_goldEarned, retParams);
		}
		player.silver = player.silver + silverAmout;
		
		if(silverAmout > 0)
		{
			Dictionary<string, object> retParams = new Dictionary<string, object> ();
			string location = string.Empty;
			
			if(Application.loadedLevelName == Values.scenes[Values.scn_battle])
			{
				location = "battle";
			}
			else if(Application.loadedLevelName == Values.scenes[Values.scn_match3])
			{
				location = "match3";
			}
			else if(Application.loadedLevelName == Values.scenes[Values.scn_hiddenObj])
			{
				location = "memory";
			}
			else
			{
				location = "others";
			}
			
			retParams.Add("location", location);
			retParams.Add("amount", silverAmout);
			
			Util.LogEvents(Values.al_silverEarned, retParams);
		}

		//this is the actual card reward
       if (cardMetaId != null)
       {
            CreateRewardCard(cardMetaId);
			if(!srvr.my_player.questTutDone)
			{
				myCardButton.SetActive(false);
			}
        }
        else
        {
			if(myCardButton != null)
			{
				myCardButton.SetActive(false);
			}
            player.savePlayer();
        }

		
		
		finalSilver = silverAmout;
		currencyCountSpeed = finalSilver/100;
		if(currencyCountSpeed < 1)
			currencyCountSpeed =1;
		
		finalGold = goldAmt;
		goldCountSpeed = finalGold/100;
		if(goldCountSpeed <=1)
			goldCountSpeed = 1;
		
		
		finalXP = xpAmt;
		this.showUserBar = showUserBar;
		
		
		if(myCardButton != null)
			myCardButton.GetComponent<BoxCollider2D>().enabled = false;
		
		replayBtn.SetActive(false);
		
		Starter();
		
		timer = 1.5f;
		foreach(GameObject aStar in starObjs)
			aStar.SetActive(false);
		setState(s_drop);
    }
	
	public void CreateRewardCard(string cardMetaId)
	{
		CardData aCard = player.initPlayerCard(srvr.cardsMetaList[cardMetaId]);
		Transform t = rewardCard.transform;
		
		if(aCard.cardMeta.type == (int)cardType.artifact)
        {
			Destroy(rewardCard.gameObject);
			rewardCard = (Instantiate(Resources.Load("Prefabs/artifactCardObj")) as GameObject).GetComponent<CardObj>();
			rewardCard.gameObject.transform.parent = transform;
			rewardCard.transform.position = t.position;
			rewardCard.transform.localScale = t.localScale;
		}
		
		rewardCard.init(aCard);
		player.savePlayer();
		
		rewardCard.GetComponent<SpriteRenderer>().sprite = null;

		if(cardMetaId != null)
		{
			rewardCard.cardMeta = srvr.cardsMetaList[cardMetaId];
			rewardCard.cardMeta.loadImageToSprite(rewardCard.GetComponent<SpriteRenderer>(), null, 0);
		}
		else
		{
			rewardCard.cardMeta = null;
		}
	}
	
	public void SetState(int _state)
	{
		setState(_state);
	}
	
	public void setQuestResults(bool won, int stars, System.Action replayFunction, bool isPVP)
	{
		 stars = -1;
		this.stars = stars;
		this.userWon = won;
		this.isPVP = isPVP;
		if(isPVP)
		{
			if(twitterButton != null)
				twitterButton.SetActive(true);
		}
		else
		{
			if(twitterButton != null)
				twitterButton.SetActive(false);
		}
		
		if(userWon)
		{
			if(isPVP && srvr.my_player.fb_loggedIn)
				facebookButton.SetActive(true);
			else
			{
				if(twitterButton != null && isPVP)
					twitterButton.transform.localPosition = new Vector3(twitterButton.transform.localPosition.x, facebookButton.transform.localPosition.y, twitterButton.transform.localPosition.z);
				
				facebookButton.SetActive(false);
			}
			
			congratsText.text = "You Win";
			
		}
		else
		{
			if(twitterButton != null)
				twitterButton.SetActive(false);
			congratsText.text = "You Lose";
		}
		
		if(!isPVP)
			replayBtn.SetActive(true);
		else
		{
			srvr.pvpServerData.pvpOpponentData.attackerWon = userWon;
			bMessageButton.SetActive(true);
			selectMessageShown = false;
		}
			
		this.replayFunction = replayFunction;
	}
	
	void Update()
	{
		if(state == s_leveledUpAnimation)
        {
            if (runAnimOnce)
            {
                PlayLeveledUpAnimation();
                runAnimOnce = false;
            }
		}
		else
		if (state == s_drop)
        {
			timer-=Time.deltaTime;
			
			if(timer <= 0)
			{
				speed = overallSpeed * Time.deltaTime;
				transform.position = Vector3.MoveTowards(transform.position, centerPos, speed);
				
				if(showUserBar && backBtn != null)
					backBtn.gameObject.SetActive(false);
				
				if (transform.position == centerPos)
				{
					particleSmoke.transform.position = rewardCard.transform.position;
					
					setState(s_topBar);
                    playSoundOnce = true;
				}
			}
		}
		else if(state == s_topBar)
		{
			if(showUserBar)
			{
				if(alpha < 1)
				{
					alpha+=.03f;
				}

				topBarScr.gameObject.SetActive(true);
				topBarScr.panel. GetComponent<CanvasGroup>().alpha = alpha;
				
				if(alpha >= 1)
				{
					alpha = 1;
					if(leveledUp || canGetSeasonRewardType > 0)
					{
						PrepareForLevelUpAnimation();
					}
					else
						setState(s_currencySilver);
				}
			}
			else
			{
				if(leveledUp || canGetSeasonRewardType > 0)
				{
					PrepareForLevelUpAnimation();
				}
				else
					setState(s_currencySilver);
			}
		}
		else if(state == s_currencySilver)
		{
			if(finalSilver <= 0)
			{
				setState(s_currencyGold);
			}
			else
			{
				if(curSilver < finalSilver)
				{
                    if (playSoundOnce)
                    {
                        playSoundOnce = false;
                        if (sounds)
                        {
                            sounds.PlaySilverRewardSound(true);
                        }
                    }

                    curSilver += currencyCountSpeed;
                }
				if(curSilver > finalSilver)
				{
					curSilver = finalSilver;
				}
				
				silverAmt.text =  "" + curSilver;
				
				if(curSilver >= finalSilver){
                    setState(s_currencyGold);
                    if (sounds)
                    {
                        sounds.StopSilverSound();
                    }

                    if (myCardButton != null)
						myCardButton.GetComponent<BoxCollider2D>().enabled = true;
				}
			}
		}
		else if(state == s_currencyGold)
		{
			if(finalGold <= 0)
			{
				setState(s_xpEarned);
				if(leveledUp)
					levelUpScr.SetState(LevelUp.s_showGlare);
			}
			else
			{
				if(curGold < finalGold)
				{
					curGold+= goldCountSpeed;
				}
				if(curGold >= finalGold)
				{
					curGold = finalGold;
				}
				goldAmt.text = "" + curGold;

				if(curGold >= finalGold)
				{
					setState(s_xpEarned);
					if(leveledUp)
						levelUpScr.SetState(LevelUp.s_showGlare);
				}
			}
		}
		else if(state == s_xpEarned)
		{
			if(!srvr.my_player.questTutDone)
				nextButton.GetComponent<BoxCollider2D>().enabled = false;
			
			nextButton.gameObject.SetActive(true);
			speedUpButton.SetActive(false);
			
			runOnce = true;
			
			if(rewardCard.cardMeta == null)
			{
				setState(s_done);
			}
			else if(!leveledUp || levelUpScr.isComplete())
			{
				if(rewardCard.GetComponent<SpriteRenderer>().sprite != null)
				{
					if (sounds)
                    {
                        sounds.PlayCardRewardSound();
                    }
					
					setState(s_cardAppear);
				}
			}
		}
		else if(state == s_cardAppear)
		{
			speed = (overallSpeed/30) * Time.deltaTime;
			windowSilver.localPosition = Vector3.MoveTowards(windowSilver.localPosition, coinPosSilver, speed);
			windowSilver.localScale = Vector3.MoveTowards(windowSilver.localScale, coinScale, speed);
			
			windowGold.localPosition = Vector3.MoveTowards(windowGold.localPosition, coinPosGold, speed);
			windowGold.localScale = Vector3.MoveTowards(windowGold.localScale, coinScale, speed);
			
			speed *=accelleration;
			
			
			if(alpha < 1)
			{
				RotateCardGlare();
				alpha+=.01f;
				rewardCard.setAlpha(alpha);
				AlphaCardGlare(alpha);
			}
			else
			{
				if(windowSilver.localPosition == coinPosSilver)
				{
					setState(s_done);
					cardObjCollider.enabled = true;
					if(myCardButton != null)
                    {
						myCardButton.GetComponent<BoxCollider2D>().enabled = true;
                    }
				}
			}
		}
		else if(state == s_done)
		{
			if(runOnce)
			{
				EnableDisableButtons(true);
				
				if(Application.loadedLevelName == Values.scenes[Values.scn_match3] && !srvr.my_player.questTutDone)
				{
					if(rewardCard.GetComponent<SpriteRenderer>().sprite != null)
					{
						ShowRewardCardTutorial();
					}
				}
				if(Application.loadedLevelName == Values.scenes[Values.scn_hiddenObj] || Application.loadedLevelName == Values.scenes[Values.scn_match3])
				{
					if(Application.loadedLevelName == Values.scenes[Values.scn_hiddenObj])
					{
						HiddenGame hiddenGame = FindObjectOfType(typeof(HiddenGame)) as HiddenGame;
						if(hiddenGame!= null && hiddenGame.totalWins == 2)
						{
							//show the hint message for what to do with the card
							int hintShown = 0;
							hintShown = PlayerPrefs.GetInt(hintString);
							Debug.Log("HINTSHOWN: " + hintShown);
							if(hintShown == 1 && rewardCard!= null && rewardCard.GetComponent<CardObj>().freeze != null)
							{
								ShowMemoryGameHint();
								PlayerPrefs.SetInt(hintString, 0);
							}
						}
					}
						else if(Application.loadedLevelName == Values.scenes[Values.scn_match3])
						{
						Match3Mode match3Mode = FindObjectOfType(typeof(Match3Mode)) as Match3Mode;
						if(match3Mode != null && match3Mode.totalWins == 2)
						{
							//show the hint message for what to do with the card
							int hintShown = 0;
							hintShown = PlayerPrefs.GetInt(hintString);
							Debug.Log("HINTSHOWN: " + hintShown);
							if(hintShown == 1 && rewardCard!= null && rewardCard.GetComponent<CardObj>().freeze != null)
							{
								ShowMemoryGameHint();
								PlayerPrefs.SetInt(hintString, 0);
							}
						}
						}
					}
				
				//handle tutorials here
				if(srvr.my_player.getTutorialState() == srvr.my_player.t_store && tutorialArrow != null)
				{
					//disable my cards button
					RewardMyCardButton myCardBtn = gameObject.GetComponentInChildren<RewardMyCardButton>();
					if(myCardBtn)
					{
						myCardBtn.gameObject.GetComponent<BoxCollider2D>().enabled = false;
					}
						
						
					//show arrow
					tutorialArrow.gameObject.SetActive(true);
					tutorialArrow.transform.localEulerAngles = new Vector3(0, 0, -90f);
					tutorialArrow.transform.localScale = Vector3.one;
					tutorialArrow.arrowPointingTo = arrowDirection.down;
					Vector3 forPos = nextButton.transform.localPosition;
					forPos.y +=.5f;
					tutorialArrow.setPositon(forPos);
					
				}
				
				#region cleaner_on_pvp_win
				if(userWon && isPVP)
				{
					player.pvpLossCount = 0;
				}
				#endregion
				
				#region cleaner_on_pve_win
				//clear out cleaner
				if(userWon && !isPVP && Application.loadedLevelName == Values.scenes[Values.scn_battle])
				{
					player.pvpLossCount = 0;
				}
				#endregion
				
				#region cleaner_on_pvp_loss
				//try to show a cleaner in case
				if(!userWon && isPVP)
				{
					player.pvpLossCount++;
					if(player.pvpLossCount >= 2)
					{
						player.pvpLossCount = 0;
						if(topBarScr)
						{
							int rand = UnityEngine.Random.Range(0, 2);
							
							if(rand < 1)
							{
								topBarScr.LoadStoreMessage(storePackType.hidden,1);
							}
							else
							{
								topBarScr.LoadStoreMessage(storePackType.cardpack,1);
							}
						}
					}
				}
				#endregion
				
				#region cleaners_on_pve_loss
				else if(!userWon && !isPVP && Application.loadedLevelName == Values.scenes[Values.scn_battle])
				{
					player.pveLossCount++;
					if(player.pveLossCount >= 2)
					{
						player.pveLossCount = 0;
						if(topBarScr)
						{
							int rand = UnityEngine.Random.Range(0, 3);
							
							if(rand == 0)
							{
								topBarScr.LoadStoreMessage(storePackType.hidden,1);
							}
							else if(rand == 1)
							{
								topBarScr.LoadStoreMessage(storePackType.cardpack,1);
							}
							else
							{
								topBarScr.LoadStoreMessage(storePackType.powerUp,1);
							}
						}
					}
				}
				#endregion
				runOnce = false;
			}
			if(rewardCard.cardMeta != null)
			{
				RotateCardGlare();
				rotateAmt+=cardRotateSpeed *Time.deltaTime;
				if(rotateAmt >= 90)
				{
					rewardCard.flipSides();
					rotateAmt-=180f;
				}
				
				rewardCard.transform.localEulerAngles = new Vector3(0, rotateAmt, 0);
			}
			
			handleButtonPress();
		}
		else if(state == s_raiseWindow)
		{
			speed = overallSpeed * Time.deltaTime;
			transform.position = Vector3.MoveTowards(transform.position, exitPos, speed);
			
			if(showUserBar)
			{
				if(alpha < 1)
				{
					alpha+=.03f;
					topBarScr.panel. GetComponent<CanvasGroup>().alpha = 1-alpha;
				}
				else
				{
					if(topBarScr.gameObject.activeSelf)
						topBarScr.gameObject.SetActive(false);
					
				}
			}
			
			if(transform.position == exitPos)
			{
				setState(s_end);
				isRewardScreenLoaded = false;
			}
		}
		else if(state == s_end)
		{
			isRewardScreenLoaded =false;
			if(showUserBar)
			{
				topBarScr.rewardsUp = false;
			}
			
			if(backBtn != null)
				backBtn.gameObject.SetActive(true);
			
			if (Application.loadedLevelName == Values.scenes[Values.scn_battle] || Application.loadedLevelName == Values.scenes[Values.scn_match3] || Application.loadedLevelName == Values.scenes[Values.scn_hiddenObj])
            {
				if(player.tutorialMode == player.t_pvpAttacked || player.tutorialMode == player.t_store)
				{
					Util.loadScene(Values.scenes[Values.scn_homeScreen]);
				}
				else
				{
                    if (!isPVP)
                    {
                        if (userWon)
                        {
                            if (Application.loadedLevelName == Values.scenes[Values.scn_battle])
                            {
                                Values.checkEpisodeAdvanceNeeded = true;
                            }
                        }
                    }
                    BackButton.backButtonLogic();
				}
			}
			
			#region on_end_loadscreen
			else if(Application.loadedLevelName == Values.scenes[Values.scn_wheelOfFortune] && !player.cardStealingTutDone)
			{
				BackButton.backButtonLogic();
			}
			#endregion
			
			if(replayPressed)
			{
				if (CanShowRating())
				{
					handleShowRatingDialog();
				}
				else
				{
					replayFunction();
				}
			}
			
			if(Application.loadedLevelName == Values.scenes[Values.scn_homeScreen])
			{
				GameObject canvas = GameObject.Find("Canvas");
				if(canvas != null)
					canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
			}
			
			
			Destroy(gameObject);
		}
		
		if (Input.GetKeyDown (KeyCode.C))
        {
            PlayLeveledUpAnimation();	//debug
		}
	}
	
	private void setState(int newState)
	{
		Util.logD("newState="+newState);
		if(newState == s_currencySilver)
		{
			if(showUserBar)
				topBarScr.ChangeSilver();
		}
		else if(newState == s_currencyGold)
		{
			if(showUserBar)
				topBarScr.ChangeGold();
		}
		else if(newState == s_xpEarned)
		{
			if(showUserBar)
				topBarScr.ChangeXP();
		}
		else if(newState == s_cardAppear)
		{
			alpha = 0;
			particleSmoke.particleSystem.enableEmission = true;
			particleSmoke.particleSystem.Play();
			if(rewardCard.cardMeta != null)
				rewardCard.flipSides();
			
			speed = accelleratorInit;
			
			if(player.questTutDone == true)
			{
				//check if maxed out the total cards in the inventory
				if(player.GetCardTotal() > Values.maximumInventory)
				{
					if(topBarScr || (topBarScr = GameObject.Find("TopBar_Canvas").GetComponent<TopBar_Canvas>()) != null)
					{
						topBarScr.cardMaxWindow.init();
					}
				}
			}
		}
		else if(newState == s_done)
		{
			if(rewardCard.cardMeta != null)
			{
				cardParticlesTop.particleSystem.Play();
				cardParticleBottom.particleSystem.Play();
			}
		}
		else if(newState == s_raiseWindow)
		{
			alpha = 0;
			speed = accelleratorInit;
		}

		state = newState;
	}
	
	public void CloseRewardsWindow()
	{
		if (sounds)
        {
            sounds.PlayCardDetailSound();
        }
		
            
		setState(s_raiseWindow);
		if(Application.loadedLevelName == Values.scenes[Values.scn_cardCollection])
		{
			CardCollectionsManager ccm = FindObjectOfType(typeof(CardCollectionsManager)) as CardCollectionsManager;
			
			if(ccm != null)
			{
				ccm.blocker.SetActive(false);
			}
		}
		else if(Application.loadedLevelName == Values.scenes[Values.scn_homeScreen])
		{
			//restore the canvas.
			HomeScreenManager hsCtrl = FindObjectOfType(typeof(HomeScreenManager)) as HomeScreenManager;
			
			if(hsCtrl != null)
			{
				hsCtrl.mainPanel.gameObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
				
				//check for player tournament reward.
				if (hsCtrl.playerTourAwards.Count > 0)
				{
					//popup tournament panel for player reward
					hsCtrl.HandleGettingAwards(hsCtrl.playerTourAwards[0]);
				}
				
				hsCtrl.RemoveBlocker();
			}
		}
		else if(Application.loadedLevelName == Values.scenes[Values.scn_battle])
		{
			OnNextButtonPressed();
		}
	}
	
	private void AlphaCardGlare(float a)
	{
		cardGlare.color = new Color(1,1,1,a);
	}
	private void RotateCardGlare()
	{
		rotate++;
		cardGlare.transform.localEulerAngles = new Vector3(0, 0, (float)rotate);
	}
	
	private void handleButtonPress()
	{
		if (Util.handleTouch ())
		{
			if (Util.tapPressed)
			{
				// start a ray where the touch was 
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				// check if it collided with anything!
				float dist = 40f;
				RaycastHit[] hits = Physics.RaycastAll(ray, dist);
				if (hits.Length > 0)
				{
					for(int i=0; i<hits.Length; ++i)
					{
						if(hits[i].collider.tag == "replay")
                        {
							if (sounds)
								sounds.PlayButtonSound();
							
							if (!isPVP && showUserBar && srvr.my_player.energy_current >= srvr.getCurSubLocation().energy_req)
							{
								// save the original state of board on local user defaults
								srvr.my_player.saveOrCreatePlayerQuestDataOnStart(
									srvr.getCurSubLocation().questMapObjectId);
								// subtract energy
								srvr.my_player.SubtractEnergy(srvr.getCurSubLocation().energy_req);
								topBarScr.ChangeEnergy();

								// if energy was previously full, start the count down
								if (srvr.my_player.energy_current + srvr.getCurSubLocation().energy_req == srvr.my_player.energy_max)
								{
									topBarScr.TriggerEnergyCountDown();
								}
								
								replayPressed = true;
								setState(s_raiseWindow);
							}
							else
							{
								//go to low energy store
								topBarScr.LoadSpecialStoreMessage();
							}
						}
					}
				}
			}
		}
	}
	
	private void SendDefaultMessage()
	{
		string defaultMessage = srvr.my_player.username + "'s battle against " + srvr.pvpServerData.pvpOpponentData.targetName + " was victorious!";
        srvr.pvpServerData.pvpOpponentData.bragMessage = "";
		Debug.Log("SENDDEFAULTMESSAGE");
        if (srvr.my_player.chosenVictim != null)
        {
            if (!srvr.my_player.chosenVictim.isNPC)
            {
                srvr.CreateNoti(srvr.my_player.chosenVictim.victimID, Values.n_stolenCard, defaultMessage,
                    srvr.my_player.playerObjectId, srvr.my_player.username, !srvr.pvpServerData.pvpOpponentData.attackerWon, srvr.my_player.chosenVictim.chosenCard.cardDataObjectId,
                    srvr.my_player.chosenVictim.chosenCard.cardMetaId);
            }
            srvr.my_player.chosenVictim = null;
        }
        else
        {
            if (!srvr.pvpServerData.pvpOpponentData.isNPC)
            {
                srvr.CreateNoti(srvr.pvpServerData.pvpOpponentData.targetObjectId, Values.n_PVPBattle, defaultMessage,
                    srvr.my_player.playerObjectId, srvr.my_player.username, !srvr.pvpServerData.pvpOpponentData.attackerWon);
            }
        }
	}
	
	 private IEnumerator AnimateStars()
    {
		int totalStars = stars;
		int curStar =0;
		
		if(totalStars <= 0)
			starObjs[0].transform.parent.gameObject.SetActive(false);
		else
			starObjs[0].transform.parent.gameObject.SetActive(true);
		
		while(totalStars > 0)
		{
			GameObject star = starObjs[curStar];
			
			star.GetComponent<SpriteRenderer>().color = Color.white;
			star.transform.localScale = Vector3.one;
			
			while(star.transform.localScale.x > .5f)
			{
				star.transform.localScale = Vector3.MoveTowards(star.transform.localScale, new Vector3(.5f, .5f, .5f), starsSpeed  * Time.deltaTime); 
				yield return null;
			}
			
			++curStar;			
			if(curStar > 2)
				break;
				
			--totalStars;
		}
	}
	
	private void ShowMemoryGameHint()
	{
		if(genericMessage == null)
		{
			GameObject genMsg = Instantiate(Resources.Load<GameObject>("Prefabs/Utilities/GenericMessage")) as GameObject;
			genericMessage = genMsg.GetComponent<GenericMsgScr>();
		}
		
		if(genericMessage != null)
		{
			genericMessage.init(tutorialText4, null);
			
			if(Application.loadedLevelName == Values.scenes[Values.scn_hiddenObj])
			{
				genericMessage.transform.position = new Vector3(0f,2.41f,2.41f-.08f);
			}
			else
			{
				genericMessage.transform.position = new Vector3(0f,2.41f,0);
			}
			
			genericMessage.gameObject.renderer.sortingLayerName = Util.sortingLayer8;
			//set all the sub layers.
			foreach(Transform t in genericMessage.transform)
			{
				t.renderer.sortingLayerName = Util.sortingLayer9;
				foreach(Transform t2 in t.transform)
				{
					t2.renderer.sortingLayerName = Util.sortingLayer8;
				}
			}
		}
		
		renderer.sortingLayerName = Util.sortingLayer5;
	}
	
	private void ShowRewardCardTutorial()
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object> ();
		eventParams.Add("Stage", "Match3 Reward Card Tutorial");
		Util.LogEvents(Values.al_tutorialEvent, eventParams);
		
		PlayerPrefs.SetInt(hintString, 1);
		if(genericMessage != null)
		{
			genericMessage.init(tutorialText1, null);
			genericMessage.transform.position = new Vector3(0f, 4.2f, 0);
			EnableDisableButtons(false);
			genericMessage.gameObject.renderer.sortingLayerName = Util.sortingLayer7;
			//set all the sub layers.
			foreach(Transform t in genericMessage.transform)
			{
				t.renderer.sortingLayerName = Util.sortingLayer7;
				foreach(Transform t2 in t.transform)
				{
					t2.renderer.sortingLayerName = Util.sortingLayer7;
				}
			}
			
			//show the arrow.
			if(tutorialArrow != null)
			{
				tutorialArrow.gameObject.SetActive(true);
				tutorialArrow.transform.localScale = new Vector3(1f,1f,1f);
			}
		}
		else
		{
			Debug.Log("NO GENERIC MESSAGE FOUND");
		}
	}
	
	public void ShowOpenCardDetail()
	{
		if(tutorialArrow != null)
			tutorialArrow.gameObject.SetActive(false);
		GetCard gCard = FindObjectOfType(typeof(GetCard)) as GetCard;

		if(gCard != null)
		{
			Debug.Log("FOUND CANVAS");
		}

		BackupCloseButton cancelButton = FindObjectOfType(typeof(BackupCloseButton)) as BackupCloseButton;
		if(cancelButton != null)
		{
			cancelButton.Init();
		}
		if(genericMessage != null)
		{
			genericMessage.init(tutorialText2, "OK", NextTutorial);
			genericMessage.transform.position = new Vector3(0f, -3.5f, 0f);
			genericMessage.gameObject.renderer.sortingLayerName = "BattleMessages";
			//set all the sub layers.
			foreach(Transform t in genericMessage.transform)
			{
				t.renderer.sortingLayerName = "BattleMessages";
				foreach(Transform t2 in t.transform)
				{
					t2.renderer.sortingLayerName = "BattleMessages";
				}
			}
		}
	}
	
	public void ShowTapOnMyCard()
	{
		Dictionary<string, object> eventParams = new Dictionary<string, object> ();
		eventParams.Add("Stage", "Match3 Tutorial Ended");
		Util.LogEvents(Values.al_tutorialEvent, eventParams);
		
		
		EnableDisableButtons(true);
		srvr.my_player.questTutDone = true;
		
		
		
		if(!srvr.my_player.pvpTutFirst)
		{
			myCardButton.GetComponent<BoxCollider2D>().enabled = false;
			srvr.my_player.setTutorialState(srvr.my_player.t_pvpAttacked);
			if(tutorialArrow != null)
			{
				tutorialArrow.gameObject.SetActive(true);
				tutorialArrow.transform.localEulerAngles = new Vector3(0, 0, -90f);
				tutorialArrow.transform.localScale = Vector3.one;
				tutorialArrow.arrowPointingTo = arrowDirection.down;
				Vector3 forPos = nextButton.transform.localPosition;
				forPos.y +=.5f;
				tutorialArrow.setPositon(forPos);
			}
		}
		
		
		srvr.my_player.savePlayer();
	}
	
	public void NextTutorial()
	{
		Debug.Log("Next Tut");
		GetCard gCard = FindObjectOfType(typeof(GetCard)) as GetCard;

		if(gCard != null)
		{
			gCard.tutorialArrow.SetActive(true);
		}
	}

	public void EnableDisableButtons(bool enable)
	{
		nextButton.GetComponent<BoxCollider2D>().enabled = enable;
		
		
		RewardMyCardButton myCardBtn = gameObject.GetComponentInChildren<RewardMyCardButton>();
		if(myCardBtn)
		{
			myCardBtn.gameObject.GetComponent<BoxCollider2D>().enabled = enable;
		}
	}
	public void OnNextButtonPressed()
	{
		
		if(isPVP)
        {
            if(canUpdatePVPHistory)
            {
               srvr.pvpServerData.UpdatePVPHistory(userWon);
                Debug.Log("UPDATING PVP HISTORY");
            }
            else
            {
                Debug.Log("PVP HISTORY ALREADY UPDATED");
            }
            
            CreateNotificationOnServer();
        }
	}
	
	public void CreateNotificationOnServer()
    {
		//bragMessage is the reply from opponent message
		
		string message = string.Empty;
		string message2 = string.Empty;
		
		// message from opponent
		if (!string.IsNullOrEmpty (srvr.pvpServerData.pvpOpponentData.bragMessage)) 
        {
			message = srvr.pvpServerData.pvpOpponentData.bragMessage;
		}

		message2 = srvr.my_player.username + "'s battle against " + srvr.pvpServerData.pvpOpponentData.targetName + (srvr.pvpServerData.pvpOpponentData.attackerWon ? " was victorious!" : " was defeated!");
		
        if (srvr.my_player.chosenVictim != null)
        {
            Debug.Log("Create Stolen Card Notification");
            srvr.CreateNoti(srvr.my_player.chosenVictim.victimID, Values.n_stolenCard, message + message2,
                srvr.my_player.playerObjectId, srvr.my_player.username, !srvr.pvpServerData.pvpOpponentData.attackerWon, srvr.my_player.chosenVictim.chosenCard.cardDataObjectId,
                srvr.my_player.chosenVictim.chosenCard.cardMetaId, srvr.pvpServerData.pvpOpponentData.targetMetaId,
                srvr.pvpServerData.pvpOpponentData.targetPlayerCardId, srvr.pvpServerData.pvpOpponentData.targetLevel);
            srvr.my_player.chosenVictim = null;
        }
        else
        {
            srvr.CreateNoti(srvr.pvpServerData.pvpOpponentData.targetObjectId, Values.n_PVPBattle, message + message2,
                srvr.my_player.playerObjectId, srvr.my_player.username, !srvr.pvpServerData.pvpOpponentData.attackerWon, null, null,
                srvr.pvpServerData.pvpOpponentData.targetMetaId, srvr.pvpServerData.pvpOpponentData.targetPlayerCardId,
                srvr.pvpServerData.pvpOpponentData.targetLevel);
        }
    }
	
	
	
	public bool CanShowRating()
	{
	   bool canShow = false;
		//get android or apple bool
		
		int currentLevel = player.level;
		int lowLimitRateLevel = Values.rateLevel;
		int upperLimitRateLevel = Values.upperLimitRateLevel;
		bool rateAllowed = false;
		
		#if UNITY_ANDROID
			rateAllowed = Values.rateAllowedAndroid;
		#elif UNITY_IPHONE
			rateAllowed = Values.rateAllowedAndroid;
		#endif

            if(rateAllowed && leveledUp && !PlayerPrefs.HasKey(rateString) && currentLevel >= lowLimitRateLevel && currentLevel <= upperLimitRateLevel)
            {
                canShow = true;
            }
		
		return canShow;
	}
	
	private void PlayLeveledUpAnimation()
	{
		EnableDisableButtons(false);
		bMessageButton.GetComponent<BoxCollider2D>().enabled = false;
		replayBtn.GetComponent<BoxCollider>().enabled = false;
		twitterButton.GetComponent<BoxCollider2D>().enabled = false;
        facebookButton.GetComponent<BoxCollider2D>().enabled = false;
		
		speedUpButton.GetComponentInChildren<TextMesh>().text = "NEXT";
		speedUpButton.GetComponent<BoxCollider2D>().enabled = false;
		
		GameObject spreadObj = Instantiate(Resources.Load<GameObject>("Prefabs/StartingPointForCardSpread")) as GameObject;
		spreadObj.GetComponent<CardSpread>().leveledUp = this.leveledUp;
		spreadObj.GetComponent<CardSpread>().canGetSeasonReward = this.canGetSeasonRewardType;
		if(Application.loadedLevelName == Values.scenes[Values.scn_battle])
		{
			spreadObj.GetComponent<CardSpread>().offsetZ = 0f;
		}
		else if(Application.loadedLevelName == Values.scenes[Values.scn_hiddenObj])
		{
			spreadObj.GetComponent<CardSpread>().offsetZ = 11f;
		}
		spreadObj.transform.position = new Vector3(-8.97f, -9.88f, spreadObj.GetComponent<CardSpread>().offsetZ);
	}
	
	public void PrepareToDropWindow()
	{
		setState(s_currencySilver); 
	}
	
	public void PrepareForLevelUpAnimation()
	{
		runAnimOnce = true;
		setState(s_leveledUpAnimation);
		renderer.sortingLayerName = Util.sortingLayer9;
		renderer.sortingOrder = 100;
		GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		
		if(Application.loadedLevelName == Values.scenes[Values.scn_hiddenObj])
		{
			transform.localScale = new Vector3(2f, 2f, 1.48f);
		}
		
		//hide the currencies
		windowGold.gameObject.SetActive(false);
		windowSilver.gameObject.SetActive(false);
		
	}
	
}
