/*
 * Shows a modal prompt, set up by pack type, that tells the player what they lack and sends its
 * button to a scene. init picks the sprite, message and button label. If a top bar exists, init
 * also turns on its blocker. Both buttons turn the blocker off, reset the back button and hide the
 * dialog. The store button chooses where to go by comparing its own label with the strings init
 * wrote, so those labels and the comparisons must stay in step.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreMessage : MonoBehaviour {
	TopBar_Canvas topBar;
	public Sprite[] itemSprites;
	/// <summary>
	/// These labels are what OnButtonPressStore compares against to choose the scene.
	/// </summary>
	string myCardText = "MY CARDS";
	string battleText = "BATTLE";
	public Text text, altText;
	public Image itemImage;
	public Text buttonText;

	public void init(storePackType _storePackType, int amountRequired = 1)
    {
		// add close dialog to back button
		Util.AddCloseDialogToBackButton( OnButtonPressClose );

       	gameObject.SetActive (true);
		text.gameObject.SetActive (true);
		altText.gameObject.SetActive (false);
		itemImage.gameObject.SetActive (true);
		// The enum value is the sprite index. Value 0, or any value past the end of the array,
		// hides the image.
		if (_storePackType > 0 && (int)_storePackType < itemSprites.Length)
        {
			itemImage.overrideSprite = itemSprites[(int)_storePackType];
		}
        else
        {
			itemImage.gameObject.SetActive (false);
		}
		buttonText.text = "STORE";
		text.text = "You need more";
		text.alignment = TextAnchor.UpperRight;
		if (_storePackType == storePackType.powerUp)
        {
			text.gameObject.SetActive (false);
			altText.gameObject.SetActive (true);
			altText.text = "Need stronger cards? \n earn more gold by battling other players";
			buttonText.text = battleText;
		}
		if (_storePackType == storePackType.hidden)
        {
			text.gameObject.SetActive (false);
			altText.gameObject.SetActive (true);
			altText.text = "Losing too often? \n Try evolving or enhancing your cards to be more powerful";
			buttonText.text = myCardText;
		}
		if (_storePackType == storePackType.generic)
        {
			text.gameObject.SetActive (false);
			altText.gameObject.SetActive (true);
			altText.text = "Having trouble? \nBuy more powerful cards!";
		}
		// Without a positive energy requirement, the plain "You need more" text stays.
		if (_storePackType == storePackType.energy && ServerData.Instance.getCurSubLocation ().energy_req > 0)
        {
			text.text = "You need " + ServerData.Instance.getCurSubLocation ().energy_req;
		}
		if (_storePackType == storePackType.bp)
        {
            // An amount of 1, which is also the default, shows the PvP cost instead. Any other
            // amount is shown directly, so 3 gives "You need 3".
            if(amountRequired == 1)
                text.text = "You need " + Values.bp_pvpCost;
            else
			    text.text = "You need " + amountRequired;

		}
		// GameObject.Find returns null if the top bar is absent, as in battle.
		GameObject topBarObj = GameObject.Find("TopBar_Canvas");
		topBar = topBarObj ? topBarObj.GetComponent<TopBar_Canvas>() : null;
		if (topBar)
        {
			topBar.blocker.SetActive (true);
		}
    }


	public void OnButtonPressStore()
    {
		if (topBar)
        {
			topBar.blocker.SetActive (false);
		}
		// In battle, an open reward window is advanced first so its flow runs before any scene
		// change.
		if (Application.loadedLevelName == Values.scenes[Values.scn_battle]
			&& GameObject.Find ("rewardWindow"))
        {
			GameObject.Find ("rewardWindow").GetComponent<RewardsPF> ().OnNextButtonPressed ();
		}
		// When already on the store screen, the current tab is reopened instead of reloading the
		// scene.
		if (Application.loadedLevelName == Values.scenes [Values.scn_storeScreen]) {
			Store_Canvas tabs = GameObject.Find ("Canvas").GetComponent<Store_Canvas> ();
			tabs.OnButtonPressTab (tabs.tabButtons [Values.currStoreTab]);
		} else if (buttonText.text == myCardText) {
            Util.loadScene(Values.scenes[Values.scn_deckBuilder]);
		} else if (buttonText.text == battleText) {
            Util.loadScene(Values.scenes[Values.scn_pvpMenu]);
		} else {
            Util.loadScene(Values.scenes[Values.scn_storeScreen]);
		}
		Util.ResetPhysicalBackButton();
		this.gameObject.SetActive (false);
	}


	public void OnButtonPressClose()
    {
		if (topBar)
        {
			topBar.blocker.SetActive (false);
		}
		GetCard getCard = FindObjectOfType(typeof(GetCard)) as GetCard;
		if( getCard != null )
		{
			getCard.HideTopBar();
		}
		Util.ResetPhysicalBackButton();

		this.gameObject.SetActive (false);
	}

}
