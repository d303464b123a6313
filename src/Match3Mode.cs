/*
 * Runs a two-opponent match-3 battle as a state machine driven by frames. Start sizes the board
 * and parks in the server-loading state; Update then polls until server data is ready and calls
 * initGame, which builds the cards and calls initBoard to fill the grid. After that, each Update
 * dispatches on gameState. A turn goes from touch selection through swapping, match checking, a
 * timed wait, column refill and repeated checks until the board settles, and then attacksEffect
 * turns the recorded match types into shots, heals or enemy counterattacks before returning to
 * idle. Power-ups, the scripted tutorial (tutorialState and messageClose), the idle hint timer and
 * the win/loss rewards in checkGameStatus all plug into the same loop by changing the state or
 * flags that Update reads each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Match3Mode : MonoBehaviour
{
    /// <summary>
    /// Static flag set true when a shaking power-up state starts and when ResetBoardState runs, and
    /// set false by StopTheBoard.
    /// </summary>
    public static bool canShake=false;
	/// <summary>
	/// Set by CloseMessageAction when a tutorial message's OK is pressed, and by tutorial step 1
	/// itself; the tutorial branches of Update wait for it and clear it again.
	/// </summary>
	public static bool messageClose;
	/// <summary>
	/// Static, so it survives the scene reload that OnYesPressed starts. initGame reads it once,
	/// turns it into isReplayingTut and clears it.
	/// </summary>
	public static bool canReplayTut;

	private ServerData srvr;
	private PlayerQuestData playerQuestData;
	private SubLocationMeta subLocationMeta;
	private PlayerData player;

	public RewardsPF rewardWindow;

	public GameObject startPos;
	public static Vector3 startPosVec;
	/// <summary>
	/// World positions of the cells, recorded when the switch power-up starts. Keys are the column
	/// and row digits joined, e.g. "23" for i = 2, j = 3. SwitchSymbol reads the second pick's
	/// target from here, and the end of a swap replaces the dictionary with an empty one.
	/// </summary>
	private Dictionary<string, Vector3> symbolPos = new Dictionary<string, Vector3>();
	/// <summary>
	/// Set in initBoard from the sprite bounds of the last cell created.
	/// </summary>
	public static float cellWidth;
	public static float cellHeight;
	/// <summary>
	/// Board grid indexed [column i, row j]. i grows to the right and j grows downward from
	/// startPos, so j = 0 is the top row. A null entry is a hole left by a removal that refill has
	/// not yet filled.
	/// </summary>
	private ItemScript[,] itemsArray;
	private bool touchPressed;
    /// <summary>
    /// Current state, one of the s_ values below. Only setState writes it, and it saves the old
    /// value in prevState first.
    /// </summary>
    private int gameState;
    private int prevState;
    /// <summary>
    /// Phase counter for ShuffleBoard: 0 rearranges, 1 animates, 2 tidies up and resets it to 0.
    /// </summary>
    private int subState;
    /// <summary>
    /// State ids. A normal turn runs idle, gotItemOne (first symbol held), swapping, checkMatch,
    /// waiting, refill, then checkMatch again until nothing is removed, then attackEffect and back
    /// to idle. shuffle, hammer, bomb, switch and switching are entered through power-ups.
    /// serverLoading is used only at start, and gameOver stops checkGameStatus from running again.
    /// </summary>
    private int s_idle=0;
    private int s_gotItemOne=1;
    private int s_swapping=2;
    private int s_checkMatch=3;
    private int s_refill=4;
    private int s_waiting=5;
    private int s_attackEffect=6;
    private int s_gameOver=7;
	private int s_serverLoading=8;
    private int s_shuffle=9;
    private int s_hammer=10;
    private int s_bomb=11;
    private int s_switch=12;
    private int s_switching=13;
    /// <summary>
    /// First symbol picked by touch; its world position is stored in originPos when it is picked,
    /// and the swap moves swappee there.
    /// </summary>
    private ItemScript origin;
    private ItemScript swappee;
    /// <summary>
    /// Cell tapped during the hammer or bomb state; the break coroutines act on it after their
    /// pause and then clear it.
    /// </summary>
    private ItemScript itemToBreak;
    /// <summary>
    /// Second cell tapped during the switch power-up; a release in Update hands it to SwitchSymbol.
    /// </summary>
    private ItemScript itemToSwitch;
    private Vector3 originPos;
    private Vector3 swappeePos;
    /// <summary>
    /// Countdown in seconds for the waiting state. Removals and break power-ups set it to 0.5 so
    /// explosions can play before the refill starts.
    /// </summary>
    private float timer;
    /// <summary>
    /// Fixed 6 by 6 layout of symbol indices. It is used as the board when useTestArray is set and
    /// during the tutorial, where modifyTutorialBoard first overwrites the cells the guided swaps
    /// depend on. Its values index Values.symbolNames directly, not symbolTypeList.
    /// </summary>
    private int[,] testArray = new int[,] {{0,5,1,5,2,2},
                                            {0,3,2,3,5,3},
                                            {1,0,0,6,2,5},
                                            {1,4,2,2,4,3},
                                            {4,1,1,3,2,0},
                                            {0,1,2,0,0,3}};
    /// <summary>
    /// Starts true and becomes false at the first match found; nothing in this class sets it back
    /// to true. Together with justStarted it lets an opening board that never matched go idle
    /// without an attack.
    /// </summary>
    private bool noMatch=true;
    /// <summary>
    /// Depth used with ScreenToWorldPoint in Start to find the world x of the screen edges.
    /// </summary>
    private int viewZ=10;
    /// <summary>
    /// Read with two meanings. Start sizes the board as maxSymbols by maxSymbols while the field
    /// still holds 6. initBoard then reassigns it as the number of symbol types in play.
    /// </summary>
    private int maxSymbols = 6;
    /// <summary>
    /// Symbol types that can appear on this board: the user's symbol first, then each enemy symbol
    /// not already listed, then random extra types until there are maxSymbols entries. Outside the
    /// tutorial, random picks index into this list.
    /// </summary>
    private List<int> symbolTypeList = new List<int>();
    
    /// <summary>
    /// When set, Start starts in the check state and sizes the board from testArray, and initBoard
    /// fills it from testArray.
    /// </summary>
    private bool useTestArray;
    /// <summary>
    /// Set after a hammer break (justBombed after a bomb). If the refill that follows produces no
    /// match, handleCheckForMatchs returns to idle instead of running the attack phase.
    /// </summary>
    private bool justHammered;
    private bool justBombed;
    /// <summary>
    /// Makes the setup in the hammer, bomb and switch branches of Update run once per activation.
    /// It is cleared when the power-up resolves or in ResetBoardState.
    /// </summary>
    private bool isShaking;

    public float barFullX;

    //User
    public CardObj userCard;
    
    //Enemy
    public GameObject[] enemyCardSample;
    public Text enemyNumText;

	public SpriteRenderer youWin;
	public SpriteRenderer youLose;

	//parallax background for the board
	public GameObject boardBG;

	//Audio Clips
	public AudioClip a_attacking;
	public AudioClip a_match3;
	public AudioClip a_match4;
	public AudioClip a_heal;
	public AudioClip a_movePiece;

	//Background Image
	public Image imgBG;

    /// <summary>
    /// The two opponents, allocated in Start and filled in initGame. Several methods index [0] and
    /// [1] directly, so the array must hold two cards.
    /// </summary>
    private CardObj[] enemyCards;

	public TextMesh instructionText;
	public GameObject powerUpPanel;
    public Button powerUpButton;
    private PowerUpMenu powerUp;

    /// <summary>
    /// For each symbol type, the multiplier of its first match this turn: 1 for three, 1.5 for
    /// four, 2 for five. A new turn resets both arrays, but checks that follow a refill do not, so
    /// cascades add to the same turn's record.
    /// </summary>
    private float[] attackedTypes;
    /// <summary>
    /// For each symbol type, a quarter of the multiplier of every further match of that type in the
    /// same turn.
    /// </summary>
    private float[] attackedComboTypes;
    /// <summary>
    /// Shots launched by attacksEffect. Null means the attack has not started yet; non-null means
    /// attacksEffect is waiting for the non-null shots to complete.
    /// </summary>
    private ArcShot[] effectShots;
    /// <summary>
    /// True when a turn's check begins, and cleared by any match. If it is still true in
    /// attackEffect, only the enemies attack.
    /// </summary>
    private bool attackUser;

	//screen
    private int width;
    private int height;
    private float screenAspect; //Screen width divided by height
    /// <summary>
    /// World x of the left and right screen edges at depth viewZ, computed in Start.
    /// </summary>
    private float leftX;
    private float rightX;

	//test
	public TextMesh noAvatar;

	//Tutorial
	public GameObject backDrop;
	/// <summary>
	/// Value of tutorialState for the first tutorial step; the board layout and the enemy choice in
	/// initGame test for it.
	/// </summary>
	private int t_initMessage = 0;
	/// <summary>
	/// Public flag. While it is set and the game is not over, Update calls checkGameStatus, which
	/// clears it.
	/// </summary>
	public bool checkGameState;
	public GenericMsgScr genericMessage;
	public GameObject yourHealthBG;
	public GameObject opponentHealthBG;
	public GameObject arrow;
	public GameObject familyArrow;
	private bool debugMode;
	private bool tutorialMode;
	private bool canPop;
	/// <summary>
	/// -1 when no tutorial is running. Steps 0, 2 and 4 each wait for a guided swap, and
	/// attacksEffect advances them when that attack completes. Update advances steps 1 and 3
	/// itself, and step 5 ends the tutorial.
	/// </summary>
	private int tutorialState = -1;
	/// <summary>
	/// Messages for the tutorial steps: text1 at start, text2 at step 0, text4 at step 2, text5 at
	/// step 3 and text6 after step 4's attack.
	/// </summary>
	private string tutorialText1 = "Welcome to the match 3. To win you must defeat your opponents before they kill you.";
	private string tutorialText2 = "Match 3 of any symbol to initiate an attack.";
	private string tutorialText3 = "Great Job! A Normal Attack will attack the opponent but they also attack you back. To avoid this let's try a Bonus Attack.";
	private string tutorialText4 = "Match 3 of an opponent's symbols to attack him and get a bonus";
	private string tutorialText5 = "Match 3 of your symbol to heal yourself";
	private string tutorialText6 = "You have learned the match 3 basics. Keep attacking your opponents until you win!";
	private string tutorialText7 = "Congratulations! You won a card as a reward. You can tap on it to see the detail of the card.";

    //PowerUp Hint
    private bool isIdling;
    private float idlingTimer;
    private float timeInBetweenHints = 15f;
    private bool showHint;
    private bool isDialogOpen;
    public GameObject powerUpHintDialog;
    public GameObject powerUpBG;
    /// <summary>
    /// Images of powerUpBG's children that were active when initGame ran. FlashPowerUpBackground
    /// pulses their alpha and uses the first image's alpha as the reference.
    /// </summary>
    private List<Image> powerUpBGImages = new List<Image>();
    /// <summary>
    /// False for timeAfterPowerUpUsed seconds after any power-up is used; while it is false, the
    /// idle hint timer does not advance.
    /// </summary>
    private bool canStartHintTimer = true;
    private float timeAfterPowerUpUsed = 60f;

    //Combos**
    private int matchCombos;
    public ComboTextFade comboTextFade;
    
    //Text**
    public HitRising userHitAmt;
    public HitRising[] enemyHitAmt = new HitRising[2];
    /// <summary>
    /// Factor applied to the hit amount prefab's scale for the user and each enemy.
    /// </summary>
    private float hitAmountFontScale = 0.67f;

    //Sound**
    private AudioSource sound;
    private GameSound gameSound;
    private float soundVolume;
    private GameMusic gameMusic;

    /// <summary>
    /// Cycle counter for tutorial refills in createItemAt. Successive new symbols get type indices
    /// 1, 2, 3, then the cycle starts again.
    /// </summary>
    private int t_itemToRefill = -1;
    /// <summary>
    /// Set while the held finger is over a neighbour of origin; handleSwap starts a swap only when
    /// it is true.
    /// </summary>
    private bool allowSwap;

    //***
    public List<MatchParticles> mPList=new List<MatchParticles>();
    /// <summary>
    /// Value passed to initAttack for every enemy shot at the user. initGame sets it between 0.3
    /// and 1 according to difficulty.
    /// </summary>
    private float userAttackPercent=1f;
    /// <summary>
    /// Shuffle bookkeeping. Only its count (36 after setup) is read, as the number of cells that
    /// must reach their targets.
    /// </summary>
    private List<Vector3> itemsPositions = new List<Vector3>();
    private List<ItemScript> items = new List<ItemScript>();
    /// <summary>
    /// Shuffle targets: the fixed world position of each cell, keyed like symbolPos.
    /// </summary>
    private Dictionary<string,Vector3> pos = new Dictionary<string, Vector3>();
    /// <summary>
    /// The user symbol's scale at setup; ScaleSymbolDown returns a card symbol to it.
    /// </summary>
    private Vector2 orgSymbolScale;
    /// <summary>
    /// False while a MoveArrow coroutine runs; a new MoveArrow waits for it before taking over the
    /// arrow.
    /// </summary>
    private bool doneMovingArrow = true;

    private bool isReplayingTut;
    private GameObject dialogObj;
    private int questTutorial;

    /// <summary>
    /// Set by SetStateToCheckMatch for the opening check only, and cleared by the first check that
    /// removes nothing.
    /// </summary>
    private bool justStarted;
    /// <summary>
    /// Difficulty taken from the sub-location for the current reward count, or -1 when none is
    /// given. -1 makes both difficulty and the number of symbol types follow episode progress
    /// instead.
    /// </summary>
    private int serverDifficulty;
    private bool tutorialOn;
    /// <summary>
    /// Number of rewards already earned on this quest, capped at 2; it selects the battleDifficulty
    /// entry.
    /// </summary>
    private int curUserRewardNumber;

    public int totalWins;
    /// <summary>
    /// Step distance for the current swap frame. Update zeroes it before each swapItems call, so
    /// the swap moves at 6 world units per second.
    /// </summary>
    private float speedTime;

	/// <summary>
	/// Sets up screen bounds, the instruction text and array sizes, then parks in s_serverLoading
	/// so Update can call initGame once server data is ready. debugMode is set when Values.music is
	/// null, and on a win it substitutes a fixed reward id.
	/// </summary>
	void Start()
	{
		if (Values.music == null) 
		{
			debugMode = true;
		}
        srvr = ServerData.Instance;
        powerUp = FindObjectOfType(typeof(PowerUpMenu)) as PowerUpMenu;

        //Set boundaries
        screenAspect = Camera.main.aspect;
        // Screen corners turned into world points at depth viewZ; only their x values are kept, as
        // the board's horizontal limits.
        Vector3 tempVec = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, viewZ));
        rightX = tempVec.x;
        tempVec = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, viewZ));
        leftX = tempVec.x;
        Debug.Log(leftX + " " + rightX);

        Util.aspectPos(userCard.gameObject);
        Util.aspectPos(boardBG, false, false, false);

        instructionText.renderer.sortingLayerName = "Foreground";
        instructionText.renderer.sortingOrder = 0;
        instructionText.text = "Choose a Symbol";
        instructionText.gameObject.SetActive(false);

        setState(s_idle);

		if (useTestArray)
		{
            setState(s_checkMatch);
            // The board takes the dimensions of testArray when it is in use.
            itemsArray=new ItemScript[testArray.GetLength(0),testArray.GetLength(1)];
            enemyCards = new CardObj[2];
		}
		else
		{
			enemyCards = new CardObj[2];
			// The board size comes from maxSymbols while it still holds its initial 6; initBoard
			// later reuses the field for the number of types.
			itemsArray=new ItemScript[maxSymbols,maxSymbols];
		}

        enemyNumText.text = enemyCards.Length.ToString();

        startPosVec=startPos.transform.position;
        // Update polls Values.serverInitComplete in this state and then calls initGame. initGame's
        // final setState(s_idle) leaves this state, so initGame runs once.
        setState(s_serverLoading);

        if (GameObject.Find("musicObj") != null)
        {
            gameMusic = GameObject.Find("musicObj").GetComponent<GameMusic>();
        }

        if (GameObject.Find("soundObj") != null)
        {
            sound = GameObject.Find("soundObj").GetComponent<AudioSource>();
            gameSound = GameObject.Find("soundObj").GetComponent<GameSound>();
            // Volume for every PlayClipAtPoint call. It stays 0 when no soundObj exists.
            soundVolume = sound.volume;
        }
	}

    /// <summary>
    /// Builds the user card and the two opponent cards, derives difficulty and the symbol types in
    /// play, then calls initBoard. It needs the server data to be ready, since it reads the current
    /// sub-location, the player's quest data and the season's episode list.
    /// </summary>
    private void initGame()
	{
		if (srvr.getCurSubLocation() != null) { 
            subLocationMeta = srvr.getCurSubLocation();
            player = srvr.my_player;

			// Replay requested through OnYesPressed: the static flag has survived the reload, the
			// tutorial is rebuilt for this run, and isReplayingTut later makes rewards zero.
			if (canReplayTut == true) {
				isReplayingTut = true;
				PlayerPrefs.SetInt ("secondMatch3", 0);
				Util.LogEvents (Values.al_match3TutReplay);
				canReplayTut = false;
				initTutorial ();
			}

			// Passed to the player's shots in attacksEffect.
			tutorialOn = (isReplayingTut || !srvr.my_player.questTutDone);

            // A player who has not finished the quest tutorial gets the tutorial, and both
            // tutorial flags in PlayerPrefs are cleared.
            if (!srvr.my_player.questTutDone) {
				initTutorial ();			
				PlayerPrefs.SetInt ("secondMatch3",0);
				PlayerPrefs.SetInt ("tutorialMemoryMatch", 0);
            }


			if (player.questsDict.ContainsKey(subLocationMeta.questMapObjectId)) {
				playerQuestData = player.questsDict[subLocationMeta.questMapObjectId];
                // Rewards already taken on this quest, capped at 2. They choose which
                // battleDifficulty entry applies, so later wins can face harder settings.
                curUserRewardNumber = playerQuestData.rewardsArray.Count;
                if (curUserRewardNumber > 2) {
                    curUserRewardNumber = 2;
                }
			}



			if (player.getAvatar() == null && noAvatar)
				noAvatar.gameObject.SetActive(true);

            userCard.init(player.getAvatar());
            // An idx of -1 marks the user card; enemies get 0 and 1.
            userCard.idx = -1;
            userCard.m3 = this;

            //Instantiate user hit amount
            userHitAmt = (Instantiate(Resources.Load("Prefabs/hitAmount")) as GameObject).GetComponent<HitRising>();
            userHitAmt.transform.position = userCard.transform.position;
            userHitAmt.transform.localScale = Util.MultiplyVec(userHitAmt.transform.localScale, hitAmountFontScale);
            userCard.hitAmtObj = userHitAmt;

            // The user's symbol is always the first type in play.
            symbolTypeList.Add(userCard.symbolType);
            orgSymbolScale = userCard.symbol.transform.localScale;
            // Index into opponentMetaIdList for each enemy. The second is re-rolled until it
            // differs from the first. In the tutorial, each enemy is then forced to the entry at
            // its own position (0, 1).
            int[] randStore = new int[enemyCards.Length];
			for (int i = 0; i < enemyCards.Length; i++)
            {
                GameObject obj; 
                CardData card;

                //Get random enemy from pool of enemies and make sure they are unique
                randStore[i] = UnityEngine.Random.Range(0, subLocationMeta.opponentMetaIdList.Count);
                if (i > 0) {
                    while (randStore[0] == randStore[1]) {
                        randStore[i] = UnityEngine.Random.Range(0, subLocationMeta.opponentMetaIdList.Count);
                    }
                }

				if (tutorialState == t_initMessage)
					randStore[i] = i;

                // Half the user's health, using integer division: 101 gives 50.
                int baseOpponentDefense = userCard.health/2;

                card = new CardData();

                float difficulty = 0.25f;

                float tempDiff;
                // Difficulty from the server when the list has an entry for this reward count,
                // otherwise -1.
                if (subLocationMeta.battleDifficulty != null && subLocationMeta.battleDifficulty.Count > curUserRewardNumber)
                {
                    serverDifficulty = subLocationMeta.battleDifficulty[curUserRewardNumber];
                }
                else
                {
                    serverDifficulty = -1;
                }

                // Both values scale with progress p between 0 and 1: tempDiff = 0.25 * p and
                // userAttackPercent = 0.3 + 0.7 * p. Without server difficulty, p = (episodeIdx +
                // 1) / episode count; episode index 1 of 4 gives p = 0.5, tempDiff 0.125 and an
                // attack value of 0.65.
                float userAttackMin = 0.3f;
                float userAttackTotal = 1f - userAttackMin;
                if (serverDifficulty <= -1)
                {
                    tempDiff = (difficulty * (player.episodeIdx+1) / srvr.seasonsDict[player.seasonIdx].myEpisodes.Count);
                    userAttackPercent = userAttackMin + (userAttackTotal * (player.episodeIdx+1) / srvr.seasonsDict[player.seasonIdx].myEpisodes.Count);
                }
                else
                {
                    tempDiff = difficulty * ((float)serverDifficulty / (float)Values.Match3MaxDifficulty);
                    userAttackPercent = userAttackMin + (userAttackTotal * ((float)serverDifficulty / (float)Values.Match3MaxDifficulty));
                }

                // Defense = base - base * (0.25 - tempDiff) + a random amount from 0 to base *
                // 0.5, truncated to int. With base 50 and tempDiff 0.125 that is 50 - 6.25 +
                // 0..25, giving 43 to 68. At full difficulty the middle term is 0.
                card.defense = (int)(baseOpponentDefense - (baseOpponentDefense * (difficulty - tempDiff)) + UnityEngine.Random.Range(0, baseOpponentDefense * difficulty * 2));

				card.cardMeta = srvr.cardsMetaList[subLocationMeta.opponentMetaIdList[randStore[i]]];

				obj = (GameObject)Instantiate(Resources.Load("Prefabs/cardObj"));


				CardObj mons = obj.GetComponent<CardObj>();
				// Enemies take the positions of the sample objects, alternating by index.
				obj.transform.position = enemyCardSample[i%2].transform.position;
                Util.aspectPos(mons.gameObject, true, false, false);
                mons.idx = i;
                mons.m3 = this;
                mons.init(card);
                mons.disableAttack();
				enemyCards[i] = mons;

                //Initiate enemy hit amount
                enemyHitAmt[i] = (Instantiate(Resources.Load("Prefabs/hitAmount")) as GameObject).GetComponent<HitRising>();
                enemyHitAmt[i].transform.position = enemyCards[i].transform.position;
                enemyHitAmt[i].transform.localScale = Util.MultiplyVec(enemyHitAmt[i].transform.localScale, hitAmountFontScale);
                mons.hitAmtObj = enemyHitAmt[i];

				// An enemy symbol already in the list, such as one equal to the user's, is not
				// added again, so initBoard's random fill makes up the difference.
				if (!symbolTypeList.Contains(mons.symbolType))
				{
						symbolTypeList.Add(mons.symbolType);
				}


            }

            // Copies each card's x scale into y so the cards scale uniformly in the plane.
            userCard.transform.localScale = new Vector3(userCard.transform.localScale.x, userCard.transform.localScale.x, userCard.transform.localScale.z);
            for (int i = 0; i < enemyCards.Length; i++){
                
                enemyCards[i].transform.localScale = new Vector3(enemyCards[i].transform.localScale.x, enemyCards[i].transform.localScale.x, enemyCards[i].transform.localScale.z);
            }

			initBoard();
		}

        // Collects the hint background images once, for FlashPowerUpBackground.
        if (powerUpBG != null)
        {
            foreach (Transform child in powerUpBG.transform)
            {
                if (child.gameObject.activeInHierarchy)
                    powerUpBGImages.Add(child.GetComponent<Image>());
            }
        }

        setState(s_idle);

        // Outside the tutorial, power-up buttons stay off until the opening match check, invoked
        // after 0.8 s, settles and reaches idle.
        if (player.questTutDone) {
            powerUp.EnableDisableAllButton(false);
            Invoke("SetStateToCheckMatch", 0.8f);
        }
	}

	/// <summary>
	/// Puts the scene into tutorial step 0. It shows the health backgrounds on higher sorting
	/// layers, opens the first message (its OK calls CloseMessageAction and sets messageClose), and
	/// attaches the user's health background to the user card so it follows it. Update picks up
	/// step 0 once messageClose is set.
	/// </summary>
	private void initTutorial()
	{
		tutorialMode = true;
		tutorialState = t_initMessage;

		yourHealthBG.SetActive (true);
		yourHealthBG.renderer.sortingLayerName = Util.sortingLayer3;
		opponentHealthBG.SetActive (true);

		foreach (Transform child in yourHealthBG.transform) {
			child.gameObject.renderer.sortingLayerName = Util.sortingLayer4;
		}

		genericMessage.init (tutorialText1, "OK", CloseMessageAction);
		Vector3 tempPos = userCard.gameObject.transform.TransformPoint (userCard.gameObject.transform.GetChild (1).transform.localPosition);
		yourHealthBG.transform.SetParent (userCard.gameObject.transform);
		yourHealthBG.transform.localPosition = userCard.gameObject.transform.GetChild (1).transform.localPosition;
		yourHealthBG.transform.localPosition = new Vector3 (2.3f, 3.4f, 0f);
        //Analytics
        Dictionary<string, object> analyticsParameters = new Dictionary<string, object>();
        analyticsParameters.Add("Stage", "Started Match3 Game");
        Util.LogEvents(Values.al_tutorialEvent, analyticsParameters);
	}

    /// <summary>
    /// Chooses how many symbol types are in play, tops up symbolTypeList, then creates every cell
    /// column by column from startPosVec. It must run after the enemy cards exist, because the
    /// tutorial layout reads their symbols.
    /// </summary>
    private void initBoard()
    {
        Vector3 startPos=startPosVec;
        float originY = startPos.y;
        GameObject obj;
        ItemScript sc=null;
        Sprite tmp;
        int randVal;

        float levelSymbolPercentage = 0.50f;
        float levelSymbolPercentage2 = 0.75f;

        // Fewer types make matches easier. Without server difficulty, the sub-location's episode
        // compared with the season's episode count picks the tier: with 10 episodes, an episode
        // below 5 uses Length - 2 types, below 7.5 Length - 1, and otherwise all of them.
        if (serverDifficulty == -1) {
            if (subLocationMeta.episode < srvr.seasonsDict[player.seasonIdx].myEpisodes.Count * levelSymbolPercentage)
            {
                maxSymbols = Values.symbolNames.Length - 2;
            }
            else if (subLocationMeta.episode < srvr.seasonsDict[player.seasonIdx].myEpisodes.Count * levelSymbolPercentage2)
            {
                maxSymbols = Values.symbolNames.Length - 1;
            }
            else
            {
                maxSymbols = Values.symbolNames.Length;
            }
        } else {
            // With server difficulty: above 75% of Match3MaxDifficulty uses all types, above 50%
            // one fewer, otherwise two fewer.
            if (serverDifficulty > Values.Match3MaxDifficulty * levelSymbolPercentage2)
                maxSymbols = Values.symbolNames.Length;
            else if (serverDifficulty > Values.Match3MaxDifficulty * levelSymbolPercentage)
                maxSymbols = Values.symbolNames.Length - 1;
            else
                maxSymbols = Values.symbolNames.Length - 2;
        }

        // Adds distinct random types until the list reaches maxSymbols; if the card symbols
        // already reach it, none are added.
        while (symbolTypeList.Count < maxSymbols)
        {
            randVal = UnityEngine.Random.Range(0, Values.symbolNames.Length);
            if (!symbolTypeList.Contains(randVal))
            {
                symbolTypeList.Add(randVal);
            }
        }

		// Tutorial boards are rewritten first, so the guided swaps produce the matches the
		// tutorial steps expect.
		if (tutorialState == 0) 
		{
			modifyTutorialBoard (userCard.symbolType);
		}

		for(int i=0;i<itemsArray.GetLength(0);i++)
		{
			for(int j=0;j<itemsArray.GetLength(1);j++)
			{
                // Tutorial and test layouts hold symbol indices directly; otherwise randVal
                // indexes symbolTypeList, which is why type and sprite are looked up differently
                // below.
                if (useTestArray || tutorialState == 0)
                {
                    randVal = testArray[i,j];
                }
                else
                {
                    randVal = UnityEngine.Random.Range(0, symbolTypeList.Count);
                }
                obj=(GameObject)Instantiate(Resources.Load("Prefabs/matchObj"));
				if (tutorialState == 0)
				{
					tmp = Resources.Load<Sprite>("Sprites/Match3Symbols/i_"+Values.symbolNames[randVal]);
				}
				else
				{
					tmp = Resources.Load<Sprite>("Sprites/Match3Symbols/i_"+Values.symbolNames[symbolTypeList[randVal]]);
				}
				obj.GetComponent<SpriteRenderer>().sprite=tmp;
				// Objects are named by their starting cell for logging; the name is not updated
				// when the symbol later moves.
				obj.name="["+i+" "+j+"]";
				obj.transform.position=startPos;
				itemsArray[i,j]=obj.GetComponent<ItemScript>();
				sc=itemsArray[i,j];
				if (tutorialState == 0) { 
					sc.type=randVal;
				} else {
					sc.type=symbolTypeList[randVal];
				}
				sc.i=i;sc.j=j;
				// Each row moves down one sprite height. After a column, y resets and x advances
				// one sprite width.
				startPos.y-=sc.renderer.bounds.size.y;
			}
			startPos.y=originY;
			startPos.x+=sc.renderer.bounds.size.x;
		}
		cellWidth=sc.renderer.bounds.size.x;
		cellHeight=sc.renderer.bounds.size.y;

        //Wait to enable symbols so board doesn't move
        if (tutorialState > -1)
			DisableBoard (false);

		// Set to 1 after a first-time tutorial win. The next board offers a tutorial replay and
		// clears the flag, and symbols stay disabled until No or Yes is pressed.
		int tutFin = PlayerPrefs.GetInt ("secondMatch3");
		if (tutFin == 1) 
		{
			dialogObj = (GameObject)Instantiate (Resources.Load ("Prefabs/Utilities/2BtnGenericMessage"));
			dialogObj.transform.position = Vector3.zero;

			EnableDisableSymbol (false);
			string msgTxt = "Do you want to replay the Match 3 tutorial?";
			GenericMsgScr tutReplayMsg = dialogObj.GetComponent<GenericMsgScr> ();
			tutReplayMsg.init (msgTxt, "No", "Yes", OnNoPressed, OnYesPressed);
            Util.AddCloseDialogToBackButton(OnNoPressed);

            Debug.Log("OPEN TUTORIAL DIALOG");
			PlayerPrefs.SetInt ("secondMatch3", 0);
		}
    }

	#region REWARDS
	/// <summary>
	/// Decides a loss (user health at or below 0, checked first) or a win (every enemy at or below
	/// 0). It shows the result, updates quest records and daily quests, and opens the reward
	/// window; if neither holds, it only clears the flag. Both outcomes end in s_gameOver, which
	/// stops Update from calling it again.
	/// </summary>
	public void checkGameStatus()
    {
       
		checkGameState = false;
		int stars=0;
        string avatarID=null;

        if (userCard.health <= 0) {
            youLose.renderer.enabled=true;
            player.CheckAndUpdateDailyQuest(Values.dq_playMatch3, 1);
            if (gameMusic != null) {
                gameMusic.StartMusic(Values.musicNames.youlose);
            }


            //Add up user's win/lose data.
            if (playerQuestData != null) {
                playerQuestData.numLoses++;
                playerQuestData.saveOrCreateServerObject(subLocationMeta.questMapObjectId);
            } else {
                Debug.LogError("playerQuestData=null. Player Quest data not saved.");
            }

			if (isReplayingTut == false) {
				// A loss pays half the silver and XP with integer division (25 silver becomes 12),
				// no gold and no card, and allows a replay. A tutorial replay pays nothing.
				rewardWindow.init (subLocationMeta.rewardSilver / 2, 0, subLocationMeta.rewardXP / 2, true, avatarID);
			} else {
				rewardWindow.init (0,0,0, true, null);
			}

			//Analytics
			Dictionary<string,object> analyticsParameters = new Dictionary<string,object>();
			string result = "L_M3_"+subLocationMeta.episode+"_"+subLocationMeta.locationName;
			analyticsParameters.Add("questResult",result);
			Util.LogEvents(Values.al_quest, analyticsParameters);
            if (isReplayingTut == false)
            {
                rewardWindow.setQuestResults(false, stars, reStart, false);
            }
			//Tutorial
			if (tutorialMode == true) {
				BackButton backButton = FindObjectOfType (typeof(BackButton)) as BackButton;
				if (backButton != null) {
					backButton.GetComponent<BoxCollider2D> ().enabled = false;
				}
				rewardWindow.nextButton.SetActive (false);
				rewardWindow.replayBtn.SetActive (true);
			}
            setState(s_gameOver);
		}else
        {
			bool won=true;

            for (int i = 0; i < enemyCards.Length; i++)
            {
                if (enemyCards[i].health > 0)
                {
                    won = false;
                }
            }
            if (won)
            {
				if (gameMusic != null) {
					gameMusic.StartMusic(Values.musicNames.youwin);
				}
                youWin.renderer.enabled=true;

				// Win counter in PlayerPrefs. The first win stores 1 without a report; later wins
				// add one, and an achievement is reported exactly when the stored total reaches 10
				// or 100.
				if (PlayerPrefs.HasKey (Values.match3Count) == false) 
				{
					PlayerPrefs.SetInt (Values.match3Count, 1);
				} else 
				{
					totalWins = PlayerPrefs.GetInt (Values.match3Count);
					totalWins = totalWins + 1;
					PlayerPrefs.SetInt (Values.match3Count, totalWins);
					if (totalWins == 10) 
					{
						GameCenterUtil.ReportAchievement (Values.ach_match3Android, 100.0f);
					} 
					else if (totalWins == 100)
					{
						GameCenterUtil.ReportAchievement (Values.ach_win100Match3Android, 100.0f);
					}
				}
				player.CheckAndUpdateDailyQuest(Values.dq_winMatch3, 1);
				player.CheckAndUpdateDailyQuest(Values.dq_playMatch3, 1);

                //Calculate the amount of stars for the level
                if (userCard.health > userCard.maxHealth * .8f)
                {
                    stars = 3;
                }
                else if (userCard.health >= userCard.maxHealth * .5f)
                {
                    stars = 2;
                }
                else
                {
                    stars = 1;
                }

				if (isReplayingTut == false) {
					if (playerQuestData != null) { 
						// Rewards are handed out in rewardsList order, indexed by how many were
						// already earned. Once all are taken, random artifacts are drawn until one
						// of common rarity or lower is found.
						if (playerQuestData.rewardsArray.Count < subLocationMeta.rewardsList.Count) {
							avatarID=subLocationMeta.rewardsList[playerQuestData.rewardsArray.Count];
							playerQuestData.rewardsArray.Add(avatarID);
						}else{
							while (avatarID == null) {
								int randCard=UnityEngine.Random.Range(0, srvr.cardsMetaArtifactsList.Count);
								if (srvr.cardsMetaArtifactsList[randCard].rarity <= Values.rarityCommon)
									avatarID=srvr.cardsMetaArtifactsList[randCard].objectID;
							}
						}
						// Only the best star count is kept.
						if (stars > playerQuestData.numStars){
							playerQuestData.numStars=stars;
						}
						playerQuestData.numWins++;
						playerQuestData.saveOrCreateServerObject (subLocationMeta.questMapObjectId);
					} else {
						Debug.LogError("playerQuestData=null. Player Quest data not saved.");
					}
				}

                // In debug mode a fixed reward id replaces the chosen one.
                if (debugMode) {
                    avatarID = "20PBVVwsjo";
                }

				// Tutorial wins hide the replay option; other wins allow it.
				bool allowReplay = false; 
				if (tutorialMode)
				{
                    allowReplay = false;
				}
				else {
					allowReplay = true;
				}
				if (isReplayingTut == false) {
					rewardWindow.init (subLocationMeta.rewardSilver, subLocationMeta.rewardGold, subLocationMeta.rewardXP, allowReplay, avatarID);
				} else {
					rewardWindow.init (0, 0, 0, true, null);
				}

				//Analytics
				Dictionary<string,object> analyticsParameters = new Dictionary<string,object>();
				string result = "W_M3_"+subLocationMeta.episode+"_"+subLocationMeta.locationName;
				analyticsParameters.Add("questResult",result);
				Util.LogEvents(Values.al_quest, analyticsParameters);

                if (isReplayingTut == false)
                {
                    rewardWindow.setQuestResults(true, stars, reStart, false);
                }
				if (tutorialMode == true) 
				{
					BackButton backButton = FindObjectOfType (typeof(BackButton)) as BackButton;
					if (backButton != null) {
						backButton.GetComponent<BoxCollider2D> ().enabled = false;
					}
					rewardWindow.nextButton.SetActive (false);
					rewardWindow.replayBtn.SetActive (false);
					tutorialMode = false;
				}
				// Marks a first-time tutorial win so the next board offers a replay.
				if (player.questTutDone == false) {
					PlayerPrefs.SetInt ("secondMatch3", 1);
				}
                setState(s_gameOver);
            }
        }
    }
    #endregion

	/// <summary>
	/// Reloads the match-3 scene; it is passed to the reward window as the replay callback.
	/// </summary>
	private void reStart()
	{
		Debug.Log("reStart");
		Util.loadScene (Values.scenes [Values.scn_match3]);
	}

    /// <summary>
    /// Creates one new symbol for cell (i, j) during refill, places it yOffset rows above its
    /// target row and tells it to drop to row j. With yOffset 2, row 0 starts two cell heights
    /// above the top row and row 1 one above it, so both fall the same distance and keep their
    /// order.
    /// </summary>
    private void createItemAt(int i, int j, int yOffset)
    {
        int randVal;
        GameObject obj;
        ItemScript sc = null;

        Vector3 tmpStart = startPos.transform.position;

        randVal = Random.Range(0, symbolTypeList.Count);
		// In the tutorial the type is not random: successive calls give symbol indices 1, 2, 3, 1,
		// and so on.
		if (tutorialState >= 0) 
		{
			t_itemToRefill = t_itemToRefill + 1;
			randVal = t_itemToRefill + 1;
		}
		if (tutorialState >= 0 && t_itemToRefill >= 2) 
		{
			t_itemToRefill = -1;
		}
        obj = (GameObject)Instantiate(Resources.Load("Prefabs/matchObj"));
		Sprite tmp = null;
		if (tutorialState >= 0) 
		{
			tmp = Resources.Load<Sprite> ("Sprites/Match3Symbols/i_" + Values.symbolNames [randVal]);
		} else 
		{
			tmp = Resources.Load<Sprite> ("Sprites/Match3Symbols/i_" + Values.symbolNames [symbolTypeList [randVal]]);
		}
        obj.GetComponent<SpriteRenderer>().sprite = tmp;
        obj.name = "[" + i + " " + j + "]";
        itemsArray[i, j] = obj.GetComponent<ItemScript>();
        sc = itemsArray[i, j];
		if (tutorialState < 0) 
		{
			sc.type = symbolTypeList [randVal];
		} 
		else 
		{
			sc.type = randVal;
		}
        sc.i = i; sc.j = j;

        // Columns are placed at fixed widths from startPos, matching initBoard's layout.
        tmpStart.x += i * sc.renderer.bounds.size.x;
        tmpStart.y -= (j - yOffset) * sc.renderer.bounds.size.y;

        sc.transform.position = tmpStart ;//y position

        // The drop to row j is handed to the item; refill keeps running while any item reports it
        // is still dropping.
        sc.UpdatePositionTo(j);
    }

    /// <summary>
    /// Every change of gameState goes through here, which also applies the side effects of entering
    /// certain states.
    /// </summary>
    private void setState(int state)
    {
		// Entering a check from any state but refill starts a new turn: the recorded types are
		// cleared and the enemies are assumed to attack. Coming from refill, the arrays are kept
		// so cascades count toward the same turn.
		if (state == s_checkMatch) 
		{
			if (gameState != s_refill) 
			{
				attackedTypes = new float[Values.symbolNames.Length];
                attackedComboTypes = new float[Values.symbolNames.Length];
				attackUser=true;
			}

		}
        
		// Starting a swap plays the move sound, returns origin to normal draw order and, outside
		// the tutorial, restarts the idle hint timer.
		if (state == s_swapping)
		{    
			AudioSource.PlayClipAtPoint(a_movePiece, transform.position, soundVolume);
			origin.pushToNormal();

            if (tutorialMode == false)
                activatePowerUpHint();
		}

        // Leaving the picked state undoes an enlarged origin (scale exactly 1.1) by setting its x
        // and y to 0.9.
        if (state != s_gotItemOne && origin != null) {
            if (origin.transform.localScale.x == 1.1f) {
                origin.transform.localScale = Util.AssignVec(origin.transform.localScale, .9f, .9f);
            }
        }

        // Idle ends a turn: the combo count resets and the power-up buttons become usable.
        if (state == s_idle) {
			Debug.Log ("CALLED");
            matchCombos = 0;
            powerUp.EnableDisableAllButton(true);
        }

        Util.logD("state="+state);
        prevState = gameState;
        gameState = state;
    }

    /// <summary>
    /// Per-frame driver. It reads touches, runs the hint timer, then dispatches on gameState. The
    /// tutorial steps sit at the tail of the same else-if chain, so they run only when gameState is
    /// none of the listed states, such as idle. The game-result check and touch picking run after
    /// the dispatch.
    /// </summary>
    void Update () { 
        
		if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // A new touch marks the finger as down and closes an open power-up hint.
                touchPressed = true;
                closePowerUpHint();
            }
            
			// Lifting the finger while one symbol is held finishes the pick through handleSwap.
			if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                if (gameState == s_gotItemOne)
                    handleSwap();

                touchPressed = false;
            }
        }

		// With a single finger, lifting during a switch pick starts SwitchSymbol, unless the
		// second tap landed on the first symbol.
		if (Input.touchCount == 1) {
			Touch finger1 = Input.GetTouch (0);
			if (finger1.phase == TouchPhase.Ended) {
				if (gameState == s_switching) {
					if (itemToSwitch != origin) 
					{
						StartCoroutine (SwitchSymbol ());
					}
				}
        
				touchPressed = false;
			}
		}
        
        // The hint timer runs only after a swap has armed it and while no recent power-up paused
        // it.
        if (isIdling)
        {
            if (canStartHintTimer) {
                idlingTimer += Time.deltaTime;
            }
            if (idlingTimer >= timeInBetweenHints && showHint)
            {
                idlingTimer = 0;
                showPowerUpHint();
                showHint = false;
            }
        }
		if (gameState == s_serverLoading)
		{
			if (Values.serverInitComplete())
			{
				initGame();
			}
		}
        else if (gameState == s_swapping)
        {
            // Keep moving while neither symbol has arrived; once either reaches the other's start,
            // the swap is committed.
            if (origin.transform.position != swappeePos && swappee.transform.position != originPos)
            {
                speedTime = 0;
                swapItems();
            }else
            {
                // Exchange board indices and array slots so itemsArray matches the new positions
                // before the match check reads it.
                int tmpi=swappee.i;
                int tmpj=swappee.j;
                swappee.i=origin.i;
                swappee.j=origin.j;
                origin.i=tmpi;
                origin.j=tmpj;
                itemsArray[swappee.i,swappee.j]=swappee;
                itemsArray[origin.i,origin.j]=origin;
                itemToSwitch = null;
                // Cleared so the next switch power-up can add its keys again without duplicates.
                symbolPos = new Dictionary<string, Vector3>();
                swappee=null;
                origin=null;
                allowSwap = false;
                setState(s_checkMatch);
            }
        }
        else if (gameState == s_checkMatch)
        {
			handleCheckForMatchs();
        }else if (gameState == s_attackEffect)
        {
			attacksEffect(attackUser);
        }else if (gameState == s_refill)
        {
            // stoppedDropping becomes true while anything still drops or was just created; only a
            // frame where it stays false ends the refill.
            bool stoppedDropping = false;
            for (int i = 0; i < itemsArray.GetLength(0); i++)
            {
              	// Scan each column bottom-up. On a hole, count the holes above it up to the first
              	// symbol, then shift everything from there up by that count. For example, with
              	// holes at rows 4 and 5, at j = 5 the search counts two and finds row 3, so rows 3
              	// to 0 move to rows 5 to 2.
              	for (int j = itemsArray.GetLength(1) - 1; j >= 0; j--)
                {
				   	if (itemsArray[i, j] == null)
                    {
                        int indexOfSearch = -1;
                        int howManyMovesBack = 0;
						for (int x = j; x >= 0; x--) {
							if (itemsArray [i, x] != null) {
								indexOfSearch = x;
								break;
							}
							howManyMovesBack++;
						}
						if (indexOfSearch != -1) {
							for (int x = indexOfSearch; x >= 0; x--) {
								itemsArray [i, x + howManyMovesBack] = itemsArray [i, x];
								itemsArray [i, x] = null;
								if (itemsArray [i, x + howManyMovesBack] != null) { 
									itemsArray [i, x + howManyMovesBack].UpdatePositionTo (x + howManyMovesBack);
								}
							}
						}
                    }

                    if (itemsArray[i, j] != null && itemsArray[i, j].dropping == true)
                    {
                        stoppedDropping = true;
                    }
                }
                // After compaction, the holes are the top numHoles rows; they are filled with new
                // symbols dropping in from above.
                int numHoles = 0;
                for (int j = itemsArray.GetLength(1) -1; j >= 0; j--)
                {
                	if (itemsArray[i,j] == null)
                	{
                		numHoles++;
                	}
                }
                for (int j = 0; j < numHoles; j++)
                {
                	createItemAt(i,j,numHoles);
                	stoppedDropping = true;
                }
            }
            if (stoppedDropping == false)
            {
				// In the tutorial, one refill leads straight to the attack without checking for
				// cascades; the guide arrows are hidden, and every cell is dimmed and disabled
				// until the next step.
				if (tutorialState > -1) 
				{
					StopCoroutine ("MoveArrow");
					arrow.SetActive (false);
					setState (s_attackEffect);
					familyArrow.SetActive (false);
					enableSelectThis (-1, -1, -1, -1);
				}
				// Outside the tutorial, a settled board is checked again for cascades.
				if (tutorialState < 0) 
				{
					setState (s_checkMatch);
				}
            }
        }
        else if (gameState == s_waiting)
        {
            // Waits for the removal effects, then refills.
            timer -= Time.deltaTime;

            if (timer < 0)
            {
                setState(s_refill);
            }
        }else if (gameState == s_shuffle)
        {
            ShuffleBoard();
        }else if (gameState == s_hammer)
        {
            // Runs once per activation: it shows the instruction and starts the shake. The break
            // itself happens when checkedTouchCollision sees a tap in this state.
            if (!isShaking)
            {
                instructionText.gameObject.SetActive(true);
                canShake = true;
                ShakeTheBoard();
                isShaking = true;
            }
        }
        else if (gameState == s_bomb)
        {
            if (!isShaking)
            {
                instructionText.gameObject.SetActive(true);
                canShake = true;
                ShakeTheBoard();
                isShaking = true;
            }
        }
        else if (gameState == s_switch)
        {
            if (!isShaking)
            {
                // Records every cell's position so SwitchSymbol can send the second pick to where
                // it stood.
                for (int i = 0; i < itemsArray.GetLength(0); i++)
                {
                    for (int j = 0; j < itemsArray.GetLength(1); j++)
                    {
                        string key = i.ToString() + j;
                        symbolPos.Add(key, itemsArray[i, j].transform.position);
                    }
                }

                instructionText.gameObject.SetActive(true);
                instructionText.text = "Choose 2 Symbols To Switch";
                canShake = true;
                ShakeTheBoard();
                isShaking = true;
            }
        }
		else if (tutorialState == 0 && messageClose == true)
		{
			enableSelectThis (2, 0, 2, 1);
			itemsArray [0, 0].gameObject.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 1f);
			itemsArray [1, 0].gameObject.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 1f);

			messageClose = false;
			genericMessage.init (tutorialText2);
			yourHealthBG.SetActive (false);
			opponentHealthBG.SetActive (false);
			StopCoroutine ("MoveArrow");
			StartCoroutine (MoveArrow (itemsArray [2, 1], itemsArray [2, 0], true));
            setState(s_idle);
		}
		else if (tutorialState == 1)
		{
			messageClose = true;
			tutorialState = tutorialState + 1;
		}
		else if (tutorialState == 2 && messageClose == true)
		{
			messageClose = false;
			genericMessage.init (tutorialText4);

			genericMessage.gameObject.transform.position = new Vector3 (genericMessage.gameObject.transform.position.x, 4.26f, genericMessage.gameObject.transform.position.z);
			enableSelectThis (1, 2, 0, 3);
			itemsArray [0, 5].gameObject.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 1f);
			itemsArray [0, 4].gameObject.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 1f);

			StopCoroutine ("MoveArrow");
			StartCoroutine (MoveArrow (itemsArray [1, 2], itemsArray [0, 3], true));
			showFamilyArrow (enemyCards [0], true);
            
            setState(s_idle);
		}
		else if (tutorialState == 3)
		{
			enemyCards[0].symbol.transform.localScale = new Vector3(.813f, .813f, .813f);

			genericMessage.gameObject.transform.position = new Vector3 (genericMessage.gameObject.transform.position.x, 2.6f, genericMessage.gameObject.transform.position.z);
			genericMessage.init (tutorialText5);

			tutorialState = tutorialState + 1;
			enableSelectThis (4, 5, 5, 5);
			itemsArray [5, 4].gameObject.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 1f);
			itemsArray [5, 3].gameObject.GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 1f);

			StopCoroutine ("MoveArrow");
			StartCoroutine (MoveArrow (itemsArray [4, 5], itemsArray [5, 5], false));
			showFamilyArrow (userCard, true);
            
            setState(s_idle);

		}
		else if (tutorialState == 5 && messageClose == true)
		{
			userCard.symbol.transform.localScale = new Vector3(.813f, .813f, .813f);
			messageClose = false;
			DisableBoard (true);
			tutorialState = -1;
		}

        // Win and loss are evaluated only on request through checkGameState, and never after the
        // game is over.
        if (checkGameState && gameState != s_gameOver)
        {
            checkGameStatus();
        }

        // While a finger is down, picking runs every frame at Input.mousePosition, so dragging
        // over a neighbour selects it; it is skipped while a swap animates.
        if (touchPressed && gameState!=s_swapping)
        {
            checkedTouchCollision(Input.mousePosition);

        }
    }

    void FixedUpdate()
    {
    }

    /// <summary>
    /// Finds every run of three or more equal types, records the damage for each type, and removes
    /// the runs. A cell starts a run only if it is not already flagged in that direction, so a run
    /// of four is counted once from its first cell and not again from its second. Runs are read
    /// rightward (growing i) and downward (growing j).
    /// </summary>
    private void handleCheckForMatchs()
    {
		Debug.Log ("CHECKING FOR MATCH");
		powerUp.EnableDisableAllButton(false);
        ItemScript obj;
        //Goes through every symbol
		for (int i = 0; i < itemsArray.GetLength(0); i++)
        {
        	for (int j = 0; j < itemsArray.GetLength(1); j++)
        	{
                // A hole means the board has not settled; the method gives up and goes idle
                // without removing anything.
                if (itemsArray[i, j] == null)
                {
	                Util.logD(i+"-"+j+" is null");
                    setState(s_idle);

                    return;
                }
                obj = itemsArray[i,j];
                if (obj.removeHoriz == false)
                {
	                int matches = 0;
	                for (int x = i; x < itemsArray.GetLength(0); x++)
	                {
	                    //Compare with horizontal symbols after it
						if (obj.type == itemsArray[x, j].type)
	                    {
	                        matches++;
	                    }
	                    else
	                    {
	                    
	                        break;
	                    }
	                }
	                if (matches >= 3)
	                {
	                    noMatch = false;

						// A run of three plays one sound; longer runs play the other.
						if (matches == 3) {
							AudioSource.PlayClipAtPoint (a_match3, transform.position, soundVolume);
						} else {
							AudioSource.PlayClipAtPoint (a_match4, transform.position, soundVolume);
						}

                        matchCombos++;
                        //Amount to multiply the damage by. Increases with more symbols in a combo.
						float combosMultiply = 1 + ((matches - 3) / 2.0f);
                        Debug.Log("ITEM TYPE(HOR): " + i +" " +j + " " + itemsArray [i, j].type);
                        // Each card whose symbol equals this type gets a particle effect through
                        // shootTheSymbol; the others get none.
                        shootTheSymbol(itemsArray[i, j].type, itemsArray[i, j].transform.position, userCard, userCard.symbolType);
                        shootTheSymbol(itemsArray[i, j].type, itemsArray[i, j].transform.position, enemyCards[0], enemyCards[0].symbolType);
                        shootTheSymbol(itemsArray[i, j].type, itemsArray[i, j].transform.position, enemyCards[1], enemyCards[1].symbolType);

                        // The first run of a type this turn sets its multiplier; later runs of
                        // that type, cascades included, add a quarter of theirs to the combo
                        // array. A three followed by a four of one type gives attackedTypes 1 and
                        // attackedComboTypes 0.375.
                        if (attackedTypes[itemsArray[i, j].type] == 0)
	                    {
	                        attackedTypes[itemsArray[i, j].type] = combosMultiply;
                        }
	                    else
	                    {
	                    	attackedComboTypes[itemsArray[i, j].type] = attackedComboTypes[itemsArray[i, j].type] + (combosMultiply/4);
	                    }

						attackUser = false;

	                    // Flag the whole run so later cells in it do not start a shorter run of
	                    // their own.
	                    for (int x = i; x < (i + matches); x++)
	                    {
	                        itemsArray[x, j].removeHoriz = true;
	                    }
	                }

	            }
	            // Same as the horizontal case, but down the column.
	            if (obj.removeVert == false)
	            {
	                int matches = 0;
	                for (int x = j; x < itemsArray.GetLength(1); x++)
	                {
	                    //Compare with vertical symbols after it
						if (obj.type == itemsArray[i, x].type)
	                    {
	                        matches++;
	                    }
	                    else
	                    {
	                        break;
	                    }
	                }
	                if (matches >= 3)
	                {
	                    noMatch = false;

					
						if (matches == 3) {
							AudioSource.PlayClipAtPoint (a_match3, transform.position, soundVolume);
						} else {
							AudioSource.PlayClipAtPoint (a_match4, transform.position, soundVolume);
						}

						matchCombos++;
						float combosMultiply = 1 + ((matches - 3) / 2.0f);
                        Debug.Log("ITEM TYPE(VERT): " + i + " " + j + " " + itemsArray[i, j].type);
						shootTheSymbol(itemsArray[i, j].type, itemsArray[i, j].transform.position, userCard, userCard.symbolType);
                        shootTheSymbol(itemsArray[i, j].type, itemsArray[i, j].transform.position, enemyCards[0], enemyCards[0].symbolType);
                        shootTheSymbol(itemsArray[i, j].type, itemsArray[i, j].transform.position, enemyCards[1], enemyCards[1].symbolType);

                        if (attackedTypes[itemsArray[i, j].type] == 0)
	                    {
	                        attackedTypes[itemsArray[i, j].type] = combosMultiply;
	                    }
	                    else
	                    {
	                    	attackedComboTypes[itemsArray[i, j].type] = attackedComboTypes[itemsArray[i, j].type] + (combosMultiply/4);
	                    }
                        
						attackUser = false;

	                    for (int x = j; x < (j + matches); x++)
	                    {
	                        itemsArray[i, x].removeVert = true;
	                    }
	                }
	            }
        	}
        }
        //Removes Symbols
		bool didRemove=false;
		// Second pass: every cell flagged in either direction is destroyed, so a cell shared by a
		// row and a column is removed once.
		for (int i = 0; i < itemsArray.GetLength(0); i++)
        {
        	for (int j = 0; j < itemsArray.GetLength(1); j++)
        	{
                obj = itemsArray[i,j];
				if (itemsArray[i, j] != null)
	            {
	                if (obj.removeHoriz == true || obj.removeVert == true)
	                {
	                    Util.logD("removed "+i+"-"+j+" "+itemsArray[i,j].type);


						GameObject tempPar = (GameObject)Instantiate(Resources.Load("Prefabs/explosion"));
						ParticleSortingFix parObj = tempPar.GetComponent<ParticleSortingFix> ();
						parObj.activate(itemsArray[i, j].transform.position);
						timer = .5f;
						Destroy(itemsArray[i,j].gameObject);
	                    itemsArray[i,j]=null;

	                    didRemove=true; 

	                }
	            }
        	}
		}

        //Combos Text
        if (matchCombos > 1)
        {
            // Restarts the fade only when the shown count changes, so the same count is not
            // replayed on every check.
            if (comboTextFade.comboText == null || comboTextFade.comboText.text != matchCombos + "X")
            {
                comboTextFade.init();
                comboTextFade.comboText.text = matchCombos + "X";
                StartCoroutine(comboTextFade.Fade());
            }
        }

        // Something was removed: wait for the explosions, then refill. A removal also clears the
        // hammer and bomb flags, so the next settled check leads to a normal attack.
        if (didRemove)
        {
            if (justHammered == true)
            {
                justHammered = false;
            }
            if (justBombed == true)
            {
                justBombed = false;
            }

            setState(s_waiting);
        }else
        {
			// The board settled with nothing new removed. On the opening check, a board that never
			// matched goes idle without an attack; otherwise the attack phase runs.
			if (justHammered == false && justBombed == false) 
			{
				if (noMatch == true && justStarted == true) 
				{
					setState (s_idle);
                    
				} else
				{
					
					setState (s_attackEffect);
				}
				justStarted = false;
			}
			// After a hammer or bomb whose refill made no match, return to idle with no attack.
			if (justHammered == true || justBombed == true) 
			{
				if (justHammered == true) 
				{
					justHammered = false;
				}
				if (justBombed == true) 
				{
					justBombed = false;
				}
				setState (s_idle);
			}

        }
    }

    /// <summary>
    /// Works in two phases: the first call launches shots, later calls wait for them. With
    /// attackTheUser, each living enemy shoots the user. Otherwise, matches of a living enemy's
    /// symbol hit that enemy, the user's symbol heals, and types that belong to no living card feed
    /// a combo bonus. If neither an enemy symbol nor the user symbol was matched, a normal attack
    /// hits every living enemy and each then strikes back.
    /// </summary>
    private void attacksEffect(bool attackTheUser)
    {
        if (effectShots == null)
        {
            // Sized one per enemy for the first two cases; the normal attack replaces it with an
            // array twice that size and puts the enemy counterattacks in the second half.
            effectShots = new ArcShot[enemyCards.Length];
			if (attackTheUser)
			{
				for (int i = 0; i < enemyCards.Length; i++)
				{
					if (enemyCards[i].health > 0)
					{
						GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/trailEffectEnemy"));
						//Sound
						if (gameSound) {
							gameSound.PlayMatch3Attack();
						}
						effectShots[i] = obj.GetComponent<ArcShot>();
						if (i == 0)
						{
							// Enemy 0 and enemy 1 get random offset vectors pointing in opposite
							// directions; no combo value is passed.
							effectShots[i].initAttack(enemyCards[i], userCard, Vector3.right * Random.Range(1, 5), userAttackPercent, 0f, false, false);
						}
						else
						{
							effectShots[i].initAttack(enemyCards[i], userCard, Vector3.left * Random.Range(5, 12), userAttackPercent, 0f, false, false);
						}
					}
				}
			}
			else
			{
				float hitBonus = 0;
                float comboBonus = 0;
                
                // comboBonus sums, for each type not owned by a living card, 0.25 times its
                // first-match multiplier plus its combo amount. A neutral three (1) followed by a
                // neutral four (0.375 combo) gives 0.25 + 0.375 = 0.625. A dead enemy's type
                // counts as neutral here.
                for (int i = 0; i < attackedComboTypes.Length; i++)
                {
                    if (i == enemyCards[0].symbolType && enemyCards[0].health > 0 || ( i == enemyCards[1].symbolType && enemyCards[1].health > 0) || ( i == userCard.symbolType && userCard.health > 0)) {
                        continue;
                    }

                    comboBonus += (attackedTypes[i] * 0.25f);
                    comboBonus += attackedComboTypes[i];
                }
                Debug.Log("comboBonus=" + comboBonus);

                // Stays true only if no living enemy's symbol and not the user's symbol was
                // matched; in that case the normal attack is chosen.
                bool tripleMatch = true;
				for (int i = 0; i < enemyCards.Length; i++)
				{
					// Bonus attack: each living enemy whose own symbol was matched is hit with
					// that type's multiplier plus the combo bonus.
					hitBonus = attackedTypes[enemyCards[i].symbolType];
					if (hitBonus > 0 && enemyCards[i].health > 0)
					{
						tripleMatch = false;
						GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/trailEffect"));
						
						//Sound
						if (gameSound) {
							gameSound.PlayMatch3Attack();
						}

						effectShots[i] = obj.GetComponent<ArcShot>();
						Debug.Log("i=" + i + " hitBonus=" + hitBonus);
						if (i == 0)
						{
							effectShots[i].initAttack(userCard, enemyCards[i], Vector3.left * Random.Range(5, 12), hitBonus, comboBonus, true, tutorialOn);
						}
						else
						{
							effectShots[i].initAttack(userCard, enemyCards[i], Vector3.right * Random.Range(1, 5), hitBonus, comboBonus, true, tutorialOn);
						}
					}
				}

				// The user's own symbol heals by its multiplier plus comboBonus, and both amounts
				// are shown in the rising text.
				hitBonus = attackedTypes[userCard.symbolType];
				if (hitBonus > 0 && userCard.health > 0)
				{
				    Debug.Log("heal hitBonus=" + hitBonus);
					tripleMatch = false;
					userCard.Heal(hitBonus + comboBonus);
					userCard.hitAmtObj.transform.position = userCard.transform.position;
					if (comboBonus > 0)
						userCard.hitAmtObj.init("+" + userCard.getMatch3Amount(hitBonus, false) + System.Environment.NewLine + "+" + userCard.getMatch3Amount(comboBonus, false) + " Combo");
					else
						userCard.hitAmtObj.init("+" + userCard.getMatch3Amount(hitBonus, false));
		            GameObject particleObj = (GameObject)Instantiate(Resources.Load("Prefabs/particleHealth"));
					AudioSource.PlayClipAtPoint(a_heal, transform.position, soundVolume);
				}

				if (tripleMatch)
				{
					effectShots = new ArcShot[enemyCards.Length * 2];
					hitBonus=0;
					float accumBonus = 0;
		            float halfBonusMultiplier = 0.5f;

                    // Each type's value is halved. hitBonus follows the largest seen so far, and a
                    // larger value pushes the old one, halved again, into accumBonus; any other is
                    // added to accumBonus. For example, 1.0 then 1.5 gives hitBonus 0.75 and
                    // accumBonus 0.25 plus the combo amounts.
                    for (int i = 0; i < attackedComboTypes.Length; i++)
                    {
                        if (hitBonus == 0)
                        {
                            hitBonus = attackedTypes[i] * halfBonusMultiplier;
                        }
                        else if (attackedTypes[i] * halfBonusMultiplier > hitBonus)
                        {
                            accumBonus += hitBonus * halfBonusMultiplier;
                            hitBonus = attackedTypes[i] * halfBonusMultiplier;
                        }                        
                        else{
                            accumBonus += attackedTypes[i] * halfBonusMultiplier;
                        }
                        accumBonus += attackedComboTypes[i];
                    }

                    // hitBonus is zero only when no type recorded a match this turn.
                    if (hitBonus > 0)
					{
						for (int i = 0; i < enemyCards.Length; i++)
						{
							if (enemyCards[i].health > 0)
							{
								tripleMatch = false;
								GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/trailEffect"));
								//Sound
								if (gameSound) {
									gameSound.PlayMatch3Attack();
								}

								effectShots[i] = obj.GetComponent<ArcShot>();
								if (i == 0)
								{
									effectShots[i].initAttack(userCard, enemyCards[i], Vector3.left * Random.Range(5, 12), hitBonus, accumBonus, false, tutorialOn);
								}
								else
								{
									effectShots[i].initAttack(userCard, enemyCards[i], Vector3.right * Random.Range(1, 5), hitBonus, accumBonus, false, tutorialOn);
								}
							}
						}
					}

					// Every living enemy answers a normal attack by shooting the user.
					for (int i = 0; i < enemyCards.Length; i++)
					{
						if (enemyCards[i].health > 0)
						{
							GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/trailEffectEnemy"));
							//Sound
							if (gameSound) {
								gameSound.PlayMatch3Attack();
							}

							effectShots[i + enemyCards.Length] = obj.GetComponent<ArcShot>();
							if (i == 0)
							{
								effectShots[i + enemyCards.Length].initAttack(enemyCards[i], userCard, Vector3.right * Random.Range(1, 5), userAttackPercent, 0f, false, false);
							}
							else
							{
								effectShots[i + enemyCards.Length].initAttack(enemyCards[i], userCard, Vector3.left * Random.Range(5, 12), userAttackPercent, 0f, false, false);
							}
						}
					}
				}
			}
        }
        else
        {
			// Waiting phase: every launched shot must report complete before the turn ends.
			bool completed = true;
            for (int i = 0; i < effectShots.Length; i++)
            {
				if (effectShots[i] != null && effectShots[i].complete != true)
                {
                    completed = false;
                }
            }
            if(completed)
            {
				Debug.Log("COMPLETED");
                effectShots = null;
				// Tutorial steps 0, 2 and 4 advance only here, after their guided attack finishes.
				// Step 4 also opens the closing message, whose OK sets messageClose for step 5.
				if (tutorialState == 0) 
				{
					tutorialState = tutorialState + 1;
					genericMessage.close ();
				}
				else if (tutorialState == 2)
				{
					tutorialState = tutorialState + 1;
					genericMessage.close ();
				}
				else if (tutorialState == 4)
				{
					tutorialState = tutorialState + 1;
					genericMessage.close ();
					genericMessage.init (tutorialText6, "OK", CloseMessageAction);
				}
                setState(s_idle);
            }
        }
    }

    /// <summary>
    /// Destroys every symbol and leaves the whole grid as holes.
    /// </summary>
    private void clearItems()
    {
		for (int i = 0; i < itemsArray.GetLength(0); i++)
        {
        	for (int j = 0; j < itemsArray.GetLength(1); j++)
            {
                if (itemsArray[i, j] != null)
                {
                    Destroy(itemsArray[i, j].gameObject);
                    itemsArray[i, j] = null;
                }
            }
        }
    }

    private void resetClones()
    {

    }

    #region Match3Logic
    /// <summary>
    /// Called when the finger lifts in the picked state. It restores both symbols' draw order, then
    /// swaps only if a valid neighbour was set; otherwise it drops the pick and goes idle.
    /// </summary>
    private void handleSwap()
    {
        origin.pushToNormal();
        if (swappee != null)
        {
          	swappee.pushToNormal();
        }

		if (allowSwap == true) 
		{
			setState (s_swapping);
		}
		else
		{
			origin = null;
			swappee = null;
			setState (s_idle);
		}
    }

    /// <summary>
    /// Casts a 3D ray up to 20 units, so only symbols with an enabled BoxCollider can be picked;
    /// EnableDisableSymbol, enableSelectThis and DisableBoard use this to block input. What a hit
    /// does depends on the state.
    /// </summary>
    private void checkedTouchCollision(Vector3 point)
    {
        Ray r = Camera.main.ScreenPointToRay(point);

        RaycastHit hit;
        if (Physics.Raycast(r, out hit, 20))
        {
        	if (hit.transform.GetComponent<ItemScript>() != null)
        	{
				if (gameState == s_idle || gameState == s_switch)
				{
					ItemScript tempObj = hit.transform.GetComponent<ItemScript>();
					origin = tempObj;
					originPos = hit.transform.position;
					origin.pushToFront();
					// After the move to gotItemOne, gameState is no longer s_switch, so only one
					// of these two transitions applies.
					if (gameState == s_idle) {
						setState(s_gotItemOne);
					}
					if (gameState == s_switch) {
						setState(s_switching);
					}
				}
				else if (gameState == s_gotItemOne)
        		{
					ItemScript tempObj = hit.transform.GetComponent<ItemScript>();

					int horOffset=0;
					int vertOffset=0;

	                horOffset= Mathf.Abs(tempObj.i - origin.i);
	                vertOffset= Mathf.Abs(tempObj.j - origin.j);

					// Accepts any cell one step away, diagonals included. From (2,2), the cell
					// (3,3) has offsets 1 and 1 and passes, while (4,2) has 2 and 0 and fails.
					// Moving on to a farther cell keeps the last accepted neighbour.
					if ((vertOffset == 1 && horOffset <= 1) || (vertOffset <= 1 && horOffset == 1))
					{
						if (tempObj != origin){
							if (tempObj != swappee){
								if (swappee != null){
									swappee.pushToNormal();
								}
								swappee= tempObj;
								swappee.pushToFront();
								swappeePos = hit.transform.position;
							}
							allowSwap = true;
						} 
					}
					else if (swappee != null && tempObj == origin)
					{
						swappee.pushToNormal();
						swappee = null;
						allowSwap = false;
					}

        		}
				else if (gameState == s_hammer)
				{
					// The tapped cell becomes the hammer target; BreakASymbol acts on it after a
					// short pause.
					itemToBreak = hit.transform.GetComponent<ItemScript>();
					StartCoroutine (BreakASymbol());
				}
				else if (gameState == s_bomb)
				{
					itemToBreak = hit.transform.GetComponent<ItemScript>();
					StartCoroutine (ClearSameSymbol ());
				}
				else if (gameState == s_switching)
				{
					// Remembers the second pick; the finger's release in Update starts
					// SwitchSymbol.
					itemToSwitch = hit.transform.GetComponent<ItemScript>();
				}

        	}
        }
    }

    /// <summary>
    /// Moves both symbols toward each other's stored start by speedTime, which Update sets to 6
    /// times deltaTime each frame.
    /// </summary>
    private void swapItems()
    {
        int speed = 6;
        speedTime+=Time.deltaTime * speed;

        origin.GetComponent<Transform>().transform.position = Vector3.MoveTowards(origin.GetComponent<Transform>().transform.position, swappeePos, speedTime);
        swappee.GetComponent<Transform>().transform.position = Vector3.MoveTowards(swappee.GetComponent<Transform>().transform.position, originPos, speedTime);
    }

    /// <summary>
    /// Shuffles over successive frames. Phase 0 pairs every cell with a random other cell and swaps
    /// their indices and array slots. Phase 1 slides each symbol to the world position of its new
    /// cell. Phase 2 clears the bookkeeping and returns to idle without a match check; the board is
    /// next checked after a swap.
    /// </summary>
    private void ShuffleBoard()
    {
        if (subState == 0)
        {
            string originalBoardPos = string.Empty; 
            powerUpButton.interactable = false;
            for (int i = 0; i < itemsArray.GetLength(0); i++)
            {
                for (int j = 0; j < itemsArray.GetLength(1); j++)
                {
                    items.Add(itemsArray[i, j]);
                }
            }

            int origIntSum = 0;
            originalBoardPos = string.Empty;
            foreach (ItemScript item in items)
            {
                originalBoardPos = originalBoardPos + " [" + item.i + " " + item.j + "] ";
                origIntSum += item.type;
            }

            int currentPos = -1;

            // 36 is the cell count of the 6 by 6 board; only the list's count is used later.
            for (int i = 0; i < 36; i++)
            {
                itemsPositions.Add(Vector3.zero);
            }

            for (int i = 0; i < itemsArray.GetLength(0); i++)
            {
                for (int j = 0; j < itemsArray.GetLength(1); j++)
                {
                    // A cell whose symbol already moved as someone's partner has left the items
                    // list and is skipped, so each symbol is swapped exactly once and the 36 form
                    // 18 pairs.
                    if (items.Contains(itemsArray[i,j]))
                    {
                        items.Remove(itemsArray[i, j]);
                        currentPos++;
                        int item2Random = UnityEngine.Random.Range(0, items.Count);
                        ItemScript item2 = items[item2Random];
                        int oldi = item2.i;
                        int oldj = item2.j;
                        items.Remove(item2);

                        ItemScript item = itemsArray[i, j];
                        ItemScript itemSwitch = itemsArray[oldi, oldj];
                        string keyItem = i.ToString() + j.ToString();
                        string keyItemSwitch = oldi.ToString() + oldj.ToString();

                        itemsPositions[item2Random] = item.transform.position;
                        itemsPositions[currentPos] = itemSwitch.transform.position;

                        // pos stores each cell's fixed world location before the swap; phase 1
                        // moves whatever now occupies that cell to it.
                        pos.Add(keyItem, item.transform.position);
                        pos.Add(keyItemSwitch, itemSwitch.transform.position);

                        int tempI = itemsArray[i, j].i;
                        int tempJ = itemsArray[i, j].j;

                        item.i = itemSwitch.i;
                        item.j = itemSwitch.j;
                        itemSwitch.i = tempI;
                        itemSwitch.j = tempJ;
                        itemsArray[item.i, item.j] = item;
                        itemsArray[itemSwitch.i, itemSwitch.j] = itemSwitch;
                    }
                }
            }

            subState++;
        }
        else if (subState == 1) {
            int count = -1;
            int doneCount = 0;
            for (int i = 0; i < itemsArray.GetLength(0); i++)
            {
                for (int j = 0; j < itemsArray.GetLength(1); j++)
                {
                    string key = i.ToString() + j.ToString();
                    count += 1;
                    itemsArray[i, j].transform.position = Vector3.MoveTowards(itemsArray[i, j].transform.position, pos[key], 5 * Time.deltaTime);
                    if (itemsArray[i, j].transform.position == pos[key])
                    {
                        doneCount = doneCount + 1;
                    }
                }
            }
            // Finishes when all 36 cells report an exact arrival; MoveTowards lands exactly on its
            // target, so the equality test is met.
            if (doneCount >= itemsPositions.Count)
            {
                subState++;
                Debug.Log("Done");
            }
        }
        else if (subState == 2) {
            powerUpButton.interactable = true;
            itemsPositions = new List<Vector3>();
            items = new List<ItemScript>();
            pos = new Dictionary<string, Vector3>();
            subState = 0;
            setState(s_idle);
        }
    }

	/// <summary>
	/// Hammer. After the shake stops and a 0.2 s pause, it destroys the targeted cell, clears the
	/// turn's damage record and goes through waiting and refill like a match. justHammered makes
	/// the following check return to idle if nothing else matches.
	/// </summary>
	IEnumerator BreakASymbol()
	{
		StopTheBoard ();
		yield return new WaitForSeconds(.2f);

        if (itemToBreak != null)
        {
            GameObject gameObj = (GameObject)Instantiate(Resources.Load("Prefabs/explosion"));
            ParticleSortingFix particleSortingFix = gameObj.GetComponent<ParticleSortingFix>();
            particleSortingFix.activate(itemsArray[itemToBreak.i, itemToBreak.j].transform.position);
            AudioSource.PlayClipAtPoint(a_match4, transform.position, soundVolume);

            Debug.Log("Breaking [" + itemToBreak.i + " " + itemToBreak.j + "]");
            Destroy(itemsArray[itemToBreak.i, itemToBreak.j].gameObject);
            itemsArray[itemToBreak.i, itemToBreak.j] = null;  
        }
        attackedTypes = new float[Values.symbolNames.Length];
        attackedComboTypes = new float[Values.symbolNames.Length];
        itemToBreak = null;
        timer = 0.5f;
        justHammered = true;
        isShaking = false;
        instructionText.gameObject.SetActive(false);
        setState(s_waiting);
	}

	/// <summary>
	/// Starts the Shake coroutine of every present symbol.
	/// </summary>
	private void ShakeTheBoard()
	{
        for (int i = 0; i < itemsArray.GetLength(0); i++)
        {
            for (int j = 0; j < itemsArray.GetLength(1); j++)
            {
                if (itemsArray[i, j] != null)
                {
                    StartCoroutine(itemsArray[i, j].Shake());
                }
            }
        }
	}

    /// <summary>
    /// Run before a break or switch power-up resolves; it clears the shared canShake flag.
    /// </summary>
    public void StopTheBoard()
    {
        canShake = false;
        for (int i = 0; i < itemsArray.GetLength(0); i++)
        {
            for (int j = 0; j < itemsArray.GetLength(1); j++)
            {
                if (itemsArray[i, j] != null)
                {
                    StopCoroutine(itemsArray[i, j].Shake());
                }
            }
        }
    }

    /// <summary>
    /// Bomb. It removes every cell whose type equals the tapped symbol's, then follows the same
    /// reset, wait and refill path as the hammer, with justBombed set.
    /// </summary>
    IEnumerator ClearSameSymbol()
    {
        StopTheBoard();
        yield return new WaitForSeconds(.2f);

        if (itemToBreak != null)
        {
            for (int i = 0; i < itemsArray.GetLength(0); i++)
            {
                for (int j = 0; j < itemsArray.GetLength(1); j++)
                {
                    if (itemsArray[i, j].type == itemToBreak.type)
                    {
                        GameObject gameObj = (GameObject)Instantiate(Resources.Load("Prefabs/explosion"));
                        ParticleSortingFix particleSortingFix = gameObj.GetComponent<ParticleSortingFix>();
                        AudioSource.PlayClipAtPoint(a_match4, transform.position, soundVolume);
                        particleSortingFix.activate(itemsArray[i, j].transform.position);

                        Debug.Log("Breaking [" + i + " " + j + "]");
                        Destroy(itemsArray[i, j].gameObject);
                        itemsArray[i, j] = null;
                    }
                }
            }
        }
        attackedTypes = new float[Values.symbolNames.Length];
        attackedComboTypes = new float[Values.symbolNames.Length];
        itemToBreak = null;
        timer = 0.5f;
        isShaking = false;
        justBombed = true;
        instructionText.gameObject.SetActive(false);
        setState(s_waiting);
    }

    /// <summary>
    /// Completes the switch power-up. The second pick becomes swappee, with its target taken from
    /// symbolPos; the turn record is cleared; and the normal swapping state moves both symbols,
    /// after which the result is checked like any swap. origin and originPos come from the first
    /// tap.
    /// </summary>
    IEnumerator SwitchSymbol()
    {
        if (itemToSwitch != null && itemToSwitch != origin) {
            StopTheBoard();
            yield return new WaitForSeconds(.2f);

            swappee= itemToSwitch;
            string strPos= itemToSwitch.i.ToString() + itemToSwitch.j.ToString();
            Vector3 itemToSwitchPos = symbolPos[strPos];
            swappeePos = itemToSwitchPos;
            attackedTypes = new float[Values.symbolNames.Length];
            attackedComboTypes = new float[Values.symbolNames.Length];
            instructionText.text = "Choose A Symbol";
            instructionText.gameObject.SetActive(false);
            isShaking = false;

            timer = 0.5f;
            setState(s_swapping);
        }
        
    }

	/// <summary>
	/// Elite heal: calls Heal with 0.5 on the user, outside the turn flow and without changing
	/// gameState. The power-up buttons come back after 1 s.
	/// </summary>
	public void HealUser()
	{
		userCard.Heal(0.5f);
		GameObject particleObj = (GameObject)Instantiate(Resources.Load("Prefabs/particleHealth"));
		//Activate sound
		AudioSource.PlayClipAtPoint(a_heal, transform.position, soundVolume);
		Invoke ("EnablePUButton", 1f);
	}

	/// <summary>
	/// Elite damage: hits one living enemy chosen at random with Hit(1), shows a particle that is
	/// destroyed after 2 s, and brings the buttons back after 2 s.
	/// </summary>
	public void DamageEnemy()
	{
        //Choose a random card to remove hit amount
        CardObj cardToRemove=null;
        List<CardObj> enemyCardsAlive= new List<CardObj>();
        foreach (CardObj card in enemyCards)
        {
            if (card.health > 0)
            {
                enemyCardsAlive.Add(card);
            }
        }
        int randIndex = UnityEngine.Random.Range(0, enemyCardsAlive.Count);
        cardToRemove = enemyCardsAlive[randIndex];

		cardToRemove.Hit(1f);
		GameObject particleDeath=(GameObject) Instantiate(Resources.Load ("Prefabs/particleDeath"));
		particleDeath.transform.position = cardToRemove.transform.position;
        Destroy(particleDeath, 2f);
		Invoke ("EnablePUButton", 2F);
		//Activate sound
		AudioSource.PlayClipAtPoint(a_attacking, transform.position, soundVolume);
	}

    /// <summary>
    /// The power-up entry points share one pattern. If the player holds one, they record the daily
    /// quest, pause the hint timer, enable the symbols, hide the panel and buttons, spend one,
    /// update the counter, start the effect and log it; otherwise they open the store. Common
    /// power-ups are m3CommonPowerUps 0 shuffle, 1 hammer, 2 bomb and 3 switch; elite ones are
    /// m3ElitePowerUps 0 heal and 1 damage.
    /// </summary>
    public void UseShufflePowerUp()
    {
        if ( player.m3CommonPowerUps[0] > 0)
        {
            player.CheckAndUpdateDailyQuest(Values.dq_usePowerUps, 1);
            disableHintTimer();
            EnableDisableSymbol(true);
            if (powerUpPanel != null)
            {
                powerUpPanel.SetActive(false);
            }
            powerUp.EnableDisableAllButton(false);
            player.SubtractCommonPowerups(0, 1, Values.miniGameType.match3);
            powerUp.UpdatePowerUpQuantity(false, 0);
            setState(s_shuffle);

            Dictionary<string, object> analyticsParameters = new Dictionary<string, object>();
            analyticsParameters.Add("powerUpName", "shuffle");
            Util.LogEvents(Values.al_usedPowerUp, analyticsParameters);

            // TotalPowerUpUsed returns the stored running total, so the achievement is reported on
            // the tenth counted use.
            int totalPUsed = TotalPowerUpUsed();
            if (totalPUsed == 10) {
                GameCenterUtil.ReportAchievement(Values.ach_powerupAndroid, 100.0f);
            }
        } else {
            powerUp.OpenStoreMessage(false, "Shuffle");
        }
    }

	/// <summary>
	/// Enters s_hammer; Update starts the shake, and the next tap picks the target.
	/// </summary>
	public void UseHammerPowerUp()
	{
        if (player.m3CommonPowerUps[1] > 0) {
            player.CheckAndUpdateDailyQuest(Values.dq_usePowerUps, 1);
            disableHintTimer();
            EnableDisableSymbol(true);
            if (powerUpPanel != null) {
                powerUpPanel.SetActive(false);
            }
            powerUp.EnableDisableAllButton(false);
            player.SubtractCommonPowerups(1, 1, Values.miniGameType.match3);
            powerUp.UpdatePowerUpQuantity(false,1);
            setState(s_hammer);

            Dictionary<string, object> analyticsParameters = new Dictionary<string, object>();
            analyticsParameters.Add("powerUpName", "hammer");
            Util.LogEvents(Values.al_usedPowerUp, analyticsParameters);

            int totalPUsed = TotalPowerUpUsed();
            if (totalPUsed == 10) {
                GameCenterUtil.ReportAchievement (Values.ach_powerupAndroid, 100.0f);
            }
        } else {
            powerUp.OpenStoreMessage(false, "Hammer");
        }
	}

    /// <summary>
    /// Enters s_bomb; the next tap picks the type to clear.
    /// </summary>
    public void UseBombPowerUp()
    {
        if (player.m3CommonPowerUps[2] > 0)
        {
            player.CheckAndUpdateDailyQuest(Values.dq_usePowerUps, 1);
            disableHintTimer();
            EnableDisableSymbol(true);
            if (powerUpPanel != null)
            {
                powerUpPanel.SetActive(false);
            }
            powerUp.EnableDisableAllButton(false);
            player.SubtractCommonPowerups(2, 1, Values.miniGameType.match3);
            powerUp.UpdatePowerUpQuantity(false, 2);
            setState(s_bomb);

            Dictionary<string, object> analyticsParameters = new Dictionary<string, object>();
            analyticsParameters.Add("powerUpName", "bomb");
            Util.LogEvents(Values.al_usedPowerUp, analyticsParameters);

            int totalPUsed = TotalPowerUpUsed();
            if (totalPUsed == 10) {
                GameCenterUtil.ReportAchievement(Values.ach_powerupAndroid, 100.0f);
            }
        } else {
            powerUp.OpenStoreMessage(false, "Bomb");
        }
    }

    /// <summary>
    /// Enters s_switch; Update records positions, and two taps pick the pair.
    /// </summary>
    public void UseSwitchPowerUp()
    {
        if (player.m3CommonPowerUps[3] > 0)
        {
            player.CheckAndUpdateDailyQuest(Values.dq_usePowerUps, 1);
            disableHintTimer();
            EnableDisableSymbol(true);
            if (powerUpPanel != null)
            {
                powerUpPanel.SetActive(false);
            }
            powerUp.EnableDisableAllButton(false);
            player.SubtractCommonPowerups(3, 1, Values.miniGameType.match3);
            powerUp.UpdatePowerUpQuantity(false, 3);
            setState(s_switch);

            Dictionary<string, object> analyticsParameters = new Dictionary<string, object>();
            analyticsParameters.Add("powerUpName", "switch");
            Util.LogEvents(Values.al_usedPowerUp, analyticsParameters);

            int totalPUsed = TotalPowerUpUsed();
            if (totalPUsed == 10) {
                GameCenterUtil.ReportAchievement(Values.ach_powerupAndroid, 100.0f);
            }
        } else {
            powerUp.OpenStoreMessage(false, "Switch");
        }
    }

	/// <summary>
	/// Takes effect at once through HealUser, without a state change.
	/// </summary>
	public void UseHealPowerUp()
	{
        if (player.m3ElitePowerUps[0] > 0)
		{
            player.CheckAndUpdateDailyQuest(Values.dq_usePowerUps, 1);
            disableHintTimer();
            EnableDisableSymbol(true);
			if (powerUpPanel != null)
			{
				powerUpPanel.SetActive(false);
			}
			powerUp.EnableDisableAllButton(false);
            player.SubtractElitePowerups(0, 1, Values.miniGameType.match3);
			powerUp.UpdatePowerUpQuantity(true,0);
			HealUser();

            Dictionary<string, object> analyticsParameters = new Dictionary<string, object>();
            analyticsParameters.Add("powerUpName", "heal");
            Util.LogEvents(Values.al_usedPowerUp, analyticsParameters);

            int totalPUsed = TotalPowerUpUsed();
            if (totalPUsed == 10) {
                GameCenterUtil.ReportAchievement(Values.ach_powerupAndroid, 100.0f);
            }
		} else {
			powerUp.OpenStoreMessage(true, "Heal");
		}
	}

	/// <summary>
	/// Takes effect at once through DamageEnemy, without a state change.
	/// </summary>
	public void UseDamagePowerUp()
	{
        if (player.m3ElitePowerUps[1] > 0)
		{
            player.CheckAndUpdateDailyQuest(Values.dq_usePowerUps, 1);
            disableHintTimer();
			EnableDisableSymbol(true);
			if (powerUpPanel != null)
			{
				powerUpPanel.SetActive(false);
			}
			powerUp.EnableDisableAllButton(false);
            player.SubtractElitePowerups(1, 1, Values.miniGameType.match3);
			powerUp.UpdatePowerUpQuantity(true,1);
			DamageEnemy();

            Dictionary<string, object> analyticsParameters = new Dictionary<string, object>();
            analyticsParameters.Add("powerUpName", "damage");
            Util.LogEvents(Values.al_usedPowerUp, analyticsParameters);

			int totalPUsed = TotalPowerUpUsed();
			if (totalPUsed == 10) {
				GameCenterUtil.ReportAchievement (Values.ach_powerupAndroid, 100.0f);
			}
		} else {
			powerUp.OpenStoreMessage(true, "Damage");
		}
	}

	/// <summary>
	/// Toggles every present symbol's collider, which controls raycast picking, and shows backDrop
	/// while the symbols are disabled.
	/// </summary>
	public void EnableDisableSymbol(bool enable)
	{
		foreach (ItemScript s in itemsArray) {
			if (s != null)
				s.gameObject.GetComponent<BoxCollider>().enabled = enable;
		}

		if (enable == true) {
			backDrop.SetActive (false);
		} else {
			backDrop.SetActive (true);
		}
	}

    /// <summary>
    /// Returns to idle with shaking allowed again and the shake guard cleared.
    /// </summary>
    public void ResetBoardState()
    {
        canShake = true;
        isShaking = false;
		setState(s_idle);
    }
	/// <summary>
	/// Invoked after a delay by HealUser and DamageEnemy.
	/// </summary>
	private void EnablePUButton()
	{
		powerUp.EnableDisableAllButton (true);
	}

    /// <summary>
    /// Tutorial guide. It dims every cell to 30% alpha and disables its collider, then restores the
    /// two given cells if all four indices are non-negative; passing -1 leaves the whole board
    /// dimmed and untappable. colorRef is a copy of the struct made before the alpha change, so it
    /// stays opaque.
    /// </summary>
    private void enableSelectThis(int column1, int row1, int column2, int row2)
    {
        Color temp = new Color(1f, 1f, 1f, 1f);
        Color colorRef = temp;
        temp.a = .3f;
        for (int i = 0; i < itemsArray.GetLength(0); i++)
        {
            for (int j = 0; j < itemsArray.GetLength(1); j++)
            {
                itemsArray[i, j].gameObject.GetComponent<BoxCollider>().enabled = false;
                itemsArray[i, j].gameObject.GetComponent<SpriteRenderer>().color = temp;
            }
        }
        if (column1 >= 0 && row1 >= 0 && column2 >= 0 && row2 >= 0)
        {
            itemsArray[column1, row1].gameObject.GetComponent<BoxCollider>().enabled = true;
            itemsArray[column1, row1].gameObject.GetComponent<SpriteRenderer>().color = colorRef;
            itemsArray[column2, row2].gameObject.GetComponent<BoxCollider>().enabled = true;
            itemsArray[column2, row2].gameObject.GetComponent<SpriteRenderer>().color = colorRef;
        }
    }

    /// <summary>
    /// Sets every collider's enabled to the argument, so false blocks input and true allows it, and
    /// resets every cell to opaque white, undoing enableSelectThis's dimming. Every cell must be
    /// present.
    /// </summary>
    private void DisableBoard(bool disable)
    {
        Color temp = new Color(1f, 1f, 1f, 1f);
        for (int i = 0; i < itemsArray.GetLength(0); i++)
        {
            for (int j = 0; j < itemsArray.GetLength(1); j++)
            {
                itemsArray[i, j].gameObject.GetComponent<BoxCollider>().enabled = disable;
                itemsArray[i, j].gameObject.GetComponent<SpriteRenderer>().color = temp;
            }
        }
    }
	/// <summary>
	/// Animates the tutorial arrow from item1 to item2 at 2 units per second, pauses 0.2 s, jumps
	/// back and repeats until the arrow is deactivated. With pointLeft it sits 0.8 to the right of
	/// the cells; otherwise it sits 0.8 above them, rotated 90 degrees. It first waits for any
	/// previous run to finish.
	/// </summary>
	IEnumerator MoveArrow(ItemScript item1, ItemScript item2, bool pointLeft)
	{
		while (doneMovingArrow == false) {
			yield return null;
		}
		doneMovingArrow = false;
		Vector3 pos1 = item1.gameObject.transform.position;
		Vector3 pos2 = item2.gameObject.transform.position;

		arrow.SetActive (true);
		arrow.renderer.sortingLayerName = Util.sortingLayer5;

		Vector3 arrowPos1;
		Vector3 arrowPos2;
		if (pointLeft == true) {
			arrowPos1 = new Vector3(pos1.x + .8f, pos1.y, pos1.z);
			arrowPos2 = new Vector3(pos2.x + .8f, pos2.y, pos2.z);
		} else {
			arrowPos1 = new Vector3(pos1.x, pos1.y + .8f, pos1.z);
			arrowPos2 = new Vector3(pos2.x, pos2.y + .8f, pos2.z);
			arrow.transform.eulerAngles = new Vector3 (0f, 0f, 90f);
		}
		arrow.transform.position = arrowPos1;
		while (arrow.activeInHierarchy == true) {
			while (arrow.transform.position != arrowPos2) {
				arrow.transform.position = Vector3.MoveTowards (arrow.transform.position, arrowPos2, 2f * Time.deltaTime);
				yield return null;
			}
			yield return new WaitForSeconds (.2f);
			arrow.transform.position = arrowPos1;
		}
		doneMovingArrow = true;
	}

	/// <summary>
	/// Rewrites testArray so the three guided swaps create the intended matches. It first gives a
	/// new random type to any enemy sharing the user's symbol, drawn from the types outside the
	/// user's and the second enemy's, and updates its sprite. It then picks newRandoms, a type held
	/// by no card, as the neutral symbol. It must run after the enemy cards exist and before the
	/// cells are built.
	/// </summary>
	private void modifyTutorialBoard(int userSymbol)
	{
		List<int> randomList= new List<int> {0,1,2,3,4,5};
		if (randomList.Contains (enemyCards [1].symbolType) == true) {
			randomList.Remove(enemyCards[1].symbolType);
		}

		if (randomList.Contains (userSymbol) == true) {
			randomList.Remove (userSymbol);
		}

		//modify enemy index 0


		int randomNum = 0;
		int randomNumTwo = 0;
		if (enemyCards [0].symbolType == userSymbol) {
			randomNum = (int)randomList [Random.Range (0, randomList.Count)];
			enemyCards [0].symbolType = randomNum;
			enemyCards [0].symbol.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite> ("Sprites/Match3Symbols/i_"+Values.symbolNames[randomNum]);
		}
		if (enemyCards [1].symbolType == userSymbol) {
			randomNumTwo = (int)randomList [Random.Range (0, randomList.Count)];
			enemyCards [1].symbolType = randomNumTwo;
			enemyCards [1].symbol.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite> ("Sprites/Match3Symbols/i_"+Values.symbolNames[randomNumTwo]);
		}

		if (randomList.Contains (enemyCards [1].symbolType) == true) {
			randomList.Remove(enemyCards[1].symbolType);
		}

		if (randomList.Contains (enemyCards [0].symbolType) == true) {
			randomList.Remove(enemyCards[0].symbolType);
		}

		int newRandoms = (int)randomList [Random.Range (0, randomList.Count)];

		// Cells for step 0's row (0..2, 0), step 2's column (0, 3..5) and step 4's column (5,
		// 3..5), plus their swap partners.
		testArray [0, 0] = newRandoms;
		testArray [0, 1] = userSymbol;
		testArray [0, 2] = enemyCards [1].symbolType;
		testArray [1, 0] = newRandoms;
		testArray [2, 1] = newRandoms;
		testArray [1, 1] = enemyCards [1].symbolType;
		testArray [2, 0] = userSymbol;
		testArray [0, 5] = enemyCards [0].symbolType;
		testArray [0, 4] = enemyCards [0].symbolType;
		testArray [1, 2] = enemyCards [0].symbolType;
		testArray [0, 3] = newRandoms;
		testArray [5, 2] = newRandoms;
		testArray [5, 3] = userSymbol;
		testArray [5, 4] = userSymbol;
		testArray [4, 5] = userSymbol;
		testArray [5, 5] = newRandoms;
	}

	/// <summary>
	/// Points familyArrow at a card's symbol and starts the symbol's pulse. The arrow becomes a
	/// child of the card so it follows it. pointLeft mirrors it beside the symbol; otherwise it is
	/// tilted 45 degrees at a fixed offset.
	/// </summary>
	private void showFamilyArrow(CardObj enemyCard, bool pointLeft)
	{
		StopCoroutine ("AnimateSymbol");
		Vector3 pos;
		familyArrow.SetActive (true);
		familyArrow.transform.SetParent (enemyCard.gameObject.transform);
		familyArrow.renderer.sortingLayerName = Util.sortingLayer5;

		pos = enemyCard.gameObject.transform.Find("symbol").transform.localPosition;

		StartCoroutine (AnimateSymbol (enemyCard.symbol.gameObject));

		if (pointLeft == true) {

			familyArrow.transform.localScale = new Vector3 (-1f, 1f, 1f);
			familyArrow.transform.eulerAngles = new Vector3 (0f, 0f, 0f);
			familyArrow.transform.localPosition = new Vector3 (pos.x + 1.3f, pos.y, pos.z);
		} else {
			familyArrow.transform.eulerAngles = new Vector3 (0f, 0f, 45f);
			familyArrow.transform.localPosition = new Vector3 (.24f, -2.74f, pos.z);
		}
	}

	/// <summary>
	/// OK callback for tutorial messages; Update's tutorial steps react to the flag.
	/// </summary>
	private void CloseMessageAction()
	{
		messageClose = true;
	}

	/// <summary>
	/// Pulses obj between scale 1 and 1.5 at 2 units per second. The loops stop when something else
	/// sets the scale to 0.813 or below, as tutorial steps 3 and 5 do; the last line then fixes it
	/// at 0.813.
	/// </summary>
	IEnumerator AnimateSymbol(GameObject obj)
	{
		canPop = true;
		Vector3 orgScale = new Vector3 (1f, 1f, 1f);
		Vector3 newScale = new Vector3 (1.5f, 1.5f, 1.5f);
		obj.transform.localScale = new Vector3 (1f, 1f, 1f);
		while (obj.transform.localScale.x > 0.9f) 
		{
			while (obj.transform.localScale.x < newScale.x && obj.transform.localScale.x > 0.813f) 
			{
				obj.transform.localScale = Vector3.MoveTowards (obj.transform.localScale, newScale, 2f * Time.deltaTime);
				yield return null;
			}

			while (obj.transform.localScale.x > orgScale.x  && obj.transform.localScale.x > 0.813f) 
			{
				obj.transform.localScale = Vector3.MoveTowards (obj.transform.localScale, orgScale, 2f * Time.deltaTime);
				yield return null;
			}
		}

		obj.transform.localScale = new Vector3 (0.813f, 0.813f, 0.813f);
	}

    /// <summary>
    /// Arms the idle hint: the countdown restarts from timer, and the hint may show once more.
    /// </summary>
    private void activatePowerUpHint(float timer = 0)
    {
        isIdling = true;
        idlingTimer = timer;
        showHint = true;
    }

    /// <summary>
    /// Opens the hint dialog if one is assigned and starts flashing the power-up background.
    /// </summary>
    private void showPowerUpHint()
    {
        if (powerUpHintDialog)
        {
            StartCoroutine(OpenHintDialog());
        }
        StartCoroutine(FlashPowerUpBackground());
    }

    /// <summary>
    /// Closes the hint only after it has fully opened; a touch during the opening animation leaves
    /// it open.
    /// </summary>
    private void closePowerUpHint()
    {
        if (isDialogOpen && powerUpHintDialog)
        {
            powerUpHintDialog.SetActive(false);
            isDialogOpen = false;
        }
    }

    /// <summary>
    /// Grows the dialog from 0.2 to full scale at 5 per second, about 0.16 s, and only then marks
    /// it open.
    /// </summary>
    private IEnumerator OpenHintDialog()
    {
        powerUpHintDialog.SetActive(true);
        powerUpHintDialog.transform.localScale = new Vector3(.2f, .2f, .2f);//Squeeze up fast
        while (powerUpHintDialog.transform.localScale.x != 1)
        {
            powerUpHintDialog.transform.localScale = Vector3.MoveTowards(powerUpHintDialog.transform.localScale, new Vector3(1f, 1f, 1f), 5 * Time.deltaTime);
            yield return null;
        }
        isDialogOpen = true;
    }

    /// <summary>
    /// While the hint dialog is active, it ramps every image's alpha by 0.01 per frame from the
    /// original up to 1 and back down, then restores the original alpha. It needs at least one
    /// image gathered by initGame.
    /// </summary>
    private IEnumerator FlashPowerUpBackground()
    {
        float orgAlpha = powerUpBGImages[0].color.a;

        float curAlpha = orgAlpha;
        while (powerUpHintDialog.activeInHierarchy)
        {
            while (powerUpBGImages[0].color.a < 1)
            {
                foreach (Image temp in powerUpBGImages)
                {
                    temp.color = new Color(1f, 1f, 1f, curAlpha);
                }
                curAlpha += .01f;
                yield return null;
            }
            while (powerUpBGImages[0].color.a > orgAlpha)
            {
                foreach (Image temp in powerUpBGImages)
                {
                    temp.color = new Color(1f, 1f, 1f, curAlpha);
                }
                curAlpha -= .01f;
                yield return null;
            }
        }
        foreach (Image temp in powerUpBGImages)
        {
            temp.color = new Color(1f, 1f, 1f, orgAlpha);
        }
    }

	/// <summary>
	/// Counts power-up uses in PlayerPrefs. The first call ever stores 1 but returns 0; each later
	/// call increments the total and returns it, so the tenth call returns 10.
	/// </summary>
	public static int TotalPowerUpUsed()
	{
		int powerUpCount = 0;
		if (PlayerPrefs.HasKey (Values.powerUpCount) == false) 
		{
			PlayerPrefs.SetInt (Values.powerUpCount, 1);
		} else 
		{
			powerUpCount = PlayerPrefs.GetInt (Values.powerUpCount);
			powerUpCount = powerUpCount + 1;
			PlayerPrefs.SetInt (Values.powerUpCount, powerUpCount);
		}
		return powerUpCount;
	}

    /// <summary>
    /// Restarts the 60 s hint pause on each power-up use: CancelInvoke drops any pending re-enable,
    /// so the pause counts from the latest use.
    /// </summary>
    private void disableHintTimer()
    {
        canStartHintTimer = false;
        CancelInvoke("ReEnableHintTimer");
        Invoke("ReEnableHintTimer", timeAfterPowerUpUsed);
    }

    private void ReEnableHintTimer()
    {
        canStartHintTimer = true;
    }

    /// <summary>
    /// Replaces an existing entry of the same type by removing it and appending the new one, so the
    /// list holds at most one entry per type, with the newest last.
    /// </summary>
    private void AddToMatchParticlesList(int type, Vector3 pos)
    {
        bool alreadyAdded=false;
        int index = 0;
        foreach (MatchParticles mp in mPList)
        {
            if (mp.type == type)
            {
                alreadyAdded = true;
                break;
            }
           index++;
        }

        if (alreadyAdded)
        {
            mPList.RemoveAt(index);
        }
        
        //Add it
        MatchParticles matchPart = new MatchParticles();
        matchPart.type=type;
        matchPart.pos = pos;
        mPList.Add(matchPart);
    }

    /// <summary>
    /// Spawns a match effect flying to the card only when the matched type is the card's symbol and
    /// the card is not marked healthDeath.
    /// </summary>
    private void shootTheSymbol(int type, Vector3 pos, CardObj card, int attackType)
    {
        if (type == attackType && !card.healthDeath)
        {
            GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/matchEffect"));
            obj.transform.position = pos;
            SymbolParticles heal = obj.GetComponent<SymbolParticles>();
            StartCoroutine(heal.Init(type, card));
        }
    }

    /// <summary>
    /// Eases a card's symbol back to orgSymbolScale at 3 units per second.
    /// </summary>
    private IEnumerator ScaleSymbolDown(CardObj card)
    {
        while (card.symbol.transform.localScale.x != orgSymbolScale.x) {
            card.symbol.transform.localScale = Vector3.MoveTowards(card.symbol.transform.localScale, orgSymbolScale, 3 * Time.deltaTime);
            yield return null;
        }
    }

    public void ShowReplayTutConfirmation() {

    }

    /// <summary>
    /// Declines the tutorial replay: it removes the dialog, restores the back button, re-enables
    /// the symbols and clears the replay flag.
    /// </summary>
    public void OnNoPressed()
    {
        if (dialogObj != null) {
            Destroy(dialogObj);
        }
        Util.ResetPhysicalBackButton();

        EnableDisableSymbol(true);
        PlayerPrefs.SetInt("secondMatch3", 0);
    }

    /// <summary>
    /// Accepts the replay. It resets the player's season, episode, location and sub-location
    /// indices to the values below, sets the static canReplayTut that survives the reload, and
    /// reloads the match-3 scene, where initGame starts the tutorial as a replay with no rewards.
    /// </summary>
    public void OnYesPressed()
    {
        srvr.my_player.seasonIdx = 1;
        srvr.my_player.episodeIdx = 0;
        srvr.my_player.locationIdx = 0;
        srvr.my_player.subLocationIdx = 0;
        canReplayTut = true;
        Util.loadScene(Values.scenes[Values.scn_match3]);
        PlayerPrefs.SetInt("secondMatch3", 0);
    }

    /// <summary>
    /// Invoked 0.8 s after initGame outside the tutorial. justStarted lets an opening board without
    /// matches go idle without an enemy attack.
    /// </summary>
    private void SetStateToCheckMatch() {
        justStarted = true;
        this.setState(s_checkMatch);
    }

    /// <summary>
    /// Forces a win: sets user health to 200 and every enemy to 0, then evaluates the result at
    /// once.
    /// </summary>
    public void Cheat()
    {
        userCard.health = 200;
        for (int i = 0; i < enemyCards.Length; i++)
        {
            enemyCards[i].health = 0;
        }
        this.checkGameStatus();
    }
    #endregion
}
