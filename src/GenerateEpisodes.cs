using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

// GenerateEpisodes
// Generates all episode buttons based on the number of episodes given
// The right amount of panel, line and spacing will be generated and scaled to fit any resolution
// Named after each episode (Episode 0 -> 9)
// For each button, the sprite string it loads from Resources folder will be "Sprites/EpisodeMenu/episode{number}"
	

public class GenerateEpisodes : MonoBehaviour
{
    public GameObject episodeButton;    // the episode prefab it will instantiate
    public Image lineImage;             // the black line between episodes
    public Image lockImage;             // the lock on top of episodes
    public Image arrowImage;            // Just the arrow image
    public arrowBounce arrow;
    public int season;                  // which season to load
    public GameObject forwardLine;      // the forward line's prefab
    public GameObject backwardLine;     // the backward line's prefab
    public GameObject topPanel;         // the top panel's prefab
    public GameObject botPanel;         // the bottom panel's prefab
    public GameObject midPanel;         // the middle panel's prefab
    public HorizontalLayoutGroup midPanelLayOut; // the horizontal layout grouop of the middle panel (spacing needs to be set)

    private float width;                // episode button width
    private float spacing;              // overall spacing in panel layout group
    private float baseRatio = 1.33f;
    private float baseWidth = 230f;     // base episode button width
    private float baseSpacing = -35f;   // base overall spacing in panel layout group.
    public List<GameObject> episodes = new List<GameObject>(); // Holds onto all the episode objects

    public RectTransform scrollPanelTrans;

    int episodeLockIdx; // Lock for which episode
    bool runOnce;

    ServerData srvr;

    public ScrollRect scrollRect;

    //tutorial references
    public GameObject topBarMask;
    public GameObject canvasMask;
    public GenericMsgScr tutorialMsgScr; // tutorial message bubble script
    public BoxCollider2D backBtn; // back button to main menu
    public BoxCollider2D nextQuestBtn; // next quest button after exiting quest game
    string tutorialMsg = "Something strange is going on in Portland. Tap on the first episode to find out";
    string tutorialMsg2 = "Welcome back to the quest mode. let's play another quest game. tap on the first episode";

    int tutorial2Mode;
    bool debugMode;

    // Timer used to verify tutorial arrow positions.
    float timer;
    
    // transition between episodes
    RaycastHit hit;
    public arrowBounce seasonArrowLeft;
    public arrowBounce seasonArrowRight;
    public Text seasonText;

    public EventQuests eventQuests;

    //Parallax background.
    public RectTransform backgroundImg;
    Vector3 pos;
    float bgTimer;
    Vector3 newPos;
    float frequency = 0.2f;

	// Use this for initialization
	void Start ()
    {
        srvr = ServerData.Instance;

        // The saved value is read with the current field value as its default, so a missing key
        // leaves tutorial2Mode at 0.
        tutorial2Mode = PlayerPrefs.GetInt("tutorial2Mode", tutorial2Mode);

        hit = new RaycastHit();

        eventQuests.init(eventQuestBtnCallback);

        if (Values.music == null && Util.backButtonLastScene == Values.scenes[Values.scn_homeScreen])
        {
            debugMode = true;
        }

        if(GameObject.Find("musicObj") != null)
            GameObject.Find("musicObj").GetComponent<GameMusic>().StartMusic(Values.musicNames.newMusic);  // Play bkg music

        if (isEnabledTutorial())
        {
            // Both tutorials run on season 1, so the season is forced to 1 before the first
            // generation in Update reads seasonIdx.
            srvr.my_player.seasonIdx = 1;
            ChatButton chatBtn = GameObject.FindObjectOfType(typeof(ChatButton)) as ChatButton;
            if (chatBtn)
                chatBtn.GetComponent<Button>().interactable = false;

            if (ServerData.Instance.my_player.pvpTutFirst)
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("Stage", "Match3 Tutorial");
                Util.LogEvents(Values.al_tutorialEvent, dic);
            }

            arrow.gameObject.SetActive(false);

            // Set timer to 0.3f, which will enter into the arrow tracking loop in Update.
            timer = 0.3f;
        }
	}

    void Update()
    {
        if (!Values.serverInitComplete())
            return;

        if (Input.GetKeyDown(KeyCode.Space))
        {
            Debug.Log(backgroundImg.transform.position);
        }

        // The tilt target is sampled only every 0.2 s. In between, the background moves toward the
        // last target by at most Time.deltaTime units per frame.
        bgTimer += Time.deltaTime;
        if (bgTimer >= frequency)
        {
            newPos = new Vector3(Input.acceleration.x, Input.acceleration.y, 90.0f);
            bgTimer = 0f;
        }
        else
        {
            backgroundImg.transform.position = Vector3.MoveTowards(backgroundImg.transform.position, newPos, Time.deltaTime);
        }

        // This loop is used to verify the tutorial arrow positions after it's been instantiated.
        // Once the arrow position is the same on the new update frame it will end the timer of 0.3f,
        // which will close this loop from occurring.
        if (timer > 0 && topPanel.transform.childCount > 0)
        {
            // The layout can place the first episode a frame or more after it is created. The
            // arrow is repositioned until that position stops changing between frames, and only
            // then is the timer cleared.
            if (pos != topPanel.transform.GetChild(0).transform.position)
            {
                arrow.gameObject.SetActive(true);
                pos = topPanel.transform.GetChild(0).transform.position;
                pos.y -= 0.75f;
                pos.x += 1.5f;
                arrow.setPositon(pos);
            }
            else
            {
                Debug.Log("done");
                timer = 0.0f;
            }
        }

        // The layout is built in Update rather than Start. resetEpisodes clears runOnce, so the
        // next frame rebuilds the map for the new season.
        if (!runOnce)
        {
            RectTransform panelRect = GetComponent<RectTransform>();
            panelRect.offsetMin = new Vector2(0.5f, 0);
            panelRect.offsetMax = new Vector2(-341.5f, 0);
            
            // Only at the initial start does it retrieve the actual width
            float ratio = (float)Screen.width / (float)Screen.height;                                           // Get resolution ratio
            // Every 0.1 that the aspect ratio is above 1.33 shrinks the width by 6.67. For
            // example, 16:9 (about 1.78) gives 230 - 4.5 * 6.67 = about 200.
            width = baseWidth - ((ratio - baseRatio) / 0.1f) * 6.67f;                                           // Scale width based on how small it is
            spacing = baseSpacing - ((ratio - baseRatio) / 0.1f) * 3.3f;
            midPanelLayOut.spacing = spacing;                                                                   // Set the spacing reflecting the scale        
            episodeLockIdx = srvr.getLockEpisodeIdx(srvr.my_player.seasonIdx);
            GenerateButtons(srvr.seasonsDict[srvr.my_player.seasonIdx].myEpisodes.Count);                 // Instantiate "amount" number of episodes
            seasonArrowInit();

            if (isEnabledTutorial())
            {
                seasonArrowLeft.gameObject.SetActive(false);
                seasonArrowRight.gameObject.SetActive(false);
            }
                   
            scrollPanelTrans.localPosition = new Vector3((Screen.width * 5) / 2.0f + scrollPanelTrans.pivot.x * scrollPanelTrans.rect.width, scrollPanelTrans.localPosition.y, scrollPanelTrans.localPosition.z) / 2;


            eventQuests.checkShowButton();

            runOnce = true;
        }        
        else if (Util.handleTouch())
        {
            if (Util.checkForHit(out hit, 20))
            {
                arrowBounce arrl = hit.transform.GetComponent<arrowBounce>();
                if (arrl != null)
                {
                    if (GameObject.Find("soundObj") != null)
                        GameObject.Find("soundObj").GetComponent<GameSound>().PlayButtonSound();

                    if (arrl.transform.localPosition.x < 0)
                    {
                        // The lowest season reachable with the left arrow depends on the event and
                        // expired-season offsets. seasonArrowInit uses the same bounds to show or
                        // hide the arrows, so the two must stay in step.
                        if (srvr.my_player.seasonIdx > 1 - srvr.eventSeasonCountOffset + Values.seasonExpiredOffset) // season 0 for event
                        {
                            srvr.my_player.seasonIdx--;
                            resetEpisodes();
                        }
                    }
                    else
                    {
                        if (srvr.my_player.seasonIdx < srvr.seasonsDict.Count - srvr.eventSeasonCountOffset)
                        {
                            srvr.my_player.seasonIdx++;
                            resetEpisodes();
                        }
                    }
                }
            }
            
        }
    }

    void eventQuestBtnCallback()
    {
        srvr.my_player.seasonIdx = 0;
        resetEpisodes();
    }

    void resetEpisodes()
    {
        // Destroy only takes effect at the end of the frame, so the old children are gone by the
        // time Update rebuilds on the next frame with runOnce false.
        foreach (Transform child in topPanel.transform)
            Destroy(child.gameObject);

        foreach (Transform child in midPanel.transform)
            Destroy(child.gameObject);

        foreach (Transform child in botPanel.transform)
            Destroy(child.gameObject);
        episodes.Clear();

        RectTransform panelRect = GetComponent<RectTransform>();

        eventQuests.checkShowButton();
        seasonArrowInit();
        Resources.UnloadUnusedAssets();
        GC.Collect();
        runOnce = false;
    }

    void seasonArrowInit()
    {
        SeasonMeta smd = srvr.seasonsDict[srvr.my_player.seasonIdx];
        seasonText.text = smd.myEpisodes[0].locationsList[0].subLocations[0].season_label;

        if (srvr.my_player.seasonIdx > 1 - srvr.eventSeasonCountOffset + Values.seasonExpiredOffset)
        {
            seasonArrowLeft.gameObject.SetActive(true);
        }
        else
        {
            seasonArrowLeft.gameObject.SetActive(false);
        }

        if (srvr.my_player.seasonIdx < srvr.seasonsDict.Count - srvr.eventSeasonCountOffset)
        {
            seasonArrowRight.gameObject.SetActive(true);
        }
        else
        {
            seasonArrowRight.gameObject.SetActive(false);
        }

        seasonArrowLeft.resetPos();
        seasonArrowRight.resetPos();
    }

    bool isEnabledTutorial()
    {
        return !srvr.my_player.questTutDone || tutorial2Mode == 1;
    }

    public void showMessageTrophyInfo(int seasonRewardOffset)
    {
        string messageBase = "Receive special rewards when you complete episodes for this season.";
        string messageAdd = string.Empty;

        // seasonRewardOffset is 1 for the mid-season marker and 2 for the end-of-season marker.
        // The claimed lists are indexed by seasonIdx - 1, and the Count check keeps the lookup
        // inside the list.
        if (seasonRewardOffset == 1 && srvr.my_player.seasonMiddleRewardClmd.Count > (srvr.my_player.seasonIdx - 1))
        {
            messageAdd = Environment.NewLine + "You have received " + srvr.my_player.seasonMiddleRewardClmd[srvr.my_player.seasonIdx - 1] + "/3 Mid Season Rewards";
        }
        else if (seasonRewardOffset == 2 && srvr.my_player.seasonRewardClaimed.Count > (srvr.my_player.seasonIdx - 1))
        {
            messageAdd = Environment.NewLine + "You have received " + srvr.my_player.seasonRewardClaimed[srvr.my_player.seasonIdx - 1] + "/3 Season Rewards";
        }

        tutorialMsgScr.gameObject.transform.position = Vector3.zero;
        tutorialMsgScr.init(messageBase + messageAdd, string.Empty, waitThenActivateStart);

        setCollidersState(false);
    }

    void waitThenActivateStart()
    {
        StartCoroutine(waitThenActivate());
    }

    IEnumerator waitThenActivate()
    {
        // Episode buttons are turned back on only after a 1 s delay once the message closes, so
        // the tap that dismisses the message does not also open an episode.
        yield return new WaitForSeconds(1f);
        setCollidersState(true);
        yield return null;
    }

    void setCollidersState(bool enableValue)
    {
        for (int i = 0; i < episodes.Count; i++)
        {
            episodes[i].GetComponent<Button>().enabled = enableValue;
        }
    }	

	// GenerateButton
	// Generates all episode buttons based on how many amount is
	// Instantiate each one and attaches a listener to each
	// Resize and place the correct episode button onto the top or bottom panel
	// Resize and place the connecting line onto the middle panel
    public void GenerateButtons(int amount)
    {
        int seasonRewardOffset = 0;

        if (srvr.my_player.seasonIdx > 0)
        {
            // Seasons above 0 get two extra slots for the mid-season and end-of-season reward
            // markers. The event season (index 0) gets none.
            amount += 2; // Add for mid season rewards for now
        }

        ScalePanel(amount);                                   // Scales the middle panel size to fit in # of episode buttons

        float lineRefXPos = 0.07f;                            // Connecting line's X position as a percentage on the local middle panel
        Vector2 lineRefPos1 = new Vector2(0.125f, 0.362f);    // First line's position as a percentage on the local middle panel
        Vector2 lineRefPos2 = new Vector2(0.19f, 0.710f);     // Second line's position as a percentage on the local middle panel
        Vector2 lineRefPos3 = new Vector2(0.24f, 0.362f);     // Third line's position as a percentage on the local middle panel
        Vector2 lineRefPos4 = new Vector2(0.315f, 0.710f);    // Fourth line's position as a percentage on the local middle panel
        
        int epIdx = 0;

        for (int num = 0; num < amount; num++)                 // Loop for each episode to generate
        {
            GameObject newEpisode = Instantiate(episodeButton) as GameObject; // Instantiate the prefab
            bool last = false;         
             
            // Add the mid season and end of season reward cards.
            if (srvr.my_player.seasonIdx > 0)
            {
                // With n episodes, amount is n + 2. A marker goes at num = amount/2 - 2 and at the
                // last slot. For example, 8 episodes gives amount 10, with markers at num 3 and 9.
                if (amount / 2 == num + 2 || amount - 1 == num)
                {
                    seasonRewardOffset++;
                    last = true;

                    // Determine which kind of reward is being generated.
                    Transform infoT = newEpisode.transform.FindChild("Info");
                    string infoText = "/3 Rewards";

                    if (infoT != null)
                    {
                        infoT.gameObject.SetActive(true);

                        if (seasonRewardOffset == 1 && srvr.my_player.seasonMiddleRewardClmd.Count > (srvr.my_player.seasonIdx - 1))
                        {
                            infoText = srvr.my_player.seasonMiddleRewardClmd[srvr.my_player.seasonIdx - 1] + "/3 Mid Season Rewards";
                        }
                        else if (seasonRewardOffset == 2 && srvr.my_player.seasonRewardClaimed.Count > (srvr.my_player.seasonIdx - 1))
                        {
                            infoText = srvr.my_player.seasonRewardClaimed[srvr.my_player.seasonIdx - 1] + "/3 Season Rewards";
                        }
                        else
                        {
                            infoText = "0" + infoText;
                        }
                        infoT.GetComponent<Text>().text = infoText;
                    }
                }
            }

            // Slots that come after a marker are shifted back by the number of markers placed so
            // far, so epIdx still counts story episodes only. For a marker slot, epIdx is the
            // episode just before it.
            epIdx = num - seasonRewardOffset;

            string stringName = string.Empty;
            if (!last)
            {
                newEpisode.name = "Episode " + epIdx;        // Name the object
                stringName = "Sprites/EpisodeMenu/episode" + (epIdx + 1);     // Which sprite to load : Sprites/episode (n)
            }
            else
            {
                newEpisode.name = "Season Reward";
                stringName = "Sprites/EpisodeMenu/trophy";     // Which sprite to load : the trophy
            }

            Sprite spriteObj = null;

            // Load the asset here
            if (srvr.my_player.seasonIdx == 1 || last)
            {
                spriteObj = Resources.Load<Sprite>(stringName);
            }
            if (spriteObj == null)
            {
                SeasonMeta smd = srvr.seasonsDict[srvr.my_player.seasonIdx];

                Uri iconImgUrl = smd.myEpisodes[epIdx].locationsList[0].subLocations[0].episodeImgURL;
                if (iconImgUrl != null)
                {
                    srvr.loadImageToObj(true, null, newEpisode.GetComponent<Image>(), iconImgUrl);
                }
            }
            else
            {
                newEpisode.GetComponent<Image>().sprite = spriteObj;
            }

            #region Setting up Timer Countdown for episode if it's locked

            EpisodeValue epVal = newEpisode.GetComponent<EpisodeValue>();

            SubLocationMeta sbm = srvr.seasonsDict[srvr.my_player.seasonIdx].myEpisodes[epIdx].locationsList[0].subLocations[0];
            DateTime epOpenDate = sbm.episodeUnlockDate;

            epVal.setEpisodeTimerText(epOpenDate);
            
            #endregion

            // The value is copied into a local before the lambda captures it. A marker slot
            // replaces it with the marker kind (1 or 2) for the trophy click.
            int value = epVal.episodeValue = epIdx;

            if (!last)
            {
                newEpisode.GetComponent<Button>().onClick.AddListener(() => LoadEpisode(value));     // Add a button listener to the prefab
            }
            else
            {
                value = seasonRewardOffset;
                epVal.episodeValue = seasonRewardOffset;
                newEpisode.GetComponent<Button>().onClick.AddListener(() => showMessageTrophyInfo(value));
            }

            LayoutElement epLayout = newEpisode.AddComponent("LayoutElement") as LayoutElement;  // Attach a layout element to prefab
            epLayout.minWidth = width;          // Set it's width as the episode width scale
            epLayout.preferredWidth = width;  

            newEpisode.transform.SetParent(transform.GetChild(0), false);   // Put it onto the panel
            episodes.Add(newEpisode);

            // Add lock sign on top
            if (!last)
            {
                // An episode is locked if it is past the lock index in seasons 0 and 1, if its
                // unlock date has not arrived yet, or, from season 2 on, if it is past the lock
                // index or the player's level is below the level required for that season.
                if (epIdx > episodeLockIdx && srvr.my_player.seasonIdx <= 1 || Util.GetRemainingTimeInSeconds(epOpenDate) > 0 ||
                    (srvr.my_player.seasonIdx > 1 && (epIdx > episodeLockIdx || srvr.my_player.level < Values.season2UnlockLevel + ((srvr.my_player.seasonIdx - 2) * Values.seasonUnlockLevelOffset))))
                {
                    GameObject lockImageTemp = Instantiate(lockImage.gameObject) as GameObject;
                    lockImageTemp.SetActive(true);
                    lockImageTemp.transform.SetParent(newEpisode.transform, false);
                }
            }

            // Show tutorial message for the first game only
            if (isEnabledTutorial() && epIdx == 0)
            {
                canvasMask.SetActive(true);
                topBarMask.SetActive(true);
                if (!srvr.my_player.questTutDone)
                    tutorialMsgScr.init(tutorialMsg);
                else
                    tutorialMsgScr.init(tutorialMsg2);
                backBtn.enabled = false;
                nextQuestBtn.enabled = false;
            }


            // Even slots go on the top panel and odd slots on the bottom. Each slot except the
            // last adds a forward or backward connector to the middle panel, giving amount - 1
            // lines in total.
            if (num % 2 == 0)                                                                  // Every two episodes will be placed on the Top panel
            {
                newEpisode.transform.SetParent(topPanel.transform, false);                // Put it onto the panel
                if (num != amount - 1)
                {
                    GameObject newLine = Instantiate(forwardLine) as GameObject;                  // Create a connecting line that points forward
                    newLine.transform.SetParent(midPanel.transform, false);                       // Put it onto the panel
                }             
            }
            else                                                                                  // No left over episode, they will be placed onto the bottom
            {
                newEpisode.transform.SetParent(botPanel.transform, false);                // Put it onto the panel
                if (num != amount - 1)
                {
                    GameObject newLine = Instantiate(backwardLine) as GameObject;                  // Create a connecting line that points backward
                    newLine.transform.SetParent(midPanel.transform, false);                       // Put it onto the panel
                }
            }           
        }
    }

    // ScalePanel
    // Scales the middle panel above to fit all the episode buttons back to back
    // This overridides the max X of its rect transform
    void ScalePanel(int amount)
    {
        float ratio = (float) Screen.width / (float) Screen.height;                                // Get resolution ratio
        float minMaxX = 450f - ((ratio - baseRatio) / 0.1f) * 44.44f;                              // Scale default minX of the middle panel based on how small it is
        RectTransform panelRect = GetComponent<RectTransform>();
        // The base offset fits 8 slots. Each extra slot widens the panel by 180, so 10 slots add
        // 360.
        panelRect.offsetMax = new Vector2(minMaxX + (180f * (amount - 8)), panelRect.offsetMax.y); // amount - 8 -> extra amount all need to increment minX and maxX by 180f
    }

    public void LoadEpisode(int episode)
    {
        if(GameObject.Find("soundObj") != null)
            GameObject.Find("soundObj").GetComponent<GameSound>().PlayButtonSound();

        ServerData.Instance.my_player.episodeIdx = episode;
        Util.loadScene(Values.scenes[Values.scn_quests]);  // Go to quest scene
    }

    public void EpisodeSelectionBackButton()
    {
        Util.loadScene(Values.scenes[Values.scn_mainMenu]);
    }
}
