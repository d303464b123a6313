/*
 * Declares the same inspector fields as DailyQuest (sprites, texts, reward panels, slider, claim
 * button) but does nothing with them; Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;


public class DailyRewardBlock : MonoBehaviour {
	public Sprite clawSprite;
	public Sprite parchmentSprite;
	public Image bgImg;
	Text buttonText;
	string playText = "PLAY";
	string claimText = "CLAIM";
	
	public Text titleText;
	public HorizontalLayoutGroup rewardPanel;
	public Text progressText;
	public Button claimButton;
	public GameObject goldPanel;
	public GameObject silverPanel;
	public Text goldText;
	public Text silverText;
	public Image cardImage;
	public Image mainBGImage;
	public DailyQuestsMeta dailyQuest;
	
	public Slider slider;
	public Image fillArea;
	public Image clawImage;
	
	public bool currentlyOn = false;
	
	// Use this for initialization
	void Start () {
		
	}
	

	
	// Update is called once per frame
	void Update () {
	
	}





}
