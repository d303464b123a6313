/*
 * Runs the enhancement-screen tutorial as a chain of message bubbles. ShowBeginTutorial opens it,
 * and each OK press calls NextTutorial, which uses the three shown flags to move on to the
 * explanation, then card choice, then the enhance prompt. The masks, the card buttons and the back
 * button are switched on and off so that only the step being taught can be tapped.
 * ShowTutorialDone clears the last mask and restores the back button, and it is not reached
 * through NextTutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class EnhancementTutorial : MonoBehaviour {

    public GenericMsgScr genericMessage;
    public arrowBounce arrow;
    public TopBar_Canvas topBar;
    public Button backButton;
    public GameObject tutorialMask;
    public GameObject tutorialMask2;
    public GameObject tutorialMask3;

    public bool explainShown;
    public bool chooseCardShown;
    public bool enhanceShown;
    public bool doneShown;
    
    private EnhancementManager enhanceManager;
    // Tutorial messages
    private string tutorialText1 = "Welcome to card enhancement! Here you can sacrifice a low level card to make your main card stronger";
    private string tutorialText2 = "The Bottom panel displays all the cards that can be sacrificed. Choose carefully.";
    private string tutorialText3 = "Tap on any of these cards at the bottom to start the enhancement.";
    private string tutorialText4 = "Tap the ENHANCE button to begin the sacrifice.";
    private string tutorialText5 = "Congratulations! You have completed the card enhancement tutorial! Go to My Cards to equip it.";

    // Use this for initialization
    void Start () {
        enhanceManager = gameObject.GetComponent<EnhancementManager>();
    }
    
    // Call this in enhancement screen
    public void ShowBeginTutorial()
    {
        tutorialMask.SetActive(true);
        // The sacrifice cards stay untappable until ShowChooseCard enables them again.
        EnableDisableCards(false);

        genericMessage.init(tutorialText1, "OK", NextTutorial);

        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic.Add("Stage", "Enhance Tutorial");
        Util.LogEvents(Values.al_tutorialEvent, dic);
    }

    public void ShowExplaination()
    {
        explainShown = true;
        tutorialMask2.SetActive(true);
        genericMessage.init(tutorialText2, "OK", NextTutorial);
    }

    public void ShowChooseCard()
    {
        chooseCardShown = true;
        EnableDisableCards(true);
        // No button or callback is passed, so this step does not lead back into NextTutorial.
        genericMessage.init(tutorialText3);
    }
        
    public void ShowTapOnEnhance()
    {
        enhanceShown = true;
        tutorialMask2.SetActive(false);
        tutorialMask3.SetActive(true);
        // The tutorial is flagged done both locally and on the player record before the
        // enhancement happens. The player is then given exactly Values.enhanceCost silver, and the
        // top bar is refreshed to show it.
        PlayerPrefs.SetInt("ActivateEnhanceTutorial", 1);
        ServerData.Instance.my_player.enhanceTutDone = true;
        ServerData.Instance.my_player.savePlayer();
        ServerData.Instance.my_player.silver += Values.enhanceCost;
        topBar.ChangeSilver();
        // The back button stays locked from here until ShowTutorialDone.
        backButton.interactable = false;
        genericMessage.init(tutorialText4);
        genericMessage.transform.position = new Vector3(genericMessage.transform.position.x, -2.77f, 0f);
        // Turns off the Button on the card being enhanced, so the only action left is the ENHANCE
        // button.
        enhanceManager.enhanceCardInfo.gameObject.GetComponent<Button>().enabled = false;

        // Arrow
        arrow.gameObject.SetActive(true);
        Vector3 arrowPos = enhanceManager.enhanceButton.gameObject.transform.position;
        arrowPos.z = 0;
        // The arrow sits 1 unit above the enhance button, rotated -90 degrees so that it points
        // down at it.
        arrowPos.y = arrowPos.y + 1f;
        arrow.transform.eulerAngles = new Vector3(0, 0, -90);
        arrow.arrowPointingTo = arrowDirection.down;
        arrow.setPositon(arrowPos);
    }

    public void ShowTutorialDone()
    {
        doneShown = true;
        tutorialMask3.SetActive(false);
        backButton.interactable = true;
        genericMessage.init(tutorialText5, "OK");
    }

    /// <summary>
    /// The flags are checked in order, and the first one still false picks the next step. Once
    /// enhanceShown is true, a call only hides the arrow and closes the message.
    /// </summary>
    public void NextTutorial()
    {
        // Hide the arrow first in case it's shown
        arrow.gameObject.SetActive(false);

        genericMessage.close();
        if (!explainShown)
        {
            ShowExplaination();
        }
        else if (!chooseCardShown)
        {
            ShowChooseCard();
        }
        else if (!enhanceShown)
        {
            ShowTapOnEnhance();
        }
    }

    public void EnableDisableCards(bool enable)
    {
        // Only direct children are visited, and each one must carry a Button, or GetComponent
        // returns null and the assignment throws.
        foreach (Transform child in enhanceManager.enhanceCardPanel.transform)
        {
            child.GetComponent<Button>().enabled = enable;
        }
    }    
}
