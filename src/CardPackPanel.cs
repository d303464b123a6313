/*
 * Shows the contents of a card pack the player has just received and grants them. Init turns card
 * ids into metadata from ServerData, sorts the cards by rarity into the first card slots, and
 * registers each card with the player. It then adds random power-ups and locks and saves the
 * player, all before anything is revealed. RevealClaimButton flips each active card, and every
 * flipped card is expected to call CheckRevealButton; once that count reaches the number of
 * rewards, the button turns into CLAIM. Claiming or opening the deck builder first checks the card
 * limit, and when the limit is exceeded it shows the top bar's limit window instead.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System.Linq;

public class CardPackPanel : MonoBehaviour {
	
	/// <summary>
	/// Init fills only the first cardIds.Count slots by index, so a pack may hold at most seven
	/// cards.
	/// </summary>
	public Store_Card[] storeCards = new Store_Card[7];
	
	// buttons
	public Button revealClaimButton;
	public Text	revealClaimText;
	public Button myDeckButton;
	
	// reward item frames
	public GameObject match3PowerUpPanel;
	public GameObject powerUpObj;
	public GameObject lockPanel;
	
	// private variables
	private ServerData srvr;
	private int rewardCount;
	private int cardsFlipped;
	private TopBar_Canvas topBar;

	/// <summary>
	/// Per-type counts of power-ups granted by this pack, sized and indexed like the player's own
	/// lists so that index i means the same power-up in both.
	/// </summary>
	private int[] m3Common;
	private int[] m3Elite;
	private bool canShowPowerUp = false;
	
	// Use this for initialization
	void Start () {
		srvr = ServerData.Instance;
	}

	// initializations
	public void Init(List<string> cardIds, 
	                 int comPU, int elitePU, int locks) {

		
		srvr = ServerData.Instance;
		topBar = FindObjectOfType(typeof(TopBar_Canvas)) as TopBar_Canvas;
		
		m3Common = new int[srvr.my_player.m3CommonPowerUps.Count];
		m3Elite = new int[srvr.my_player.m3ElitePowerUps.Count];
		
		rewardCount = cardIds.Count;
		List<CardMeta> cards = new List<CardMeta>();
		foreach(string id in cardIds) {
			Debug.Log ("CARD ID: "+id);
			cards.Add(srvr.cardsMetaList[id]);	
		}

		// Sorts in ascending rarity value, so slot 0 gets the lowest rarity.
		cards.Sort(delegate(CardMeta x, CardMeta y) {
			return x.rarity.CompareTo(y.rarity);
		});
		
		for(int i = 0; i < rewardCount; i++) {
			storeCards[i].Init(cards[i], null);
			srvr.my_player.initPlayerCard(cards[i]);
		}

		revealClaimText.text = "REVEAL";
		myDeckButton.interactable = false;
		
		AddPowerUpToPlayer(comPU, elitePU);
		AddLocksToPlayer(locks);
		srvr.my_player.savePlayer();
	}
	
	public void RevealClaimButton() {
		// The button label doubles as the panel's state: REVEAL until every card is flipped, CLAIM
		// afterwards.
		if(revealClaimText.text == "REVEAL") {
			foreach(Store_Card sc in storeCards) {
				if(sc.gameObject.activeSelf) {
					StartCoroutine(sc.FlipCard());
				}
			}
		}
		else {
			CloseWindow();
		}
	}
	
	public void CloseWindow() {
		
		// When the player is over the limit, the limit window opens and this panel is kept open.
		if(srvr.my_player.GetCardTotal() > Values.maximumInventory) {
			topBar.GetComponent<TopBar_Canvas>().cardMaxWindow.init();
		}
		else
			Destroy(this.gameObject);
	}
	
	public void CheckRevealButton() {
		// With three rewards, the third call switches the button; using >= keeps extra calls
		// harmless.
		cardsFlipped++;
		if(cardsFlipped >= rewardCount)
			ChangeRevealButton();
	}
	
	private void ChangeRevealButton() {
		revealClaimText.text = "CLAIM";
		myDeckButton.interactable = true;
	}
	
	public void MyDeckButton() {
		if(srvr.my_player.GetCardTotal() > Values.maximumInventory) {
			topBar.GetComponent<TopBar_Canvas>().cardMaxWindow.init();
		}
		else
			Util.loadScene(Values.scenes[Values.scn_deckBuilder]);
	}

	/**********************************
	 * handle power up and locks *
	 ***********************************/
	private void AddPowerUpToPlayer(int commonPowerUps, int elitePowerUps) {
	
		if(commonPowerUps > 0) {
			canShowPowerUp = true;
			for(int i = 0; i < commonPowerUps; i++) {
				// Each power-up picks a type uniformly, so three commons over four types might
				// give counts 2,0,1,0. Each pick is added both to the local tally and to the
				// player's inventory.
				int rand = Random.Range(0, srvr.my_player.m3CommonPowerUps.Count);
				m3Common[rand]++;
				srvr.my_player.m3CommonPowerUps[rand]++;
			}
		}
		if(elitePowerUps > 0) {
			canShowPowerUp = true;
			for(int i = 0; i < elitePowerUps; i++) {
				int rand = Random.Range(0, srvr.my_player.m3ElitePowerUps.Count);
				m3Elite[rand]++;
				srvr.my_player.m3ElitePowerUps[rand]++;
			}
		}
		
		ShowPowerUp();
		
	}

	private void ShowPowerUp() {

		// display the power up images
		if(canShowPowerUp) {
			
			match3PowerUpPanel.SetActive(true);
		
			int count = 0;
			// count also advances for zero entries, so it stays equal to the type index used to
			// pick the sprite; the clones go under the template's parent.
			foreach(int powers in m3Common) {
				if(powers > 0) {
					GameObject powerObj = (GameObject) Instantiate (powerUpObj);
					powerObj.SetActive(true);
					string value = powers.ToString();
					powerObj.GetComponentInChildren<Text>().text = value;
					powerObj.GetComponentInChildren<Image>().overrideSprite = Store_Canvas.PowerUpSprite(false, count, false);
					powerObj.transform.SetParent(powerUpObj.transform.parent.transform);
					powerObj.transform.localScale = Vector3.one;
	            }
	            count++;
            }
            
            count = 0;
			foreach(int powers in m3Elite) {
				if(powers > 0) {
					GameObject powerObj = (GameObject) Instantiate (powerUpObj);
					powerObj.SetActive(true);
					string value = powers.ToString();
					powerObj.GetComponentInChildren<Text>().text = value;
					powerObj.GetComponentInChildren<Image>().overrideSprite = Store_Canvas.PowerUpSprite(true, count, false);
					powerObj.transform.SetParent(powerUpObj.transform.parent.transform);
					powerObj.transform.localScale = Vector3.one;
				}
				count++;
			}
		}
	}

	private void AddLocksToPlayer(int locks) {
		// Zero or negative amounts leave the lock total and the lock panel untouched.
		if(locks > 0) {
			srvr.my_player.locks = srvr.my_player.locks + locks;
			lockPanel.SetActive(true);
			lockPanel.GetComponentInChildren<Text>().text = locks.ToString();
		}
	}
}
