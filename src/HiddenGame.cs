/*
 * Runs a hidden-object minigame as a per-frame state machine in Update. It waits for server init,
 * then builds the scene and item list in handleInit, animates the intro in handleIntro, runs the
 * tap, hint and timer loop in handleMain, and pays out results in handleGameOver before moving to
 * s_idle. setState resets subState on every transition, so each handler starts its sub-steps from
 * zero. Running out of time or turns opens a dialog that spends gold for bonus time and turns, or
 * starts a real-money purchase. A revealed item finds its panel checkmark through shownItemLink,
 * keyed by prefab name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HiddenGame : MonoBehaviour {
	

	/// <summary>
	/// State ids passed to setState. Update has no branch for s_idle or s_tutorial, so nothing runs
	/// per frame in those states until a callback calls setState again.
	/// </summary>
	const int s_serverLoad=0;
	const int s_init=1;
	const int s_intro=2;
	const int s_main=3;
	const int s_gameOver=4;
	const int s_idle=5;
	const int s_inAppCheck=6;
	const int s_tutorial=7;

	public SpriteRenderer BG;
	public SpriteRenderer panel;
	public SpriteRenderer hint;
	public SpriteRenderer hintArea;
	public GameObject[] shownItemPosArr;

	public TextMesh timeMesh;
	public TextMesh turnsMesh;
	public TextMesh itemsMesh;
	public TextMesh gameStatus;
	public Transform modePos1;
	public Transform modePos2;

	private GameObject clockObj;
	private GameObject heartObj;
	private Vector3 clockFinalPos;
	private Vector3 heartFinalPos;
	
	List<HOScript> HOScriptList = new List<HOScript>();
	List<HOMeta> HOMetaList = new List<HOMeta>();

	private Dictionary<string, SpriteRenderer> shownItemLink = new Dictionary<string, SpriteRenderer>();

	public BackButton backBtn;
	public RewardsPF rewardWindow;
	public ParticleSystem hintPartles;
	public GameObject introBG;
	public GameObject itemPanel;
	public TextMesh introText;
	public TextMesh modesText;
	public FadeOut removedTimeFadeOut;
	public GenericMsgScr outOfTimeDialog;
	public GenericMsgScr youNeedDialog;
	public SpriteRenderer gameEndFadeOut;
	public GenericMsgScr tutorialPanelScr;
	public GameObject tutorialBtnObj;
	public GameObject backBtnObj;
	public TextMesh BGloadText;

	private Vector3 removedTimeStartPos;

	private float hintPartlesStartLifetime;
	/// <summary>
	/// Seconds deducted per hint; Start also writes this value into the floating "-10" label.
	/// </summary>
	private int hintTimeOffset=10;
	/// <summary>
	/// Below this many seconds the clock text flashes red, the hint button drops to half alpha, and
	/// the clock sound plays once.
	/// </summary>
	private int showRedTime=20;
	/// <summary>
	/// Hints are refused once fewer than this many seconds remain.
	/// </summary>
	private int hintTimeLimit=15;

	private FadeOut introFadeOut;

	private ServerData srvr;
	private PlayerQuestData playerQuestData;
	private SubLocationMeta subLocationMeta;
	private PlayerData player;
	private AudioSource sound;
	private float soundVolume = 1.0f;

	public AudioClip a_clock;
	public AudioClip a_hintBtn;
	public AudioClip a_missedObj;
	public AudioClip a_revealObj;

	private Vector3 hintAreaScale;

	private HOScript activeItem;

	private int selMetaIndex;
	private float timerCountDown=0.0f;
	private float totalCountDownTime;
	
	private float moveSpeed=0.0f;

	private int subState=0;
	private int state=0;
	private int numTurns=0;
	private int foundItems=0;
	private int totalItems=0;

	private float cameraZ;

	private List<int> findItemList = new List<int>();

	private int playerGold;

	/// <summary>
	/// Placeholders that handleInit replaces with the lowest-valued gold pack from the server
	/// store.
	/// </summary>
	private string itemPackName = "200";
	private float itemPrice = 1.99f;

	private StoreData realMoneyStoreItem;

	private Color colorHalfAlpha = new Color(1.0f,1.0f,1.0f,0.5f);
	private Color colorFullAlpha = new Color(1.0f,1.0f,1.0f,1.0f);

	private float flashTimer=0.0f;
	private float flashTimeAmt=0.5f;
	private bool showRed;
	private bool playOnce;

	/// <summary>
	/// A value of 1 means the tutorial has not been shown yet. It is read from and written back to
	/// PlayerPrefs.
	/// </summary>
	private int showHiddenObjectTutorial=1;

	private GameMusic gameMusic;

	/// <summary>
	/// Overwritten from Values in handleInit; bonusTurnsAmount is recomputed there from the
	/// starting turn count.
	/// </summary>
	private int bonusTimeGoldCost = 15;
	private int bonusTurnsAmount = 3;


	public int totalWins;


	// Use this for initialization
	void Start () {
		// Resets the debug flags on every start, overriding their field initializers further down.
		debugIgnoreServer=false;
		debuging=false;
		debugReverseTouch=false;
		
		srvr = ServerData.Instance;

		Util.aspectPos(BG.gameObject,true,true,false);
		Util.aspectPos(panel.gameObject,true,true,false);
		Util.aspectPos(hintArea.gameObject,true,true,false);
		Util.aspectPos(introBG,true,true,false);
		Util.aspectPos(tutorialBtnObj,false,true,false);
		Util.aspectPos(tutorialPanelScr.gameObject,true,true,false);

		hintAreaScale = hintArea.transform.localScale;
		// Saved so handleHint can restore the full particle lifetime after halving it.
		hintPartlesStartLifetime = hintPartles.startLifetime;
		hintArea.gameObject.SetActive(false);
		removedTimeStartPos = removedTimeFadeOut.transform.position;
		removedTimeFadeOut.transform.GetComponent<TextMesh>().text = "-"+hintTimeOffset;

		introFadeOut =  introBG.GetComponent<FadeOut>();
		introBG.SetActive(true);

		flashTimer=flashTimeAmt;

		turnsMesh.transform.parent.gameObject.SetActive(false);

		clockObj = timeMesh.transform.parent.gameObject;
		clockFinalPos = clockObj.transform.position;
		heartObj = turnsMesh.transform.parent.gameObject;
		heartFinalPos = heartObj.transform.position;
		// The heart and clock start at the mode-label positions; handleIntro slides them to the
		// positions saved just above.
		heartObj.transform.position = modePos1.position;
		clockObj.transform.position = modePos2.position;

		setState(s_serverLoad);

		if (GameObject.Find("musicObj") != null) {
			gameMusic = GameObject.Find("musicObj").GetComponent<GameMusic>();
		}
		
		if (GameObject.Find("soundObj") != null) {
			sound = GameObject.Find("soundObj").GetComponent<AudioSource>();
			soundVolume = sound.volume;
		}

		showHiddenObjectTutorial = PlayerPrefs.GetInt("showHiddenObjectTutorial",showHiddenObjectTutorial);

		// BG starts fully transparent with no sprite. handleIntro waits for loadBackground to
		// supply the sprite, then fades the alpha up.
		BG.renderer.material.color = new Color(1f, 1f, 1f, 0f);
		BG.GetComponent<SpriteRenderer>().sprite = null;
		
	}
	
	void Update () {
		if(state==s_serverLoad){
			if(Values.serverInitComplete() || debugIgnoreServer) //in editor don't need to connect to the network.
				setState(s_init);
		}else if(state==s_init){
			handleInit();
		}else if(state==s_intro){
			handleIntro();
		}else if(state==s_main){
			handleMain();
		}else if(state==s_gameOver){
			handleGameOver();
		}else if(state==s_inAppCheck){
			// After a purchase attempt, this polls until the player's gold rises. It then reopens
			// the out-of-time dialog with the new balance and switches to s_main.
			if(player!=null){
				if(playerGold<player.gold){
					playerGold= player.gold;
					timerEnded();
					setState(s_main);
				}
			}
		}
		
	}

	private void handleTutorialClose(){
		setState(s_main);
	}

	/// <summary>
	/// Builds the five scene definitions, applies server overrides for scene, items, time and
	/// turns, then instantiates the hidden items and their panel slots before starting the intro.
	/// </summary>
	private void handleInit(){
		//---Load HO Scenes
		HOMeta metaData = new HOMeta();
		metaData.BGName = "BG1";
		metaData.numItems=32;
		HOMetaList.Add(metaData);

		metaData = new HOMeta();
		metaData.BGName = "BG2";
		metaData.numItems=40;
		// Item numbers listed in missingItems are seeded into noDuplicates below, so random picks
		// never choose them.
		metaData.missingItems = new int[]{3, 8, 9, 10, 11, 17, 18, 19, 20, 22, 28, 29, 34, 35};
		HOMetaList.Add(metaData);

		metaData = new HOMeta();
		metaData.BGName = "BG3";
		metaData.numItems=42;
		metaData.missingItems = new int[]{26,  27,  30 };
		HOMetaList.Add(metaData);

		metaData = new HOMeta();
		metaData.BGName = "BG4";
		metaData.numItems=36;
		metaData.missingItems = new int[]{23};
		HOMetaList.Add(metaData);

		metaData = new HOMeta();
		metaData.BGName = "BG5";
		metaData.numItems=17;
		metaData.missingItems = new int[]{10};
		HOMetaList.Add(metaData);

		// Defaults of 120 seconds and 5 turns, used when there is no server sub-location or it
		// gives no override.
		timerCountDown=120.0f;
		numTurns=5;

		bonusTimeGoldCost = Values.bonusTimeGoldCost;

		if(!debugIgnoreServer && srvr.getCurSubLocation()!=null){
			subLocationMeta = srvr.getCurSubLocation();
			player=srvr.my_player;
			playerGold = player.gold;
			
			if (player.questsDict.ContainsKey(subLocationMeta.questMapObjectId)){
				playerQuestData = player.questsDict[subLocationMeta.questMapObjectId];
			}

			if(realMoneyStoreItem==null){
				List<StoreData> goldPackList = new List<StoreData>();
				foreach(StoreData currentItem in srvr.store.storeData){
					if(currentItem.type==storePackType.gold){
						goldPackList.Add(currentItem);
					}
				}
				// Sorted ascending by itemValue, so index 0 is the smallest gold pack offered in
				// the out-of-gold dialog.
				goldPackList.Sort((StoreData x, StoreData y)=>x.itemValue.CompareTo(y.itemValue));
				realMoneyStoreItem = goldPackList[0];
				itemPackName = realMoneyStoreItem.bundleName;
				itemPrice = realMoneyStoreItem.price;
			}

			

			if(subLocationMeta.hiddenObjItems!=null){
				// The first entry is a 1-based scene number. For example, 3 selects index 2 (BG3);
				// zero, negative or too-large values keep index 0.
				if(subLocationMeta.hiddenObjItems.Count>0 && HOMetaList.Count>= subLocationMeta.hiddenObjItems[0] && subLocationMeta.hiddenObjItems[0]>0)
					selMetaIndex = subLocationMeta.hiddenObjItems[0]-1;
						
				// Fixed item lists apply only on the first win (no rewards yet). Entries 1..6 give
				// at most six items, and numbers above the scene's numItems are dropped.
				if(subLocationMeta.hiddenObjItems.Count>1  && (playerQuestData==null || playerQuestData.rewardsArray.Count==0)){
					// Clearing useRandom keeps the fixed list from being replaced by random picks
					// later in this method.
					useRandom=false;
					for(int i=1; i < Mathf.Min(subLocationMeta.hiddenObjItems.Count,7); i++){
						if(subLocationMeta.hiddenObjItems[i]<=HOMetaList[selMetaIndex].numItems ){
							findItemList.Add(subLocationMeta.hiddenObjItems[i]);
						}
					
					}
				}

				if(subLocationMeta.battleDifficulty!=null){

					// The first difficulty entry replaces the timer only when it is above 15
					// seconds.
					if(subLocationMeta.battleDifficulty.Count>0 && subLocationMeta.battleDifficulty[0]>15){
						timerCountDown =  subLocationMeta.battleDifficulty[0];
					}
					
					// In the second entry, a positive value sets the turn count and zero disables
					// turns. A negative value disables turns until the first reward, then gives
					// its magnitude: -4 means 4 turns on replays.
					if(subLocationMeta.battleDifficulty.Count>1){
						if(subLocationMeta.battleDifficulty[1]<=0){
							if(playerQuestData==null || playerQuestData.rewardsArray.Count==0 || subLocationMeta.battleDifficulty[1]==0){
								enableTurns=false;
							}else{
								numTurns = -subLocationMeta.battleDifficulty[1];
							}

						}else{
							numTurns =  subLocationMeta.battleDifficulty[1];
						}
					}

					
				}
			}

		}
		
			
		
		totalCountDownTime = timerCountDown;
		// With 5 turns, (int)(5*0.6f) gives 3 bonus turns; with 4 turns it gives 2.
		bonusTurnsAmount = (int)(numTurns*0.6f);

		heartObj.SetActive(enableTurns);
		// Without turns, the heart is hidden and the clock takes the first mode position instead.
		if(!enableTurns){
			modesText.text = "Mode:";
			clockObj.transform.position = modePos1.position;
		}
		// Positive camera distance, used as the z value when converting a missed tap to world
		// space.
		cameraZ = Camera.main.transform.position.z*-1;
		
		totalItems=findItemList.Count;

		// setClockTime ignores its argument and formats timerCountDown directly.
		timeMesh.text = setClockTime(timerCountDown);
		
		HOMeta currentMetaData = HOMetaList[selMetaIndex];
		
		loadBackground();

		if(useRandom){

			// Random mode always picks six distinct item numbers from 1 to numItems.
			// Random.Range(0, n) on ints returns 0..n-1, so adding 1 gives 1..n.
			List<int> noDuplicates = new List<int>();
			totalItems=6;
			findItemList.Clear();
			
			if(currentMetaData.missingItems!=null){
				for(int j=0; j<currentMetaData.missingItems.Length; j++){
					noDuplicates.Add(currentMetaData.missingItems[j]);
				}
			}
			
			for(int i=0; i < Mathf.Min(totalItems,6);i++){//max 6 items
				int rand=Random.Range(0, currentMetaData.numItems)+1;
				while(noDuplicates.Contains(rand)){ //remove duplicates.
					rand=Random.Range(0, currentMetaData.numItems)+1;
				}
				findItemList.Add(rand);
				noDuplicates.Add(rand);
			}
		}
		
		setItemsText( foundItems);
		setTurns(numTurns);
	

		for(int i=0; i<findItemList.Count; i++){
			Debug.Log(findItemList[i]);
			
			// Each item prefab is loaded from prefabs/hiddenObject/BG<scene>/<item number>.
			GameObject hideObj = Instantiate( 
			                       Resources.Load("prefabs/hiddenObject/BG"+(selMetaIndex+1) +"/"+findItemList[i])) 
			                        as GameObject;

			// Removing "(Clone)" makes the object name equal the item number, which is the
			// shownItemLink key looked up when the item is tapped.
			hideObj.name = hideObj.name.Replace("(Clone)", string.Empty);
			// Items stay invisible unless debugReverseTouch is set; handleMain only accepts a hit
			// whose renderer state equals that flag.
			hideObj.renderer.enabled = debugReverseTouch;
			
			HOScript hos = hideObj.GetComponent<HOScript>();
			
			hos.init(this);

			Util.aspectPos(hideObj,true,true,true);
			
			HOScriptList.Add(hos);
			// Only the first six items get a panel slot, matching the six positions in
			// shownItemPosArr.
			if(i<6){
				GameObject hideUIObj = Instantiate( 
				                        Resources.Load("prefabs/hiddenObject/itemBG")) 
				                      as GameObject;
				
								
				HOScript hosMain = hideObj.GetComponent<HOScript>();

				hideUIObj.transform.SetParent(itemPanel.transform, false);
				Util.aspectPos(hideUIObj,true,true,false);
				hideUIObj.transform.position = shownItemPosArr[i].transform.position;

				SpriteRenderer sr = hideUIObj.transform.FindChild("itemImg").GetComponent<SpriteRenderer>();
				sr.sprite = hideObj.GetComponent<SpriteRenderer>().sprite;

				Debug.Log(sr.sprite.bounds.size);
				Debug.Log(hideUIObj.renderer.bounds.size);
				Debug.Log (hideUIObj.GetComponent<SpriteRenderer>().sprite.bounds.size);

				Vector3 currentScaleSize = sr.transform.localScale;
				// Uses the smaller of the width and height ratios so the sprite fits inside the
				// slot. For a 2x1 slot and a 4x1 sprite, the ratios are 0.5 and 1, so the scale is
				// 0.5.
				float scaleAmt = hideUIObj.renderer.bounds.size.x/sr.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
				if(scaleAmt>(hideUIObj.renderer.bounds.size.y/sr.GetComponent<SpriteRenderer>().sprite.bounds.size.y) ){
					scaleAmt = (hideUIObj.renderer.bounds.size.y/sr.GetComponent<SpriteRenderer>().sprite.bounds.size.y);
				}
				sr.transform.localScale = new Vector3(currentScaleSize.x*1.0f*scaleAmt,
				                                    currentScaleSize.y*1.0f*scaleAmt,
				                                    1f);
				// Black tint shows the item as a silhouette until it is found.
				sr.color= new Color(0,0,0,1);

				
				
				shownItemLink.Add(hideObj.name,hideUIObj.transform.FindChild("isComplete").GetComponent<SpriteRenderer>());

			}
	
		}

		// The panel starts offset and handleIntro slides it to the origin.
		itemPanel.transform.position = new Vector3(-1.46f,3f,0f);
		Util.aspectPos(itemPanel,false,true,false);
		
		setState(s_intro);
	}
	private void enableItems(bool activeState){
		for(int i=0; i<HOScriptList.Count; i++){
			HOScriptList[i].gameObject.SetActive(activeState);
		}
	}
	/// <summary>
	/// Counts the timer down, clamped at zero, and redraws the clock. Below showRedTime it toggles
	/// red rich-text colour every flashTimeAmt seconds. At zero it hands off to timerEnded, which
	/// leaves s_main, so this branch runs once.
	/// </summary>
	private void countDown(){
		
		if(timerCountDown>0){

			timerCountDown -= Time.deltaTime;
			if(timerCountDown<0)
				timerCountDown=0f;

			if(timerCountDown>=showRedTime){
				hint.color = colorFullAlpha;
			}else{
				hint.color = colorHalfAlpha;
			}

			string seconds="";
			if(timerCountDown < showRedTime){
				if(!playOnce){
					AudioSource.PlayClipAtPoint(a_clock, Vector3.zero, soundVolume);
					playOnce = true;
				}
				flashTimer -= Time.deltaTime;
				if(flashTimer<0){
					showRed = !showRed;
					flashTimer = flashTimeAmt;
				}

				
			}
			if(showRed){
				seconds = "<color=red>";
			}
			
			seconds+=setClockTime(timerCountDown);

			if(showRed){
				seconds+= "</color>";
			}

			timeMesh.text = seconds;
		}else{
			gameStatus.text = "Time is up!";
			youNeedDialog.close();
			timerEnded();
		}

	}

	/// <summary>
	/// Example: 125.7 seconds truncates to 125, giving 2 minutes and 5 seconds, shown as "02:05".
	/// </summary>
	string setClockTime(float second){
		int minutes = (int)(timerCountDown%3600)/60;
		int secondsRemaining = (int)(timerCountDown%3600)%60;
		return minutes.ToString("00")+":"+secondsRemaining.ToString("00");
	}

	/// <summary>
	/// Freezes play by disabling all items, then offers bonus time for gold. "No" ends the game;
	/// "Yes" tries to pay.
	/// </summary>
	private void timerEnded(){
		Debug.Log("timerEnded");
		enableItems(false);
		setState(s_inAppCheck);
		outOfTimeDialog.init("You have "+playerGold
		                     +System.Environment.NewLine+"Get 60 seconds and "+bonusTurnsAmount+" turns for "+bonusTimeGoldCost+"       ?", "No","Yes",
		                     new System.Action(noReturnOnOutOfTime),
		                     new System.Action(yesReturnOnOutOfTime));
	}

	private void noReturnOnOutOfTime(){
		setState(s_gameOver);
	}
	/// <summary>
	/// Example: with a cost of 15, 20 gold and 3 bonus turns, the player gains 3 turns and 60
	/// seconds, is left with 5 gold, and play resumes.
	/// </summary>
	private void yesReturnOnOutOfTime(){
		if( playerGold>=bonusTimeGoldCost){
			numTurns+=bonusTurnsAmount;
			setTurns(numTurns);
			timerCountDown+=60;
			player.AddGold(-bonusTimeGoldCost);
			playerGold=player.gold;
			gameStatus.text = string.Empty;
			showRed= false;
			enableItems(true);
			setState(s_main);
		}else{
			// Not enough gold: shows the shortfall and offers the cheapest pack. "No" goes back to
			// the bonus dialog through timerEnded; "Yes" starts the store purchase.
			outOfTimeDialog.close();
			youNeedDialog.init("You have "+playerGold
			                   +System.Environment.NewLine+"You need "+(bonusTimeGoldCost-playerGold)+System.Environment.NewLine+" Buy "+itemPackName+"      for $"+itemPrice+"?", "No","Yes",
			                   new System.Action(timerEnded),
			                   new System.Action(yesInAppPurchase));


		}
	}

	private void yesInAppPurchase(){
		initInAppPurchase();
	}

	/// <summary>
	/// Only proceeds when the internet check passes, then starts the store flow for the first
	/// Unibill item whose Id matches the chosen pack. The gold credit is picked up later by the
	/// s_inAppCheck poll.
	/// </summary>
	public void initInAppPurchase(){
		bool result = ServerData.Instance.CheckInternetConnected(true,null);
		if (result){
			foreach(PurchasableItem item in uniBillData.Instance.unibillItems){
				if(item.Id==realMoneyStoreItem.packId){
					Debug.Log("RealMoneyPurchase");
					Store_Canvas.purchasedStoreData = realMoneyStoreItem;
					Store_Canvas.BeginUnibill(item,realMoneyStoreItem);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Sub-steps: 0 resets the load timer; 1 waits for the background sprite and reloads it every
	/// 10 seconds; 2 starts the fade; 3 slides the UI in and fades BG until everything has arrived.
	/// </summary>
	private void handleIntro(){
		Sprite BGSprite = BG.GetComponent<SpriteRenderer>().sprite;
		if(subState==0){
			BGLoadTimer=0;
			subState++;
		}else if(subState==1){
			BGLoadTimer+=Time.deltaTime;
			if(BGSprite!=null){
				subState++;
			}else{
				if(BGLoadTimer>10f){
					BGLoadTimer=0f;
					loadBackground();
				}
			}

		}else if(subState==2){
			introFadeOut.init (true);
			// Starting speed comes from a single frame's deltaTime and then grows 10% per frame
			// below, so the slide accelerates.
			moveSpeed = 0.05f*Time.deltaTime;

			subState++;

		}else{

			if(introFadeOut.startTimer<1f){
				itemPanel.transform.position = Vector3.MoveTowards(itemPanel.transform.position, Vector3.zero, moveSpeed);
				clockObj.transform.position = Vector3.MoveTowards(clockObj.transform.position, clockFinalPos, moveSpeed*2);
				heartObj.transform.position = Vector3.MoveTowards(heartObj.transform.position, heartFinalPos, moveSpeed*2);
				moveSpeed*=1.1f;
			}
			
			
			if(BGSprite!=null){
				if(BG.renderer.material.color.a<1){
					// Alpha rises 0.1 per frame, so a full fade takes about ten frames.
					BG.renderer.material.color = new Color(1f, 1f, 1f, BG.renderer.material.color.a + 0.1f);
				}else{
					BGloadText.gameObject.SetActive(false);
				}
			}else{
				BGloadText.gameObject.SetActive(false);
			}
			if(introFadeOut.startTimer<=0 || itemPanel.transform.position == Vector3.zero){ 
				// The int cast truncates, so 0.99 counts as 0 and alpha must reach at least 1
				// first.
				if((int)BG.renderer.material.color.a==1 && BGSprite != null){ 
					BGloadText.gameObject.SetActive(false);
					introText.text = "Go!";
					modesText.text = string.Empty;
					
					// MoveTowards lands exactly on its target, so these equality checks all become
					// true once every slide finishes.
					if(itemPanel.transform.position == Vector3.zero && introFadeOut.startTimer<=0 && 
					   clockObj.transform.position == clockFinalPos && heartObj.transform.position == heartFinalPos){
						setState(s_main);
						
					}}
				
			}
		}
		
	}

	/// <summary>
	/// Each tap raycasts up to 15 units. A hit either reveals an item or triggers a UI button by
	/// object name; a tap that hits nothing costs a turn.
	/// </summary>
	private void handleMain(){
	    Vector3 touchPosition = Input.mousePosition;
		Util.handleTouch();
		if(Util.tapPressed){
			Ray ray = Camera.main.ScreenPointToRay(touchPosition);
			RaycastHit[] hits = Physics.RaycastAll(ray,15.0f);
			
			if(hits.Length>0){
				Util.logD("hit:");

				for(int i=0; i<hits.Length; i++){
					// Only the first unfound item whose renderer state matches debugReverseTouch
					// is revealed; the break stops at one item per tap.
					activeItem = hits[i].transform.GetComponent<HOScript>();
					if(activeItem!=null && !activeItem.found ){

						if(activeItem.renderer.enabled==debugReverseTouch){

							AudioSource.PlayClipAtPoint(a_revealObj, Vector3.zero, soundVolume);

							activeItem.renderer.enabled = !activeItem.renderer.enabled;
							StartCoroutine(fadeIn(shownItemLink[activeItem.gameObject.name]));
							activeItem.found = true;
							// Disabling the collider means later taps on this spot no longer hit
							// the item.
							activeItem.gameObject.collider.enabled = false;
							setItemsText(++foundItems);
							hintArea.gameObject.SetActive(false);
							break;
						}
						
					}else{
						Debug.Log(hits[i].transform.gameObject.name);
						// Buttons are matched by GameObject name, not by component.
						if(hits[i].transform.gameObject.name== hint.gameObject.name){//hintbtn
							handleHint();
						}else if(hits[i].transform.gameObject.name== tutorialBtnObj.name){
							tutorialPanelScr.init(null,string.Empty,new System.Action(handleTutorialClose));
							setState(s_tutorial);
						
						}else if(hits[i].transform.gameObject.name== panel.gameObject.name || hits[i].transform.gameObject.name== backBtn.name){
							Debug.Log("panel");
						}
					}

				}
				
			}else{
				Util.logD("missed:");
				
				AudioSource.PlayClipAtPoint(a_missedObj, Vector3.zero, soundVolume);

				// Drops a missed-touch marker at the tap's world position before the turn is
				// deducted.
				GameObject activeItem = Instantiate( 
				                              Resources.Load("prefabs/hiddenObject/missedTouch")) 
				                              		as GameObject;
				
				touchPosition.z = cameraZ;
				activeItem.transform.position = Camera.main.ScreenToWorldPoint(touchPosition);
				setTurns(--numTurns);
				
			}
			
		}

		
		// Shows the tutorial once, after the intro overlay has fully faded, and saves 0 so it does
		// not show again.
		if(showHiddenObjectTutorial==1 && introFadeOut.getCurrentAlpha()<=0 ){
			tutorialPanelScr.init(null,string.Empty,new System.Action(handleTutorialClose));
			setState(s_tutorial);
			showHiddenObjectTutorial = 0;
			PlayerPrefs.SetInt("showHiddenObjectTutorial",showHiddenObjectTutorial);
		}

		// A win is checked first. Running out of turns, counted only when turns are enabled, leads
		// to the same bonus dialog as a timeout.
		if(foundItems==totalItems){
			gameStatus.text="You Win!";
			setState(s_gameOver);
		}else if(numTurns<=0 &&  enableTurns){
			gameStatus.text="Out of turns.";
			timerEnded();
		}
		
		countDown();
	}

	/// <summary>
	/// Costs hintTimeOffset seconds and highlights an area around the first unfound item in list
	/// order. A repeat hint while the area is still showing uses a half-size area and shorter
	/// particles.
	/// </summary>
	private void handleHint(){
		Debug.Log("hint");
		if(timerCountDown<hintTimeLimit){
			return;
		}

		AudioSource.PlayClipAtPoint(a_hintBtn, Vector3.zero, soundVolume);

		removedTimeFadeOut.gameObject.SetActive(true);
		removedTimeFadeOut.transform.position = removedTimeStartPos;
		removedTimeFadeOut.init(true);


		timerCountDown-=hintTimeOffset;
		HOScript closestObj = null;
		for(int i=0; i<HOScriptList.Count; i++){
			if(!HOScriptList[i].found){
				closestObj = HOScriptList[i];
				break;
			}
		}

		// The scale divides by hintLevel+1: level 0 keeps full size and level 1 halves it.
		hintArea.transform.localScale=hintAreaScale* (1/((float)closestObj.hintLevel+1f)) ;

		// Half of the spare room between area and item; a random offset within this range keeps
		// the item inside the highlighted area.
		float xDiff = (hintArea.bounds.size.x-closestObj.renderer.bounds.size.x)/2.0f;
		float yDiff = (hintArea.bounds.size.y-closestObj.renderer.bounds.size.y)/2.0f;
		
		float xRand = closestObj.transform.position.x + Random.Range(-xDiff,xDiff);
		float yRand = closestObj.transform.position.y + Random.Range(-yDiff,yDiff);
		
		// Clamps the area's centre so the whole area stays inside the background bounds.
		Vector3 maxSize = BG.bounds.max - hintArea.bounds.size/2;
		Vector3 minSize = BG.bounds.min + hintArea.bounds.size/2;
		
		if(xRand < minSize.x){
			xRand = minSize.x;
		}else if(xRand > maxSize.x){
			xRand = maxSize.x;
		}
		
		if(yRand < minSize.y){
			yRand = minSize.y;
		}else if(yRand > maxSize.y){
			yRand = maxSize.y;
		}
		
		hintArea.transform.position = Util.AssignVec(closestObj.gameObject,xRand,yRand);
		// A first hint on this item, or a hint when the area is hidden, sets level 1 and animates
		// the area in. Otherwise it only halves the particle lifetime.
		if(closestObj.hintLevel==0 || !hintArea.gameObject.activeInHierarchy){
			hintPartles.startLifetime = hintPartlesStartLifetime;
			closestObj.hintLevel=1;
			StartCoroutine(scaleUp (hintArea.gameObject));
		}else{
			hintPartles.startLifetime = hintPartlesStartLifetime/2;
		}

		// Lifetime hint count in PlayerPrefs. The first use stores 1, and the achievement fires
		// exactly on the tenth.
		if(!PlayerPrefs.HasKey(Values.hintCount)){ PlayerPrefs.SetInt(Values.hintCount,1); }
		else{
			int curCount = PlayerPrefs.GetInt (Values.hintCount);
			curCount++;
			PlayerPrefs.SetInt (Values.hintCount, curCount);

			if(curCount==10){
				GameCenterUtil.ReportAchievement(Values.ach_use10HintHOAndroid, 100);
			}
		}
	}

	/// <summary>
	/// Grows x and y from 0 to hintAreaScale.x, adding 5% more speed each frame and clamping at the
	/// final size; z is set to 1.
	/// </summary>
	IEnumerator scaleUp (GameObject gObj){
		
		float curScaleSize = 0.0f;
		float finalScaleSize = hintAreaScale.x;;
		float speed = 1.3f;
		
		gObj.transform.localScale = new Vector3(curScaleSize,curScaleSize,curScaleSize);
		gObj.SetActive(true);
		
		while(curScaleSize < finalScaleSize){
			curScaleSize += Time.deltaTime*speed;
			speed*=1.05f;
			if(curScaleSize > finalScaleSize){
				curScaleSize = finalScaleSize;
			}
			gObj.transform.localScale = new Vector3(curScaleSize,curScaleSize,1);
			yield return null;
		}
	}

	/// <summary>
	/// Raises alpha by 0.1 every 0.05 seconds, about half a second in total, then sets full white
	/// so the final alpha is exactly 1.
	/// </summary>
	IEnumerator fadeIn(SpriteRenderer sr){
		
		float i = 0.0f;
		while(i <= 1.0f) {
			sr.color = new Color(1f, 1f, 1f, i);
			yield return new WaitForSeconds(0.05f);
			i += 0.1f;
		}
		sr.color = Color.white;
	}



	/// <summary>
	/// Runs once because it ends in s_idle. It awards stars by time left, records the win or loss
	/// on the quest, and opens the reward window.
	/// </summary>
	private void handleGameOver(){
		Util.handleTouch();
		string itemRewards=null;
		int stars=0;
		if(player!=null)
			player.CheckAndUpdateDailyQuest(Values.dq_playHO,1);
		if(foundItems==totalItems){

			if(gameMusic!=null){
				gameMusic.StartMusic(Values.musicNames.youwin);
			}


		 	// Example with 120 seconds total: more than 72 left earns 3 stars, more than 36 earns
		 	// 2, otherwise 1.
		 	if(timerCountDown>(totalCountDownTime*.6f)){
				stars=3;
			}else if(timerCountDown>(totalCountDownTime*.3f)){
				stars=2;
			}else{
				stars=1;
			}

			if(player!=null)
				player.CheckAndUpdateDailyQuest(Values.dq_winHO,1);

			// Lifetime win count; the first win is stored as 1, and achievements fire at exactly
			// 10 and 100.
			if (!PlayerPrefs.HasKey(Values.hOCount)){ PlayerPrefs.SetInt(Values.hOCount,1);}
			else {
				totalWins = PlayerPrefs.GetInt (Values.hOCount);
				totalWins = totalWins + 1;
				PlayerPrefs.SetInt (Values.hOCount, totalWins);
				
				if (totalWins == 10) {
					GameCenterUtil.ReportAchievement(Values.ach_memoryAndroid,100.0);
				} else if (totalWins == 100) {
					GameCenterUtil.ReportAchievement(Values.ach_win100HOAndroid,100.0);
				}
			}

			if(playerQuestData!=null){
				// Quest rewards are handed out in list order, one per win. After the list runs
				// out, random artifacts are drawn until one with rarity at or below common is
				// found.
				if(playerQuestData.rewardsArray.Count < subLocationMeta.rewardsList.Count){
					itemRewards = subLocationMeta.rewardsList[playerQuestData.rewardsArray.Count];
					playerQuestData.rewardsArray.Add(itemRewards);
				}else{
					while(itemRewards==null){
						int rand = Random.Range(0,srvr.cardsMetaArtifactsList.Count);
						if(srvr.cardsMetaArtifactsList[rand].rarity<=Values.rarityCommon){
							itemRewards = srvr.cardsMetaArtifactsList[rand].objectID;
						}
					}
				}
				// Keeps the best star count across plays.
				if(stars>playerQuestData.numStars){
					playerQuestData.numStars=stars;
				}
				playerQuestData.numWins++;
				playerQuestData.saveOrCreateServerObject(subLocationMeta.questMapObjectId);
			}else{
				Debug.Log("playerQuestData=null. Player Quest data not saved.");
			}
			
			if(subLocationMeta!=null){
				rewardWindow.init (subLocationMeta.rewardSilver,
				                   subLocationMeta.rewardGold,
				                   subLocationMeta.rewardXP,
				                   true, itemRewards, stars, false);
				Dictionary<string, object> myData = new Dictionary<string, object>();
				string qr = "W_HO_"+subLocationMeta.episode+"_"+subLocationMeta.locationName;
				myData.Add("questResult", qr );
				Util.LogEvents(Values.al_quest,myData);
			}
		}else{

			if(gameMusic!=null){
				gameMusic.StartMusic(Values.musicNames.youlose);
			}
			if(playerQuestData!=null){
				playerQuestData.numLoses++;
				playerQuestData.saveOrCreateServerObject(subLocationMeta.questMapObjectId);
			}
			if(subLocationMeta!=null){
				// A loss pays half silver and half XP with integer division (25 becomes 12) and no
				// gold.
				rewardWindow.init (subLocationMeta.rewardSilver/2,
				                   0,
				                   subLocationMeta.rewardXP/2,
				                   true, itemRewards);
				Dictionary<string, object> myData = new Dictionary<string, object>();
				string qr = "L_HO_"+subLocationMeta.episode+"_"+subLocationMeta.locationName;
				myData.Add("questResult", qr );
				Util.LogEvents(Values.al_quest,myData);
			}
		}
		gameEndFadeOut.gameObject.SetActive(true);
		// The reward window's callback reloads this scene through restart.
		rewardWindow.setQuestResults(foundItems==totalItems,stars,new System.Action(restart),false);
		setState(s_idle);
	}

	private void restart(){
		Util.loadScene(Values.scenes[Values.scn_hiddenObj]);
	}

	/// <summary>
	/// Every transition zeroes subState and calls Util.resetTouch before changing state.
	/// </summary>
	private void setState(int gamestate){
		subState=0;
		Util.resetTouch();
		state=gamestate;
	}

	void setTurns(int turns){
		turnsMesh.text = "x"+turns;
	}

	void setItemsText(int found){
		itemsMesh.text = found + "/"+totalItems;
	}

	/// <summary>
	/// Seconds spent waiting for the background sprite in handleIntro's retry loop.
	/// </summary>
	float BGLoadTimer;
	bool debugIgnoreServer=false;
	bool debugReverseTouch=false;
	bool debuging=true;
	bool useRandom=true;
	bool enableTurns=true;

	/// <summary>
	/// The scene index maps to a "BG&lt;n&gt;" key in Values.hiddenObjBGList, which the server
	/// loads into the BG renderer.
	/// </summary>
	void loadBackground(){
		string bgName = "BG"+(selMetaIndex+1);

		srvr.loadImageToObj (true,BG.GetComponent<SpriteRenderer>(),null, Values.hiddenObjBGList[bgName]); 
	}

	/// <summary>
	/// Marks every item found and runs the win path directly.
	/// </summary>
	public void Cheat(){
		foundItems = totalItems;
		handleGameOver();
	}
}
