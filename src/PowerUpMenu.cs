/*
 * Builds and drives the match-3 power-up menu. Once server data is ready, it fills a main panel
 * with elite and common power-up buttons, fills a side bar with compact buttons and group headers,
 * and then hides the menu. The count labels made during building are kept in lists indexed by
 * power-up position and are refreshed later from the player's counts. Opening and closing the menu
 * toggles the panel, the backdrop and the replay-tutorial button, and tells the Match3Mode board
 * to hide or show its symbols.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds a type number together with a world position.
/// </summary>
public class MatchParticles
{
    public int type;
    public Vector3 pos;
}

public class PowerUpMenu : MonoBehaviour
{

    private PlayerData player;

    public enum DropDownType { Left, Down };

    //setup type of dropdown (pulldown / popdown)
    public DropDownType dropType;

    /// <summary>
    /// Stays at its default unless Start finds match3 assigned. Every lookup method returns an
    /// action, sprite or text only for the match3 type.
    /// </summary>
    Values.miniGameType gameType;

    public GameObject powerUpPanel;
    public GameObject powerUpSidePanel;
    public GameObject typePanel;

    /// <summary>
    /// The tab buttons that SwitchTab shows and toggles, addressed by index.
    /// </summary>
    public List<Button> tabButtons = new List<Button>();

    public Match3Mode match3;

    public GameObject tutReplayButton;

    void Start()
    {
        if (match3 != null)
        {
            gameType = Values.miniGameType.match3;
        }

        // Building is deferred to a coroutine because it needs player data that arrives from the
        // server later.
        StartCoroutine(CreatePowerUpButton());
    }

    public GameObject backDrop;

    /// <summary>
    /// Index i holds the main-panel count label for power-up i of the player's elite or common
    /// list. CreateButton fills these in list order, including entries whose buttons are hidden.
    /// </summary>
    List<Text> eliteAmountTexts = new List<Text>();
    List<Text> commonAmountTexts = new List<Text>();

    /// <summary>
    /// These are the side-bar count labels. Commons get one per entry, but elites get one only when
    /// they have an action, so elite indexes match power-up indexes only up to the first elite
    /// without an action.
    /// </summary>
    List<Text> eliteTotalTexts = new List<Text>();
    List<Text> commonTotalTexts = new List<Text>();
	
	/// <summary>
	/// Every side-bar button, so that EnableDisableAllButton can lock or unlock them together.
	/// </summary>
	List<Button> allPUButton = new List<Button>();
    
    void Update()
    {
    }

    IEnumerator CreatePowerUpButton()
    {
        // Polls once per frame until the server reports initialisation is complete, because the
        // next step reads ServerData.
        while (!Values.serverInitComplete())
        {
            yield return null;
        }

        player = ServerData.Instance.my_player;

        if (gameType == Values.miniGameType.match3)
        {
            CreateButton(player.m3ElitePowerUps, player.m3CommonPowerUps);
			CreateSidePowerUps(player.m3ElitePowerUps, player.m3CommonPowerUps);
        }


        // The menu is built with everything in place and then hidden. The parent of powerUpPanel
        // is the container that OpenPowerUp and BackdropButton toggle.
        powerUpPanel.transform.parent.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Adds, in this order and as siblings under powerUpPanel, an ELITE divider, one button per
    /// elite, a COMMON divider and one button per common. The button prefab's children must be
    /// ordered as description (0), icon (1) and count (2).
    /// </summary>
    void CreateButton(List<int> elites, List<int> commons)
    {
        GameObject divide = Instantiate(Resources.Load<GameObject>("Prefabs/PowerUps/PowerUpDivider")) as GameObject;
        Text powerCatText = divide.GetComponentInChildren<Text>();
        powerCatText.text = "ELITE";
        divide.transform.SetParent(powerUpPanel.transform, false);

        for (int i = 0; i < elites.Count; i++)
        {
            GameObject powerUpButtonPrefab = Instantiate(Resources.Load<GameObject>("Prefabs/PowerUps/PowerUpButton")) as GameObject;
            Text totalText = powerUpButtonPrefab.transform.GetChild(2).GetComponent<Text>();
            Text newText = powerUpButtonPrefab.transform.GetChild(0).GetComponent<Text>();
            Image newImage = powerUpButtonPrefab.transform.GetChild(1).GetComponent<Image>();
            Button newButton = powerUpButtonPrefab.GetComponent<Button>();
            Image buttonBG = powerUpButtonPrefab.GetComponent<Image>();

            powerUpButtonPrefab.transform.SetParent(powerUpPanel.transform, false);


            //get power up description
            if (gameType == Values.miniGameType.match3)
            {
                newText.text = PowerUpDesc(true, i);
            }

            // Shows the stored count, so a value of 3 displays as "x3".
            totalText.text = "x" + elites[i].ToString();

            // The label is recorded before the action check, so hidden buttons still keep the list
            // aligned with the player's indexes.
            eliteAmountTexts.Add(totalText);


            UnityEngine.Events.UnityAction powerCreated = ButtonFunction(true, i);
            Sprite powerSprite = PowerUpSprite(true, i);

            // A power-up with no action gets an inactive button that stays in the hierarchy, which
            // keeps sibling order and list positions intact.
            if (powerCreated == null)
            {
                powerUpButtonPrefab.SetActive(false);
            }
            else
            {
                newButton.onClick.AddListener(powerCreated);
                // The click sound is added second, so it plays after the power-up action.
                newButton.onClick.AddListener(delegate { PlayButtonSound(); });

                newImage.sprite = powerSprite;
            }
        }

        GameObject divideCommon = Instantiate(Resources.Load<GameObject>("Prefabs/PowerUps/PowerUpDivider")) as GameObject;
        Text commonText = divideCommon.GetComponentInChildren<Text>();
        commonText.text = "COMMON";
        divideCommon.transform.SetParent(powerUpPanel.transform, false);

        for (int i = 0; i < commons.Count; i++)
        {
            GameObject powerUpButtonPrefab = Instantiate(Resources.Load<GameObject>("Prefabs/PowerUps/PowerUpButton")) as GameObject;
            Text totalText = powerUpButtonPrefab.transform.GetChild(2).GetComponent<Text>();
            Text newText = powerUpButtonPrefab.transform.GetChild(0).GetComponent<Text>();
            Image newImage = powerUpButtonPrefab.transform.GetChild(1).GetComponent<Image>();
            Button newButton = powerUpButtonPrefab.GetComponent<Button>();
            Image buttonBG = powerUpButtonPrefab.GetComponent<Image>();

            powerUpButtonPrefab.transform.SetParent(powerUpPanel.transform, false);


            //get power up description
            if (gameType == Values.miniGameType.match3)
            {
                newText.text = PowerUpDesc(false, i);
            }

            totalText.text = "x" + commons[i].ToString();

            // Added for every common, hidden or not, so that UpdatePowerUpCount can index this
            // list by power-up position.
            commonAmountTexts.Add(totalText);


            UnityEngine.Events.UnityAction powerCreated = ButtonFunction(false, i);
            Sprite powerSprite = PowerUpSprite(false, i);

            if (powerCreated == null)
            {
                powerUpButtonPrefab.SetActive(false);
            }
            else
            {
                newButton.onClick.AddListener(powerCreated);
                newButton.onClick.AddListener(delegate { PlayButtonSound(); });

                newImage.sprite = powerSprite;
            }
        }
    }

    /// <summary>
    /// Toggles the menu based on the container's current active state. Closing shows the board
    /// symbols again and hides the backdrop and the replay button. Opening hides the symbols,
    /// resets the board, shows the container and backdrop, refreshes the counts and, while
    /// Match3Mode.canShake is set, stops the board.
    /// </summary>
    public void OpenPowerUp()
    {
        if (powerUpPanel.transform.parent.gameObject.activeInHierarchy)
        {
            if (gameType == Values.miniGameType.match3)
            {
                match3.EnableDisableSymbol(true);
            }

            powerUpPanel.transform.parent.gameObject.SetActive(false);
            backDrop.SetActive(false);

            if (tutReplayButton != null)
            {
                tutReplayButton.SetActive(false);
            }
        }
        else
        {
            // The replay-tutorial button appears only for players who have finished the quest
            // tutorial.
            if (tutReplayButton != null && ServerData.Instance.my_player.questTutDone)
            {
                tutReplayButton.SetActive(true);
            }

            if (gameType == Values.miniGameType.match3)
            {
                match3.EnableDisableSymbol(false);
                match3.ResetBoardState();
            }

            powerUpPanel.transform.parent.gameObject.SetActive(true);
            backDrop.SetActive(true);

            // Counts are refreshed on every open because they can change while the menu is closed.
            UpdatePowerUpCount();

            if (gameType == Values.miniGameType.match3 && Match3Mode.canShake)
            {
                match3.StopTheBoard();
            }
        }
    }
	
	/// <summary>
	/// Looks up the sound object by name on every click and does nothing when no object named
	/// soundObj exists.
	/// </summary>
	public void PlayButtonSound(){
		if(GameObject.Find("soundObj") != null){
            GameObject.Find("soundObj").GetComponent<GameSound>().PlayButtonSound(); 
		}
	}

    /// <summary>
    /// Maps the elite flag and an index to a Match3Mode call. Elites 0 and 1 give heal and damage;
    /// commons 0 to 3 give shuffle, hammer, bomb and switch. Any other index, or any game type
    /// other than match3, returns null, and CreateButton hides the button while CreateSidePowerUps
    /// skips elites for that.
    /// </summary>
    UnityEngine.Events.UnityAction ButtonFunction(bool isElite, int powerUpType)
    {
        if (gameType == Values.miniGameType.match3)
        {
            if (isElite)
            {
                switch (powerUpType)
                {
                    case 0: return delegate { match3.UseHealPowerUp(); };
                    case 1: return delegate { match3.UseDamagePowerUp(); };
                    case 2: return null;
                    case 3: default: return null;
                }
            }
            else
            {
                switch (powerUpType)
                {
                    case 0: return delegate { match3.UseShufflePowerUp(); };
                    case 1: return delegate { match3.UseHammerPowerUp(); };
                    case 2: return delegate { match3.UseBombPowerUp(); };
                    case 3: return delegate { match3.UseSwitchPowerUp(); };
                    default: return null;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same index mapping for icons. Unlike ButtonFunction, any common index from 3 upward
    /// returns the switch sprite; for example, index 5 still gets it.
    /// </summary>
    Sprite PowerUpSprite(bool isElite, int powerUpType)
    {
        if (gameType == Values.miniGameType.match3)
        {
            if (isElite)
            {
                switch (powerUpType)
                {
                    case 0: return Resources.Load<Sprite>("Sprites/PowerUp/heal");
                    case 1: return Resources.Load<Sprite>("Sprites/PowerUp/damage");
                    case 2: return null;
                    case 3: default: return null;
                }
            }
            else
            {
                switch (powerUpType)
                {
                    case 0: return Resources.Load<Sprite>("Sprites/PowerUp/shuffle");
                    case 1: return Resources.Load<Sprite>("Sprites/PowerUp/hammer");
                    case 2: return Resources.Load<Sprite>("Sprites/PowerUp/bomb");
                    case 3: default: return Resources.Load<Sprite>("Sprites/PowerUp/switch");
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the power-up name from the Values tables in bold, size 20 and black, then a newline
    /// and a fixed one-line effect. For example, common index 1 yields the name at
    /// Values.match3CommonPowerUp[1] above "Break a symbol of your choice". Elite indexes from 2
    /// and common indexes from 4 return an empty string, so the name tables are read only at elite
    /// 0–1 and common 0–3.
    /// </summary>
    public string PowerUpDesc(bool isElite, int type)
    {
        string desc = string.Empty;
        if (gameType == Values.miniGameType.match3)
        {
            if (isElite)
            {
                switch (type)
                {
                    case 0: desc = "<b><size=20><color=black>" + Values.match3ElitePowerUp[type] + "</color></size></b>\n" + "Heal your main card"; break;
                    case 1: desc = "<b><size=20><color=black>" + Values.match3ElitePowerUp[type] + "</color></size></b>\n" + "Damage a random enemy"; break;
                    case 2:
                    default: desc = string.Empty; break;
                }
            }
            else
            {
                switch (type)
                {
                    case 0: desc = "<b><size=20><color=black>" + Values.match3CommonPowerUp[type] + "</color></size></b>\n" + "Rearrange your match3 board"; break;
                    case 1: desc = "<b><size=20><color=black>" + Values.match3CommonPowerUp[type] + "</color></size></b>\n" + "Break a symbol of your choice"; break;
                    case 2: desc = "<b><size=20><color=black>" + Values.match3CommonPowerUp[type] + "</color></size></b>\n" + "Clear all symbols of your choice"; break;
                    case 3: desc = "<b><size=20><color=black>" + Values.match3CommonPowerUp[type] + "</color></size></b>\n" + "Switch any two symbols"; break;
                    case 4: default: desc = string.Empty; break;
                }
            }

        }

        return desc;
    }
	
	/// <summary>
	/// Closes the menu in the same way as OpenPowerUp but leaves the backdrop alone. When the menu
	/// is already closed, it does nothing.
	/// </summary>
	public void BackdropButton(){
		if(powerUpPanel.transform.parent.gameObject.activeInHierarchy)
		{
			if(gameType == Values.miniGameType.match3)
			{
				match3.EnableDisableSymbol(true);
			}
			
			powerUpPanel.transform.parent.gameObject.SetActive(false);

			if(tutReplayButton != null)
			{
				tutReplayButton.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Rewrites both panels' count labels from the player's current match3 lists. Each label list
    /// is read at every index of the player's lists, so both must be at least as long as the
    /// player's lists.
    /// </summary>
    public void UpdatePowerUpCount()
    {
        if (gameType == Values.miniGameType.match3)
        {
            for (int i = 0; i < player.m3ElitePowerUps.Count; i++)
            {
                eliteAmountTexts[i].text = "x" + player.m3ElitePowerUps[i].ToString();
                // Only elites with an action have a side text (see CreateSidePowerUps).
                if (i < eliteTotalTexts.Count)
                    eliteTotalTexts[i].text = "x" + player.m3ElitePowerUps[i].ToString();
            }

            for (int i = 0; i < player.m3CommonPowerUps.Count; i++)
            {
                commonAmountTexts[i].text = "x" + player.m3CommonPowerUps[i].ToString();
                commonTotalTexts[i].text = "x" + player.m3CommonPowerUps[i].ToString();
            }
        }
    }

    /// <summary>
    /// Fills powerUpSidePanel with compact buttons: first the elites that have an action, then
    /// every common. It then adds two header panels under typePanel, each wide enough to span its
    /// group, so the ELITE and COMMON titles sit above their buttons.
    /// </summary>
    public void CreateSidePowerUps(List<int> elites, List<int> commons)
    {
        bool isFirstElite = true;
        // Taken from the minWidth of the first elite button created. It stays 0 when no elite has
        // an action, and then both header widths reduce to the spacing terms alone.
        int buttonSize = 0;

        // The layout group's gap between buttons, truncated to a whole number for the width sums
        // below.
        int horiSpacing = (int)powerUpSidePanel.GetComponent<HorizontalLayoutGroup>().spacing;

        int eliteExists = 0;
        int commonExists = 0;

        //first panel for the Elites
        for (int i = 0; i < elites.Count; i++)
        {
            UnityEngine.Events.UnityAction powerCreated = ButtonFunction(true, i);

            if (powerCreated != null)
            {
                eliteExists++;
                // Elite buttons are created only for power-ups with an action, so eliteExists
                // counts those and not elites.Count.
                GameObject powerUpButtonPrefab = Instantiate(Resources.Load<GameObject>("Prefabs/PowerUps/PU Button")) as GameObject;

                powerUpButtonPrefab.transform.SetParent(powerUpSidePanel.transform, false);

                Image newImage = powerUpButtonPrefab.GetComponent<Image>();
                Text newText = powerUpButtonPrefab.GetComponentInChildren<Text>();
                Button newButton = powerUpButtonPrefab.GetComponent<Button>();

                Sprite powerSprite = PowerUpSprite(true, i);

                newImage.sprite = powerSprite;

                newButton.onClick.AddListener(powerCreated);
                newButton.onClick.AddListener(delegate { PlayButtonSound(); });

                newText.text = "x" + elites[i].ToString();

				if(!allPUButton.Contains(newButton))
				{
					allPUButton.Add(newButton);
				}

                if (!eliteTotalTexts.Contains(newText))
                {
                    eliteTotalTexts.Add(newText);
                }

                // Every side button is assumed to share the first one's width.
                if (isFirstElite)
                {
                    buttonSize = (int)powerUpButtonPrefab.GetComponent<LayoutElement>().minWidth;
                    isFirstElite = false;
                }
            }
        }

        for (int j = 0; j < commons.Count; j++)
        {
            UnityEngine.Events.UnityAction powerCreated = ButtonFunction(false, j);

            // Every common gets a side button and a count label, so commonExists equals
            // commons.Count.
            commonExists++;
            GameObject powerUpButtonPrefab = Instantiate(Resources.Load<GameObject>("Prefabs/PowerUps/PU Button")) as GameObject;

            powerUpButtonPrefab.transform.SetParent(powerUpSidePanel.transform, false);

            Image newImage = powerUpButtonPrefab.GetComponent<Image>();
            Text newText = powerUpButtonPrefab.GetComponentInChildren<Text>();
            Button newButton = powerUpButtonPrefab.GetComponent<Button>();

            Sprite powerSprite = PowerUpSprite(false, j);

            newImage.sprite = powerSprite;

            newButton.onClick.AddListener(powerCreated);
            newButton.onClick.AddListener(delegate { PlayButtonSound(); });
            newText.text = "x" + commons[j].ToString();

			if(!allPUButton.Contains(newButton))
			{
				allPUButton.Add(newButton);
			}
			
            if (!commonTotalTexts.Contains(newText))
            {
                commonTotalTexts.Add(newText);
            }
        }

        //************************************************calculation of panel size*******
        int eliteSize = 2 + buttonSize * eliteExists + (eliteExists - 1) * horiSpacing; //nilai 2 buat dari position maju 1 character
        int commonSize = buttonSize * commonExists + (commonExists - 1) * horiSpacing;

        // The headers are added in the order ELITE then COMMON, matching the order of the buttons
        // in the side panel.
        GameObject newPanel = Instantiate(Resources.Load<GameObject>("Prefabs/PowerUps/PowerUpType Panel")) as GameObject;

        newPanel.transform.SetParent(typePanel.transform, false);

        LayoutElement panelLayout = newPanel.GetComponent<LayoutElement>();
        Text newTextTitle = newPanel.transform.GetChild(0).GetComponentInChildren<Text>();

        newTextTitle.text = "ELITE";
        panelLayout.minWidth = eliteSize;
        panelLayout.preferredWidth = eliteSize;

        GameObject newPanelCom = Instantiate(Resources.Load<GameObject>("Prefabs/PowerUps/PowerUpType Panel")) as GameObject;

        newPanelCom.transform.SetParent(typePanel.transform, false);

        LayoutElement panelLayoutCom = newPanelCom.GetComponent<LayoutElement>();
        Text newTextTitleCom = newPanelCom.transform.GetChild(0).GetComponentInChildren<Text>();

        newTextTitleCom.text = "COMMON";
        panelLayoutCom.minWidth = commonSize;
        panelLayoutCom.preferredWidth = commonSize;
    }
	
	/// <summary>
	/// Locks or unlocks every side-bar button, and also the first Button that
	/// GetComponentInChildren finds on this object or its children.
	/// </summary>
	public void EnableDisableAllButton(bool enable)
	{
		foreach(Button powerButton in allPUButton)
		{
			powerButton.interactable = enable;
		}
		
		transform.GetComponentInChildren<Button>().interactable = enable;
	}

    /// <summary>
    /// Updates one side-bar label from the player's match3 counts. The type value indexes the
    /// side-bar label lists, so the same alignment rule applies as for eliteTotalTexts.
    /// </summary>
    public void UpdatePowerUpQuantity(bool isElite, int type)
    {
        if (isElite)
        {
            eliteTotalTexts[type].text = "x" + player.m3ElitePowerUps[type].ToString();
        }
        else
        {
            commonTotalTexts[type].text = "x" + player.m3CommonPowerUps[type].ToString();
        }
    }

    /// <summary>
    /// Same as UpdatePowerUpQuantity, but reads the player's memElitePowerUps and memCommonPowerUps
    /// lists.
    /// </summary>
    public void UpdatePowerUpMemQuantity(bool isElite, int type)
    {
        if (isElite)
        {
            eliteTotalTexts[type].text = "x" + player.memElitePowerUps[type].ToString();
        }
        else
        {
            commonTotalTexts[type].text = "x" + player.memCommonPowerUps[type].ToString();
        }
    }

    public PurchasePowerUp storeMessage;

    /// <summary>
    /// Does nothing when the store has no products. Otherwise it shows storeMessage, hides the
    /// board symbols, and passes the first store entry of type hidden to storeMessage.Init along
    /// with the name and elite flag. If no entry is hidden, the panel is shown without Init being
    /// called.
    /// </summary>
    public void OpenStoreMessage(bool isElite, string powerUpName = null)
    {
        if (ServerData.Instance.store.storeData.Count > 0)
        {
            storeMessage.gameObject.SetActive(true);

            if (match3 != null)
            {
                match3.EnableDisableSymbol(false);
            }

            StoreData tempStore = null;
            string productName = string.Empty;

            if (isElite)
            {
                productName = "powerUpPack_07212015";
            }
            else
            {
                productName = "powerUpCommon_07272015";
            }

            foreach (StoreData store in ServerData.Instance.store.storeData)
            {
                if (store.type == storePackType.hidden)
                {
                    tempStore = store;
                    break;
                }
            }
            if (tempStore != null)
            {
                storeMessage.Init(tempStore, powerUpName, isElite);
            }
        }
    }

    /// <summary>
    /// Shows every tab and makes all of them clickable except the one at index, which marks it as
    /// the current tab. The index must lie within tabButtons.
    /// </summary>
    public void SwitchTab(int index)
    {
        foreach (Button tab in tabButtons)
        {
            tab.gameObject.SetActive(true);
        }

        foreach (Button tab in tabButtons)
        {
            tab.interactable = true;
        }

        tabButtons[index].interactable = false;
    }

    public TopBar_Canvas topBar;

    public void ShowReplayTutConfirmation()
    {
        // The confirmation panel becomes a sibling of this menu under the same parent.
        GameObject confirmPanel = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/UI_Utilities/Confirmation Panel"));
        confirmPanel.transform.SetParent(transform.parent.gameObject.transform, false);

        ConfirmationManager confirmation = confirmPanel.GetComponent<ConfirmationManager>();
        confirmation.closeButton.gameObject.SetActive(true);

        string message = "Replay Match3 Tutorial?\n(Note: All your progress will be lost)";
        string buttonText = "Replay";

        // Confirming runs ReplayMatch3Tutorial.
        confirmation.Init(message, delegate { ReplayMatch3Tutorial(); }, string.Empty, 0, buttonText);
    }

    /// <summary>
    /// Sets the player's season index to 1 and the episode, location and sub-location indexes to 0.
    /// It then raises Match3Mode.canReplayTut before loading the match-3 scene.
    /// </summary>
    public void ReplayMatch3Tutorial()
    {
        ServerData.Instance.my_player.seasonIdx = 1;
        ServerData.Instance.my_player.episodeIdx = 0;
        ServerData.Instance.my_player.locationIdx = 0;
        ServerData.Instance.my_player.subLocationIdx = 0;

        Match3Mode.canReplayTut = true;
        Util.loadScene(Values.scenes[Values.scn_match3]);
    }
}
