/*
 * Shows one card collection in a scrolling list: its name, lock state, card slots, reward card,
 * collected count and claim button. Init is the main entry and fills every widget from a
 * CollectionsMeta and a CollectionState, looking up owned cards in the player's server data.
 * Start, which Unity runs before the first frame, gathers the sub-menu slots and scene scripts and
 * sets card spacing from the screen shape. Limited collections hand their expiry time to a
 * TimerScript on the collected text, which calls HandleExpiredCollections back when the countdown
 * ends.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;

public class CollectionDetail : MonoBehaviour {

    public Sprite claimSprite;
    public Sprite notCompletedSprite;
    public CollectionState collectionState;
    public CardMeta cardMeta;
    public CardData cardData;

    public string collectionID;
    public Text collectionName;
    public Image[] cards;
    public Text[] cardCountText;
    public Image rewardCard;
    public Text rewardGoldText;
    public Text rewardSilverText;
    public Image buttonImage;
    public Button claimButton;
    public int unlockLevel;
    public int unlockSeason;
    public int rewardXP;
    public int rewardGold;
    public int rewardSilver;
    public CollectionsMeta collMeta;

    public GameObject subMenuPanel;
    /// <summary>
    /// Filled in Start with only the sub-menu children that were active at that time; CloseSubMenu
    /// empties each of these slots.
    /// </summary>
    public List<Transform> subMenuPositions = new List<Transform>();

    public GameObject subMenu;
    public GameObject lockPanel;
    public Text levelReqText;
    public Text collectedText;
    public bool isVisible;

    public int collectionType;



    private OpenCardDetail cardDetailCanvas;
    private CardCollectionsManager cardCollectionManager;
    private ScrollRect parentScrollRect;
    public int childrenCount;
    public int collIndex;
    public float posPerColl;
    public float collPos;
    public HorizontalLayoutGroup cardPanel;
    private float screenRatio;
    /// <summary>
    /// Reference point for card spacing: at this width-to-height ratio the spacing stays at
    /// baseSpacing.
    /// </summary>
    private float baseScreenRatio = 1.33f;
    private float baseWidth = 88f;
    private float baseSpacing = 15f;

    private bool runOnce = true;
    private bool runCheck = true;

    // Use this for initialization
    void Start () {

        for (int i = 0; i < subMenuPanel.transform.childCount; i++)
        {
            if (subMenuPanel.transform.GetChild(i).gameObject.activeSelf)
            {
                subMenuPositions.Add(subMenuPanel.transform.GetChild(i).transform);
            }
        }
        cardCollectionManager = GameObject.Find("Script").GetComponent<CardCollectionsManager>();
        cardDetailCanvas = GameObject.Find("Script").GetComponent<OpenCardDetail>();
        parentScrollRect = transform.parent.transform.GetComponentInParent<ScrollRect>();

        //calculate spacing of cards
        screenRatio = (float)Screen.width / (float)Screen.height;
        // Adds 1.8 to the spacing for every 0.1 of screen ratio above 1.33, and takes it away
        // below. For 16:9, (1.778 - 1.33) / 0.1 * 1.8 is about 8.06, so the spacing is about
        // 23.06.
        float spacingChange = baseSpacing + (((screenRatio - baseScreenRatio) / (0.1f)) * 1.8f);
        cardPanel.spacing = spacingChange; //for each increase of 0.1 from 4:3, 1.8f added to base spacing
    }

    public void Init(CollectionsMeta collection, CollectionState state)
    {
        // The cards array must be at least as long as collection.cards, because slots are matched
        // to entries by index.
        this.collMeta = collection;

        int cardsCollected = 0;
        int totalCards = 0;



        this.gameObject.name = collection.name;
        collectionName.text = collection.name;
        collectionID = collection.objectID;
        collectionState = state;

        if (state == CollectionState.LOCKED)
        {
            collectedText.gameObject.SetActive(false);
            // A player who has already reached the unlock season only needs the level, so the
            // season is left out of the message.
            if (ServerData.Instance.my_player.seasonIdx >= collection.unlockSeason)
            {
                levelReqText.text = "Requires level <color=red>" + collection.unlockLevel + "</color> to unlock this collection";
            }
            else
            {
                levelReqText.text = "Requires level <color=red>" + collection.unlockLevel + "</color>" + " and season <color=red>" + collection.unlockSeason + "</color> to unlock this collection";
            }
            lockPanel.SetActive(true);
        }
        else
        {
            collectedText.gameObject.SetActive(true);
            lockPanel.SetActive(false);
        }


        CardMeta cardMeta;
        CardData cardData;


        for (int i = 0; i < collection.cards.Length; i++)
        {
            if (collection.cards[i] != null)
            {
                totalCards++;
                // The static total grows on every Init call for every real card and reward card,
                // so it adds up across all collection rows.
                CardCollectionsManager.totalCardsAtBeginning++;


                cardMeta = ServerData.Instance.cardsMetaList[collection.cards[i]];
                // Each real card overwrites this, so collectionType ends up as the type of the
                // last non-null card.
                collectionType = cardMeta.type;


                cardData = GetCardData(cardMeta);
                if (cardData != null)
                {
                    cardsCollected++;
                }

                //Init Cards within the collection
                cards[i].gameObject.GetComponent<CardInfo>().InitCard(cardMeta, cardData);
            }
            else
            {
                // Empty entries clear their slot and are not counted in totalCards.
                cards[i].gameObject.GetComponent<CardInfo>().InitCard(null, null);
            }
        }

        //calculate collected %
        collection.collectedPercentage = (float)cardsCollected / (float)totalCards;

        if (collection.rewardCard != null)
        {
            cardMeta = ServerData.Instance.cardsMetaList[collection.rewardCard];
            // The reward card is always shown without owned-card data, so this lookup does not
            // change its display.
            cardData = GetCardData(cardMeta);

            rewardCard.gameObject.GetComponent<CardInfo>().InitCard(cardMeta, null);
            CardCollectionsManager.totalCardsAtBeginning++;

            if (collection.collectedPercentage < 1)
            {
                rewardCard.color = new Color(1, 1, 1, 0.5f);
            }

            rewardGoldText.text = "+" + rewardGold;
            rewardSilverText.text = "+" + rewardSilver;
        }
        else
        {
            rewardCard.gameObject.GetComponent<CardInfo>().InitCard(null, null);
        }

        if (state != CollectionState.LOCKED)
        {
            if (state == CollectionState.CLAIMED)
            {
                // A claimed collection always reads as complete, e.g. "4/4 COLLECTED", whatever
                // cards are owned now.
                collectedText.text = totalCards.ToString() + "/" + totalCards.ToString() + " COLLECTED";
            }
            else
            {
                collectedText.text = cardsCollected.ToString() + "/" + totalCards.ToString() + " COLLECTED";
            }

            if (collection.isLimited)
            {
                if (collection.expiredAt.Year > 2014)
                {
                    TimeSpan difference = collection.expiredAt.Subtract(ServerData.Instance.GetCurrentServerTime());
                    float seconds = (float)difference.TotalSeconds;
                    // The timer text replaces the collected count once the countdown component
                    // runs.
                    ActivateTimer(collection);
                }
            }
        }
     

        if (state == CollectionState.AVAILABLE)
        {
            // The claim button only unlocks when every real card is owned; other states keep the
            // button's current interactable value.
            if (cardsCollected >= totalCards)
            {
                buttonImage.sprite = claimSprite;
                claimButton.interactable = true;
            }
            else
            {
                buttonImage.sprite = notCompletedSprite;
                claimButton.interactable = false;
            }
        }


        if (collection.isLimited && claimButton.interactable)
        {
            // Claimable limited collections are moved to the top of the list.
            transform.SetAsFirstSibling();
        }


        if(state == CollectionState.CLAIMED)
        {
            claimButton.gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        CardCollectionsManager.OnTabChange += CloseSubMenu;

        // Only the first three rows are marked visible here, and nothing in this class sets the
        // flag back to false.
        if (transform.GetSiblingIndex() <= 2)
        {
            isVisible = true;
        }
    }

    void OnDisable()
    {
        CardCollectionsManager.OnTabChange -= CloseSubMenu;
    }

    // Update is called once per frame
    void Update () {
	
	}

    public void CloseSubMenu()
    {
        if (subMenuPanel != null)
        {
            if (subMenuPanel.activeInHierarchy)
            {
                // Removes only the first child at each slot before hiding the panel.
                for (int i = 0; i < subMenuPositions.Count; i++)
                {
                    if (subMenuPositions[i].childCount > 0)
                    {
                        Destroy(subMenuPositions[i].GetChild(0).gameObject);
                    }
                }

                subMenuPanel.SetActive(false);
            }
        }
    }

    public void OpenLockedCard()
    {
        // Needs Start to have run first, because that is where cardDetailCanvas is looked up.
        cardDetailCanvas.OpenCardDetailPanel();
    }

    /// <summary>
    /// Toggles only the lock panel and button image. For locked states the text uses the
    /// unlockLevel and unlockSeason fields, which Init does not set.
    /// </summary>
    public void UpdateCollectionState(CollectionState state)
    {
        switch (state)
        {
            case CollectionState.AVAILABLE:
                lockPanel.SetActive(false);
                break;
            default:
                lockPanel.gameObject.SetActive(true);
                buttonImage.gameObject.SetActive(true);
                levelReqText.text = "Required level <color=red>" + unlockLevel + "</color>" + " and season <color=red>" + unlockSeason + "</color> to unlock this collection";
                break;
            case CollectionState.CLAIMED:
                buttonImage.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Searches owned cards first, then the deck, and returns the first entry whose cardMetaId
    /// matches the card's objectID. Returns null when neither holds it.
    /// </summary>
    CardData GetCardData(CardMeta cardMeta)
    {
        CardData cardData = null;

        foreach (KeyValuePair<string, CardData> iterator in ServerData.Instance.my_player.myCards)
        {
            CardData data = iterator.Value;
            if (data.cardMetaId == cardMeta.objectID)
            {
                cardData = data;
                break;
            }
        }

        if (cardData == null) //Find in my player deck
        {
            foreach (KeyValuePair<string, CardData> iterator in ServerData.Instance.my_player.myDeck)
            {
                CardData data = iterator.Value;
                if (data.cardMetaId == cardMeta.objectID)
                {
                    cardData = data;
                    break;
                }
            }
        }


        return cardData;
    }

    /// <summary>
    /// A collection that can still be claimed stays open with a prompt; otherwise it is covered by
    /// the lock panel marked expired.
    /// </summary>
    public void HandleExpiredCollections()
    {
        if (!claimButton.interactable)
        {
            collectedText.gameObject.SetActive(false);
            string unlockText = "<color=red>EXPIRED</color>";
            levelReqText.text = unlockText;
            lockPanel.SetActive(true);
        }
        else
        {
            collectedText.text = "<color=red>Expired. Claim you reward now!</color>";
        }
       
    }

    /// <summary>
    /// TimerScript reads these values in its OnEnable. If that component is already enabled, the
    /// countdown does not start until it is enabled again.
    /// </summary>
    public void ActivateTimer(CollectionsMeta collection)
    {
        collectedText.GetComponent<TimerScript>().isTimer = true;
        collectedText.GetComponent<TimerScript>().timer = collection.expiredAt;
        collectedText.GetComponent<TimerScript>().collDetail = this;
    }
}
