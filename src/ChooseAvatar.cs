/*
 * Runs the new-player onboarding screen: the login panel fade-in, starter avatar choice, name
 * entry, avatar registration and the reveal of the first reward card pack. Update polls ServerData
 * every frame and moves through one-shot stages, each guarded by a flag it clears or sets so the
 * stage runs once. Image loading is chained through coroutines that wait on the shared
 * Values.totalImageLoaded counter, with runNextCardLoad switching between a first and a second
 * batch. The static validName and invalidName flags, which this class only reads and clears,
 * decide after a name check whether the chosen card is registered or the name prompt returns.
 * Registration moves owned cards into the deck, saves the player and starts the reward animation,
 * and the claim button leaves for the home scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;


public class ChooseAvatar : MonoBehaviour
{
    /// <summary>
    /// Object IDs of starting-character metadata, in metadata iteration order; index i lines up
    /// with cardImages[i].
    /// </summary>
    [SerializeField]
    List<string> cardIds = new List<string>();
    [SerializeField]
    List<Button> cardButtons = new List<Button>();
    [SerializeField]
    List<Image> cardImages = new List<Image>();
    [SerializeField]
    private ServerData srvr;
    [SerializeField]
    public GameObject avatarSelectObject, cardsPanelObject, registerObject;
    [SerializeField]
    public Image cardImage;
    [SerializeField]
    public Text flavorText;
    [SerializeField]
    public Text cardNameText;
    [SerializeField]
    public Image cardSymbolSprite;
    [SerializeField]
    public GameObject nameObject;
    [SerializeField]
    public InputField nameInputField;
    [SerializeField]
    public Button nameYesButton;
    [SerializeField]
    public GameObject nameTakenObject;
    /// <summary>
    /// Meta IDs of the player's owned cards, appended in the readiness stage and again during
    /// registration; LoadRewardCardImages reads it by index.
    /// </summary>
    [SerializeField]
    private List<string> starterCardIds = new List<string>();
    [SerializeField]
    private bool firstTimeLoad = false;
    [SerializeField]
    private bool isReady = false;
    [SerializeField]
    private bool cardsLoaded = false;
    [SerializeField]
    private bool registerAvatar = false;
    [SerializeField]
    private float baseRatio = 1.33f;
    [SerializeField]
    private float baseLoadingScale = 1.25f;
    /// <summary>
    /// Read and cleared by Update; suggestedName holds the name being proposed, filled from the
    /// input field, Facebook or the stored username.
    /// </summary>
    public static bool invalidName = false;
    public static bool validName = false;
    public static string suggestedName;
    private CardData registeredCard;
    private string selectedCardId;
    public LoadingScript loadScreen;
    /// <summary>
    /// Number of loaded images each ready coroutine waits for before moving on.
    /// </summary>
    [SerializeField]
    private int cardCount = 4;
    public GameObject openingLoginObject;
    public GameObject[] facebookButtons;
    public GameObject facebookLoggedIn;
    private bool isLoggedIn = false;

    /// <summary>
    /// totalCards counts initialised reward cards and doubles as the next free slot in rewardCards;
    /// cardsFlipped counts ChangeRevealButton calls.
    /// </summary>
    private int totalCards = 0, cardsFlipped = 0;
    private bool isClaimButton = false;
    public Text claimButtonText;
    public Store_Card[] rewardCards;
    public GameObject rewardsFacebookButton;
    private bool isCardAnimationFinished = false;

    private GameSound sounds;


    public GenericMsgScr tutorialMsg;

    public GameObject loadWindow;

    public GameObject loginPanel;
    public Image loginPanelBackgroundImage;
    public Text chooseAvatarText;
    public static bool chooseAvatarReady = false;
    public Image rewardFrameImg;
    /// <summary>
    /// False before the first batch of a loading pair and true before the second; each ready
    /// coroutine flips it to pick its branch.
    /// </summary>
    private bool runNextCardLoad = false;

    public Image loggedInImage, loggedInImageFrame;

    public GameObject rewardText;

    void Start()
    {
        // Always replaced by the singleton, whatever the inspector held.
        srvr = ServerData.Instance;
        // Reset total images downloaded
        Values.totalImageLoaded = 0;

        loadWindow.SetActive(false);
        registerObject.SetActive(false);
        openingLoginObject.SetActive(true);

        // Hide reward card image frame
        rewardFrameImg.gameObject.SetActive(false);
        // Show login pannel background image
        loginPanelBackgroundImage.gameObject.SetActive(true);

        // listens for change in text field and sends it to the VerifyNameEntry function
        nameInputField.onValueChange.AddListener(delegate { VerifyNameEntry(nameInputField.text); });

        // A player already valid skips the login panel; the loading window stays up until Update's
        // readiness stage fades the avatars in.
        if (srvr.my_player.isValid)
        {
            openingLoginObject.SetActive(false);
            loadWindow.SetActive(true);
        }
        else
        {


            // Wider screens shrink the horizontal scale, clamped at 1: at 4:3 the ratio 1.333
            // gives about 1.25, while at 16:9 1.778 gives 1.25 - 0.267 = 0.983, raised to 1.
            float ratio = ((float)Screen.width) / ((float)Screen.height);
            float scale = baseLoadingScale - ((ratio - baseRatio) / .1f * .06f);
            if (scale < 1) scale = 1;
            openingLoginObject.GetComponent<RectTransform>().localScale = new Vector3(scale, 1f, 1f);

            foreach (Image img in loginPanel.GetComponentsInChildren<Image>())
            {
                StartCoroutine(FadeCardsIn(img));

            }

            foreach (Text text in loginPanel.GetComponentsInChildren<Text>())
            {
                // Button labels fade in as black; other texts keep their own color.
                if (!text.gameObject.GetComponentInParent<Button>())
                {
					StartCoroutine(FadeInLoginWindowText(text, text.color));
                }
                else
                {
					StartCoroutine(FadeInBlackText(text));
                }

            }


        }

        // sounds may stay null, which is why every sound call checks it first.
        if (GameObject.Find("soundObj") != null)
        {
            sounds = GameObject.Find("soundObj").GetComponent<GameSound>();
        }
    }


    void Update()
    {
        // Runs once per login thanks to isLoggedIn, and waits until the profile picture sprite
        // exists so the image is never set to null.
        if (srvr.my_player.fb_loggedIn && isLoggedIn == false && srvr.my_player.fb_ProfilePictureSprite != null)
        {
            Debug.Log("ENTERING CHOOSE AVATAR");
            openingLoginObject.SetActive(false);
            foreach (GameObject button in facebookButtons)
            {
                button.gameObject.SetActive(false);
            }

            facebookLoggedIn.SetActive(true);

            string welcomeText = "Welcome " + srvr.my_player.fb_firstName;

            facebookLoggedIn.GetComponentInChildren<Text>().text = welcomeText;

            loggedInImage.overrideSprite = srvr.my_player.fb_ProfilePictureSprite;
            loggedInImage.color = Color.white;
            loggedInImageFrame.color = Color.white;

            isLoggedIn = true;
        }


        // One-shot setup once metadata and startup data are loaded: gathers Card-tagged images and
        // buttons, enables login buttons and records starting-character IDs.
        if (isReady == false && srvr.metaDataloaded && srvr.allStartupDataLoaded)
        {
            loadWindow.SetActive(true);
            Debug.Log("SHOWING AVATAR LIST");
            isReady = true;
            foreach (Transform child in cardsPanelObject.transform)
            {
                if (child.tag == "Card")
                    cardImages.Add(child.GetComponent<Image>());
            }
            foreach (Button btn in cardsPanelObject.GetComponentsInChildren<Button>())
            {
                cardButtons.Add(btn);
            }
            foreach (KeyValuePair<string, CardData> card in srvr.my_player.myCards.Cards)
                starterCardIds.Add(card.Value.cardMetaId);
            foreach (Button btn in openingLoginObject.GetComponentsInChildren<Button>())
            {
                btn.interactable = true;
            }

            int count = 0;
            foreach (KeyValuePair<string, CardMeta> meta in srvr.cardsMetaList)
            {
                // count is capped at cardImages.Count, so starting characters beyond the available
                // images are ignored.
                if ((meta.Value as CardMeta).isStartingCharacter && count < cardImages.Count)
                {
                    cardIds.Add((meta.Value as CardMeta).objectID);
                    cardImages[count].name = (meta.Value as CardMeta).objectID;
                    count++;
                }
            }
            // First half only: with 6 IDs this loads indices 0 to 2, and AvatarCardImagesReady
            // then loads from cardButtons.Count / 2 to cardButtons.Count.
            GetAvatarCards(cardIds.Count / 2, 0);
        }

        // Set by AvatarCardImagesReady once the second avatar batch is requested; fades in the
        // background, heading and cards once.
        if (firstTimeLoad)
        {
            loadWindow.SetActive(false);
            firstTimeLoad = false;

            StartCoroutine(FadeCardsIn(loginPanelBackgroundImage));
            StartCoroutine(FadeInLoginWindowText(chooseAvatarText, new Color(1f, 0f, 0f)));
            foreach (Image card in cardImages)
            {
                StartCoroutine(FadeCardsIn(card));
            }

            // If player skips pvp tutorial, set state to pvpAttacked
            if (srvr.my_player.pvpTutFirst)
            {
                srvr.my_player.setTutorialState(srvr.my_player.t_pvpAttacked);
            }
            else
            {
                srvr.my_player.questTutDone = false;
            }
        }
        // After a name passes, the selected card is created for the player; registration below
        // waits until both player and card report valid.
        if (validName)
        {
            loadWindow.SetActive(true);
            validName = false;
            registerAvatar = true;
            registeredCard = srvr.my_player.initPlayerCardToDeck(srvr.cardsMetaList[selectedCardId]);
        }

        // registerAvatar is cleared first, so this block runs in a single frame only.
        if (registerAvatar && srvr.my_player.isValid && registeredCard.isValid)
        {
            registerAvatar = false;
            srvr.my_player.avatarCardID = registeredCard.cardDataObjectId;
            srvr.my_player.avatarCardMetaID = registeredCard.cardMetaId;
            srvr.my_player.username = suggestedName;

            // Get rid of chat username because we have a new username
            if (ServerData.Instance.chatConnected)
            {
                ServerData.Instance.canDisconnectChat = true;
                ServerData.Instance.chatClient.Disconnect();
            }

            Dictionary<string, object> theseParams = new Dictionary<string, object>();
            theseParams.Add("avatarCardId", registeredCard.cardMetaId);
            Util.LogEvents(Values.al_avatarInitial, theseParams);

            if (Values.amplitudeOn)
            {
                string amplitudeUserType = string.Empty;
                if (srvr.my_player.pvpTutFirst)
                {
                    amplitudeUserType = "PVP First";
                }
                else
                {
                    amplitudeUserType = "Match3 First";
                }

                Amplitude.Instance.setUserId(srvr.my_player.playerObjectId);

                Dictionary<string, object> userProperties = new Dictionary<string, object>();
                userProperties.Add("BetaUser", "realUser");
                userProperties.Add("TutorialFlow", amplitudeUserType);

                Amplitude.Instance.setUserProperties(userProperties);
            }

            //Add first avatar card to deck then get the rest
            srvr.my_player.myCards.Cards.Remove(registeredCard.cardDataObjectId);

            // The avatar card was removed just above, so it is neither appended to starterCardIds
            // nor added to the deck here; InitCardPackRewards gives it its own reward slot.
            foreach (KeyValuePair<string, CardData> card in srvr.my_player.myCards.Cards)
            {
                starterCardIds.Add(card.Value.cardMetaId);
                card.Value.inDeck = true;

                srvr.my_player.myDeck.addCard(card.Value);

                card.Value.saveToServerObject(srvr.my_player.myDeck);
            }

            // myCards is emptied after the transfer, and newCards is rebuilt from the whole deck.
            srvr.my_player.myCards.Clear();

            srvr.my_player.newCards.Clear();

            foreach (KeyValuePair<string, CardData> card in srvr.my_player.myDeck.Cards)
            {
                srvr.my_player.newCards.Add(card.Value);
            }

            srvr.my_player.username = suggestedName;
            srvr.my_player.canonName = suggestedName;
            srvr.my_player.savePlayer();

            srvr.pvpServerData.CreateFriendsList();
            InitCardPackRewards();
        }

        // A rejected name puts suggestedName back in the field, shows the taken notice and drops
        // the loading window.
        if (invalidName && srvr.my_player.isValid)
        {
            invalidName = false;
            nameInputField.text = suggestedName;
            nameTakenObject.SetActive(true);
            loadWindow.SetActive(false);
        }

        // Reward buttons are re-enabled only after FlipCards has finished and the claim state is
        // reached.
        if (isClaimButton && isCardAnimationFinished && srvr.my_player.isValid)
        {
            isClaimButton = false;
            isCardAnimationFinished = false;

            for (int i = 0; i < rewardCards.Length; i++)
            {
                rewardCards[i].GetComponent<Button>().interactable = true;
            }
        }

        // Set by OnAvatarButtonYes; hides the loading window once the player is valid.
        if (newPlayerReady && srvr.my_player.isValid)
        {
            newPlayerReady = false;
            loadWindow.SetActive(false);
        }
    }

    public static bool doneSelectingName = false;

    /// <summary>
    /// When cardsFlipped reaches totalCards the button turns into a claim button: with totalCards
    /// 5, the fifth call switches it.
    /// </summary>
    public void ChangeRevealButton()
    {
        cardsFlipped++;

        if (cardsFlipped >= totalCards)
        {
            isClaimButton = true;
            claimButtonText.text = "claim";
        }
    }

    /// <summary>
    /// Sets the tutorial state as in the firstTimeLoad stage, saves, loads the home scene and logs
    /// the tutorial end.
    /// </summary>
    public void OnButtonPressClaim()
    {
        if (sounds)
        {
            sounds.PlayButtonSound();
        }


        // Set tutorial state to pvp attack if pvp tutorial is enabled
        // Else set quest tut done to false for match3
        if (srvr.my_player.pvpTutFirst)
        {
            srvr.my_player.setTutorialState(srvr.my_player.t_pvpAttacked);
        }
        else
        {
            srvr.my_player.questTutDone = false;
        }

        srvr.my_player.savePlayer();
        Util.loadScene(Values.scenes[Values.scn_homeScreen]);

        Dictionary<string, object> theseParams = new Dictionary<string, object>();
        theseParams.Add("Stage", "Avatar Tutorial Ended");

        Util.LogEvents(Values.al_tutorialEvent, theseParams);

    }

    /// <summary>
    /// Initialises rewardCards[i] from starterCardIds[i] for i in [_i, count), hidden, counting
    /// each into totalCards; both lists need at least count entries.
    /// </summary>
    private void LoadRewardCardImages(int count, int _i)
    {
        for (int i = _i; i < count; i++)
        {
            CardMeta meta = srvr.cardsMetaList[starterCardIds[i]];
            rewardCards[i].Init(meta, this);
            rewardCards[i].gameObject.SetActive(false);
            totalCards++;
        }
        StartCoroutine(RewardCardImagesReady());
    }

    /// <summary>
    /// The avatar card takes slot totalCards: after batches 0 to 3 and 4 to 6 that is
    /// rewardCards[7]. OK on the tutorial message calls EnableRewardCards.
    /// </summary>
    private void InitCardPackRewards()
    {
        loadWindow.SetActive(false);
        tutorialMsg.init("You received your first card pack! Touch the cards to learn more about them", "OK", new Action(EnableRewardCards));

        if (rewardCards[totalCards] != null)
        {
            rewardCards[totalCards].Init(srvr.cardsMetaList[srvr.my_player.avatarCardMetaID], this);
            rewardCards[totalCards].gameObject.SetActive(false);
            totalCards++;
        }


        rewardFrameImg.gameObject.SetActive(true);
        StartCoroutine(AnimateRewardCards());
    }

    /// <summary>
    /// Fades each card in turn from clear to opaque in 0.1 steps, 0.05 s apart; after the third
    /// card FlipCards starts and runs alongside the remaining fade-ins.
    /// </summary>
    private IEnumerator AnimateRewardCards()
    {
        float alpha = 0;
        nameObject.SetActive(false);
        yield return new WaitForSeconds(.2f);
        if (sounds)
        {
            sounds.PlayCardRewardSound();
        }
        for (int j = 0; j < rewardCards.Length; j++)
        {
            rewardCards[j].GetComponent<Image>().color = Color.clear;
            rewardCards[j].gameObject.SetActive(true);
            rewardCards[j].GetComponent<Button>().interactable = false;
            alpha = 0f;
            while (alpha <= 1.0f)
            {
                rewardCards[j].GetComponent<Image>().color = new Color(1f, 1f, 1f, alpha);
                yield return new WaitForSeconds(.05f);
                alpha += 0.1f;
            }
            if (j == 2)
            {
                StartCoroutine(FlipCards());
            }
        }
    }

    /// <summary>
    /// Turns each card edge-on by rotating Y from 0 to 90 in 10-degree steps, swaps in
    /// cardRewardImage's sprite while it is invisible, then rotates back to 0; cards flip one after
    /// another.
    /// </summary>
    private IEnumerator FlipCards()
    {
        float rotationAngle = 0f;

        for (int i = 0; i < rewardCards.Length; i++)
        {
            rotationAngle = 0f;

            while (rotationAngle <= 90f)
            {
                rewardCards[i].GetComponent<RectTransform>().localEulerAngles = new Vector3(0, rotationAngle, 0);
                // The wait lasts at least one frame, so each 10-degree step takes about a frame.
                yield return new WaitForSeconds(.001f);
                rotationAngle += 10f;
            }

            rewardCards[i].GetComponent<Image>().overrideSprite = rewardCards[i].cardRewardImage.sprite;
            rotationAngle = 90f;
            while (rotationAngle >= 0f)
            {
                rewardCards[i].GetComponent<RectTransform>().localEulerAngles = new Vector3(0, rotationAngle, 0);
                yield return new WaitForSeconds(.001f);
                rotationAngle -= 10f;
            }
            rewardCards[i].isFlipped = true;
        }
        isCardAnimationFinished = true;
    }

    /// <summary>
    /// Loads images for cardIds[i] into cardImages[i] for i in [_i, cap); both lists must cover
    /// cap, which the second call sets to cardButtons.Count.
    /// </summary>
    private void GetAvatarCards(int cap, int _i)
    {
        // Reset total images downloaded
        Values.totalImageLoaded = 0;

        for (int i = _i; i < cap; i++)
        {
            srvr.cardsMetaList[cardIds[i]].loadImageToSprite(null, cardImages[i]);
        }

        loadWindow.SetActive(true);
        StartCoroutine(AvatarCardImagesReady());
    }

    /// <summary>
    /// Waits frame by frame for cardCount images; the first pass requests the second avatar half
    /// and triggers the fade-in, the second resets the counter and starts reward cards 0 to 3.
    /// </summary>
    private IEnumerator AvatarCardImagesReady()
    {
        while (Values.totalImageLoaded < cardCount)
        {
            yield return null;
        }

        if (runNextCardLoad == false)
        {
            runNextCardLoad = true;
            GetAvatarCards(cardButtons.Count, cardButtons.Count / 2);
            firstTimeLoad = true;
        }
        else
        {
            Values.totalImageLoaded = 0;
            LoadRewardCardImages(4, 0);
            runNextCardLoad = false;
        }


    }

    /// <summary>
    /// Same wait; the first pass loads reward cards 4 to 6, the second leaves runNextCardLoad set.
    /// </summary>
    private IEnumerator RewardCardImagesReady()
    {
        while (Values.totalImageLoaded < cardCount)
        {
            yield return null;
        }

        if (runNextCardLoad == false)
        {
            runNextCardLoad = true;
            LoadRewardCardImages(7, 4);
        }
        else
        {
            runNextCardLoad = true;

            // Card starter pack all loaded
        }
    }

    public GameObject beginButton;
    public GameObject cardDropParticle;
    public AudioClip cardsRevealClip;

    private void EnableRewardCards()
    {
        StartCoroutine(startToEnableRewardCards());
    }

    /// <summary>
    /// Two seconds after the tutorial message closes, every reward card is marked flipped and made
    /// tappable, and the begin button fades in.
    /// </summary>
    private IEnumerator startToEnableRewardCards()
    {
        yield return new WaitForSeconds(2f);




        foreach (Store_Card card in rewardCards)
        {
            card.isFlipped = true;
            card.gameObject.GetComponent<Button>().interactable = true;

        }

        StartCoroutine(AnimateBeginButton());

        if (srvr.my_player.fb_loggedIn)
        {
            rewardsFacebookButton.SetActive(true);
        }
    }

    /// <summary>
    /// Image fades in white and its label black; once opaque the claim state is set.
    /// </summary>
    private IEnumerator AnimateBeginButton()
    {
        beginButton.SetActive(true);
        float alpha = 0f;
        while (alpha <= 1f)
        {
            beginButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, alpha);
            beginButton.GetComponentInChildren<Text>().color = new Color(0f, 0f, 0f, alpha);
            yield return new WaitForSeconds(.05f);
            alpha += .1f;
        }
        isClaimButton = true;
    }

    /// <summary>
    /// Fills the register panel for the selected card and plays its voice.
    /// </summary>
    private void EnableRegisterPanel()
    {
        CardMeta card = srvr.cardsMetaList[selectedCardId];
        Debug.Log("Loading " + card.name);
        card.loadImageToSprite(null, cardImage);
        // "Dr." becomes "Dr " of equal length, so the abbreviation's period is skipped and the
        // index fits the original text: "Dr. Q runs a lab. She..." keeps "Dr. Q runs a lab.". With
        // no period, IndexOf gives -1, so the text is empty.
        int index = card.desc.Replace("Dr.", "Dr ").IndexOf(".") + 1;
        flavorText.text = card.desc.Substring(0, index);
        cardNameText.text = card.name;
        // symbolType is 1-based: type 1 uses symbolNames[0].
        cardSymbolSprite.overrideSprite = Resources.Load<Sprite>("Sprites/Match3Symbols/i_" + Values.symbolNames[card.symbolType - 1]);
        registerObject.SetActive(true);
        srvr.playVoice(card, sounds);
    }

    /// <summary>
    /// image.name holds the meta object ID set in the readiness stage; all cards are reset to
    /// normal scale before the chosen one is enlarged.
    /// </summary>
    public void OnButtonSelectAvatar(Image image)
    {
        if (sounds)
        {
            sounds.PlayCardDetailSound();
        }
        selectedCardId = image.name;
        for (int i = 0; i < cardImages.Count; i++)
        {
            cardImages[i].rectTransform.localScale = new Vector3(1f, 1f, 1f);
        }
        image.rectTransform.localScale = new Vector3(1.3f, 1.2f, 1.2f);
        EnableRegisterPanel();
        Util.AddCloseDialogToBackButton(OnButtonNo);
    }

    /// <summary>
    /// Moves from avatar choice to name entry and sets newPlayerReady.
    /// </summary>
    public void OnAvatarButtonYes()
    {
        if (sounds)
        {
            sounds.PlayButtonSound();
        }
        loginPanelBackgroundImage.gameObject.SetActive(false);
        avatarSelectObject.SetActive(false);
        registerObject.SetActive(false);
        newPlayerReady = true;
        nameObject.SetActive(true);
        Util.AddCloseDialogToBackButton(OnButtonNo);

        Dictionary<string, object> theseParams = new Dictionary<string, object>();
        theseParams.Add("Stage", "Avatar Selected");

        Util.LogEvents(Values.al_tutorialEvent, theseParams);


        suggestedName = nameInputField.text;
        // An empty field is prefilled with the Facebook full name when logged in, otherwise the
        // existing username.
        if (suggestedName == null || suggestedName == string.Empty)
        {
            if (srvr.my_player.fb_loggedIn)
            {
                suggestedName = srvr.my_player.fb_fullName;
            }
            else
            {
                suggestedName = srvr.my_player.username;
            }

        }

        nameInputField.text = suggestedName;
    }
    bool newPlayerReady = false;

    /// <summary>
    /// Starts server validation; Update then reacts to validName or invalidName, with the loading
    /// window up meanwhile.
    /// </summary>
    public void OnNameButtonYes()
    {
        if (sounds)
        {
            sounds.PlayButtonSound();
        }
        suggestedName = nameInputField.text;
        srvr.ValidateUsername(suggestedName);
        loadWindow.SetActive(true);
        doneSelectingName = true;

        Dictionary<string, object> theseParams = new Dictionary<string, object>();
        theseParams.Add("Stage", "Name Selected");

        Util.LogEvents(Values.al_tutorialEvent, theseParams);
    }

    /// <summary>
    /// Returns from the register or name panel to avatar choice and resets the back button.
    /// </summary>
    public void OnButtonNo()
    {
        if (sounds)
        {
            sounds.PlayButtonSound();
        }
        registerObject.SetActive(false);
        nameObject.SetActive(false);
        avatarSelectObject.SetActive(true);
        loginPanelBackgroundImage.gameObject.SetActive(true);
        Util.ResetPhysicalBackButton();
    }

    /// <summary>
    /// Wired to the input field, so an empty name disables the confirm button.
    /// </summary>
    private bool VerifyNameEntry(string val)
    {
        if (val == null || val == string.Empty)
        {
            nameYesButton.interactable = false;
            return false;
        }
        nameYesButton.interactable = true;
        return true;
    }

    /// <summary>
    /// Fades alpha 0 to 1 in 0.1 steps every 0.1 s; the 1.1 bound still draws the step near 1.0
    /// when float additions land just above it.
    /// </summary>
    private IEnumerator FadeInBlackText(Text text)
    {
        float alpha = 0f;
        while (alpha <= 1.1f)
        {
            text.color = new Color(0f, 0f, 0f, alpha);
            yield return new WaitForSeconds(.1f);
            alpha += 0.1f;
        }

    }

    /// <summary>
    /// Keeps the given RGB and changes only alpha.
    /// </summary>
    private IEnumerator FadeInLoginWindowText(Text text, Color c)
    {
        float alpha = 0f;
        while (alpha <= 1.1f)
        {
            c.a = alpha;
            text.color = c;
            yield return new WaitForSeconds(.1f);
            alpha += 0.1f;
        }

    }

    /// <summary>
    /// Keeps the image's own RGB and changes only alpha.
    /// </summary>
    private IEnumerator FadeCardsIn(Image card)
    {
        Color img = card.color;

        float alpha = 0f;

        while (alpha <= 1.1f)
        {

            img.a = alpha;
            card.color = img;

            yield return new WaitForSeconds(.1f);
            alpha += 0.1f;
        }
    }

    public void OnButtonFacebookConnect()
    {
        if (sounds)
        {
            sounds.PlayButtonSound();
        }

        srvr.FB_connect.init();
    }

    public void OnButtonFBNewAvatar()
    {
        if (sounds)
        {
            sounds.PlayButtonSound();
        }

        srvr.FB_connect.Brag_NewAvatar();
    }

    /// <summary>
    /// Guest play skips Facebook and advances the server state by one step.
    /// </summary>
    public void OnButtonGuestButton()
    {
        if (sounds)
        {
            sounds.PlayButtonSound();
        }

        srvr.MoveStateForward(1);
    }
}
