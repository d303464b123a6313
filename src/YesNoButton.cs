/*
 * A confirmation dialog that CreateButton fills with a message and a Yes action, then fades in.
 * Yes runs the action and, if a loading screen is set, leaves the dialog up with the loading pulse
 * running until DestroyObj hides both. No clears every color and hides the dialog at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class YesNoButton : MonoBehaviour {

    public Button YesButton;
    public Button NoButton;

    public Text messageText;
    private Image panelImage;
    public Color panelColor;
    public Color yesColor;
    public Color noColor;

    /// <summary>
    /// Set on each CreateButton call and run by Yes.
    /// </summary>
    private UnityEngine.Events.UnityAction buttonAction;

    public LoadingScript loadScreen;

    void Awake()
    {
        panelImage = GetComponent<Image>();
        gameObject.SetActive(false);
        if (loadScreen)
            loadScreen.gameObject.SetActive(false);
    }

    public void OnButtonPressNo()
    {
        // Alphas are zeroed so the next fade starts from transparent.
        foreach (Image i in GetComponentsInChildren<Image>())
            i.color = Color.clear;
        foreach (Text it in GetComponentsInChildren<Text>())
            it.color = Color.clear;
        YesButton.interactable = false;
        NoButton.interactable = false;
        panelImage.enabled = false;
        gameObject.SetActive(false);
    }

    public void OnButtonPressYes()
    {
        buttonAction.Invoke();
        if (loadScreen)
        {
            loadScreen.gameObject.SetActive(true);
            loadScreen.LoadScreenOn();
        }
        
    }

    /// <summary>
    /// Called once a purchase result is handled: hides the loading overlay Yes left on, then
    /// clears and hides the dialog as No does, so the next CreateButton can reuse it.
    /// </summary>
    public void DestroyObj()
    {
        if (loadScreen)
            loadScreen.gameObject.SetActive(false);
        OnButtonPressNo();
    }

    public void CreateButton(string message, UnityEngine.Events.UnityAction action)
    {
        gameObject.SetActive(true);
        buttonAction = action;
        messageText.text = message;
        StartCoroutine(ShowWindow());
        panelImage.enabled = true;
    }

    IEnumerator ShowWindow()
    {
        // Alpha rises in 0.1 steps every 0.05 s, taking about half a second. The buttons become
        // interactable only after the loop ends.
        for(float i = 0; i < 1; i+=0.1f)
        {
            Color tempColorWhite = new Color(1, 1, 1, i);
            Color tempColorBlack = new Color(0, 0, 0, i);
            foreach (Image im in GetComponentsInChildren<Image>())
            {
                // GetComponentsInChildren includes this object's own Image. The panel and both
                // button images are therefore skipped here and tinted separately below.
                if(im != panelImage && im != YesButton.image && im != NoButton.image)
                    im.color = tempColorWhite;
            }
            foreach (Text t in GetComponentsInChildren<Text> ())
            {
                t.color = tempColorBlack;
            }
            YesButton.image.color = new Color(yesColor.r, yesColor.g, yesColor.b, i);
            NoButton.image.color = new Color(noColor.r, noColor.g, noColor.b, i);
            // The panel stops following the ramp once the alpha reaches its target. With a
            // panelColor.a of 0.55, it ends at about 0.5.
            if(i < panelColor.a)
                panelImage.color = new Color(panelColor.r, panelColor.g, panelColor.b, i);
            yield return new WaitForSeconds(0.05f);
        }
        YesButton.interactable = true;
        NoButton.interactable = true;
    }

}
