using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Player bar at the top of the screens: gold, silver, energy and xp, the store prompts, the
/// top-bar message and the inventory-full window.
/// </summary>
public class TopBar_Canvas : MonoBehaviour {

	public Text goldText;
	public Text silverText;
	public Text energyText;
	public Text energyTimerText;
	public Text xpText;

	// faded by the reward window while it counts currencies into the bar
	public GameObject panel;
	public bool rewardsUp;

	// covers the screen while a store prompt is up
	public GameObject blocker;
	public StoreMessage storeMessage;
	public CardMaxWindow cardMaxWindow;

	public GameObject messagePanel;
	public Text messageText;

	// seconds until one energy point comes back
	public float energyRefillSeconds = 300f;

	void Start () {
		ChangeGold();
		ChangeSilver();
		ChangeEnergy();
		ChangeXP();
	}

	public void ChangeGold() {
		goldText.text = ServerData.Instance.my_player.gold.ToString();
	}

	public void ChangeSilver() {
		silverText.text = ServerData.Instance.my_player.silver.ToString();
	}

	public void ChangeEnergy() {
		PlayerData player = ServerData.Instance.my_player;
		energyText.text = player.energy_current + "/" + player.energy_max;
	}

	public void ChangeXP() {
		xpText.text = ServerData.Instance.my_player.xp.ToString();
	}

	/// <summary>
	/// Gives one energy point back after energyRefillSeconds, and goes on until energy is full.
	/// </summary>
	public void TriggerEnergyCountDown() {
		StartCoroutine(Util.CountDown(energyRefillSeconds, energyTimerText, () => {
			PlayerData player = ServerData.Instance.my_player;
			if(player.energy_current < player.energy_max)
				player.energy_current++;
			player.savePlayer();
			ChangeEnergy();
			if(player.energy_current < player.energy_max)
				TriggerEnergyCountDown();
		}, "Next energy: "));
	}

	/// <summary>
	/// Shows a message on the bar until its close button; failures (success false) in red.
	/// </summary>
	public void InitMessage(string message, bool success) {
		messagePanel.SetActive(true);
		messageText.text = message;
		messageText.color = success ? Color.black : Color.red;
	}

	public void OnButtonPressCloseMessage() {
		messagePanel.SetActive(false);
	}

	public void LoadStoreMessage(storePackType type, int amount) {
		storeMessage.init(type, amount);
	}

	// the low-energy prompt
	public void LoadSpecialStoreMessage() {
		storeMessage.init(storePackType.energy);
	}
}
