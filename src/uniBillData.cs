/*
 * Bridges Unibill in-app purchase events to the player's account. InitUnibill attaches its
 * handlers once and starts Unibill. The purchase-complete handler reads the receipt: for Google or
 * Apple it sets a flag at once, while for Amazon it first asks a Parse cloud function to validate
 * the receipt. Update, running on the main thread, consumes those flags to either run GiveProduct
 * or record a rejection and show a message. GiveProduct credits the pack held in the static
 * Store_Canvas.purchasedStoreData, which must be set before the purchase starts, and logs
 * analytics. For featured packs on the home screen it also waits for server card rewards and opens
 * a CardPackPanel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Unibill;
using Facebook.MiniJSON;

public class uniBillData : MonoBehaviour {

	/// <summary>
	/// Set by the first InitUnibill call so the Unibill handlers are attached only once.
	/// </summary>
	public bool runOnce;
	/// <summary>
	/// Featured pack whose card rewards should open after delivery; it is cleared once the panel is
	/// built.
	/// </summary>
	public StoreData specialPack;

	/// <summary>
	/// Receipt parts captured by the purchase-complete handler and read later by GiveProduct and
	/// its Amplitude revenue calls.
	/// </summary>
	private string devPayLoad;
	private string receiptString;
	private string receiptSignature;
	private PurchaseEvent pEvent;
	/// <summary>
	/// These flags are set from billing callbacks, including the Parse continuation, and consumed
	/// by Update, so Unity objects are only touched from the frame loop.
	/// </summary>
	private bool givePurchase = false;
	private bool appleValidFail = false;
	private bool amazonValidFail = false;
	private bool androidValidFail = false;

	public List<PurchasableItem> unibillItems = new List<PurchasableItem>();

	// amazon IAP things 
	private string amazonUserId = string.Empty;
	/// <summary>
	/// Amazon receipt details, reset for each Amazon purchase and sent both to the validation call
	/// and to Amplitude.
	/// </summary>
	private string amazonReceiptId = string.Empty;

	/*** Singleton ***/

	private static uniBillData instance = null;
	
	/// <summary>
	/// Created lazily from the Resources prefab on first access and kept across scene loads, so
	/// later scenes share one object and its subscriptions.
	/// </summary>
	public static uniBillData Instance {
		get {if (instance == null) {
				GameObject gObj = Instantiate(Resources.Load("Prefabs/unibillObject")) as GameObject;
				instance = gObj.GetComponent("uniBillData") as uniBillData;
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	private void Update() {
	
		if(givePurchase) {
			// Each flag is cleared before acting, so one event leads to one grant or one failure
			// report.
			givePurchase = false;
			GiveProduct(receiptString, receiptSignature, pEvent);
		}
		
		if(appleValidFail) {
			appleValidFail = false;
			// A rejection is recorded as purchase history with the raw receipt of the last
			// purchase event. The message is then shown, and any confirmation dialog on the home
			// screen is closed.
			ServerData.Instance.store.SavePurchaseHistory(true, Store_Canvas.purchasedStoreData.packId, string.Empty, ("APPLE VALIDATION REJECTED"), pEvent.Receipt);
			
			if(GameObject.Find ("TopBar_Canvas"))
				GameObject.Find ("TopBar_Canvas").GetComponent<TopBar_Canvas>().InitMessage("ITUNES WAS UNABLE TO VERIFY THIS PURCHASE", false);
			
			if(Application.loadedLevelName == Values.scenes[Values.scn_homeScreen]) {
				YesNoButton window = FindObjectOfType(typeof(YesNoButton)) as YesNoButton;
				if(window != null) window.DestroyObj();
			}
		}
		
		if(amazonValidFail) {
			amazonValidFail = false;
			ServerData.Instance.store.SavePurchaseHistory(true, Store_Canvas.purchasedStoreData.packId, string.Empty, ("AMAZON VALIDATION REJECTED"), pEvent.Receipt);
			
			if(GameObject.Find ("TopBar_Canvas"))
				GameObject.Find ("TopBar_Canvas").GetComponent<TopBar_Canvas>().InitMessage("AMAZON WAS UNABLE TO VERIFY THIS PURCHASE", false);
			
			if(Application.loadedLevelName == Values.scenes[Values.scn_homeScreen]) {
				YesNoButton window = FindObjectOfType(typeof(YesNoButton)) as YesNoButton;
				if(window != null) window.DestroyObj();
			}
		}
		
		// Raised by GiveProduct when the receipt's developer payload does not match the player's.
		if(androidValidFail) {
			androidValidFail = false;
			ServerData.Instance.store.SavePurchaseHistory(true, Store_Canvas.purchasedStoreData.packId, string.Empty, ("GOOGLE VALIDATION REJECTED"), pEvent.Receipt);
			
			if(GameObject.Find ("TopBar_Canvas"))
				GameObject.Find ("TopBar_Canvas").GetComponent<TopBar_Canvas>().InitMessage("GOOGLE WAS UNABLE TO VERIFY THIS PURCHASE", false);
			
			if(Application.loadedLevelName == Values.scenes[Values.scn_homeScreen]) {
				YesNoButton window = FindObjectOfType(typeof(YesNoButton)) as YesNoButton;
				if(window != null) window.DestroyObj();
			}
		}
	}

	/// <summary>
	/// isUniBillOn is set on every call, but only the first call subscribes the handlers and
	/// initialises Unibill.
	/// </summary>
	public void InitUnibill() {
		
		Debug.Log ("InitUnibill");
		ServerData.Instance.isUniBillOn = true;
		
		if(runOnce) return;
		Debug.Log ("runOnce");
		
		runOnce = true;
		
		Unibiller.onPurchaseCompleteEvent += delegate(PurchaseEvent e) {
			// A pending confirmation dialog on the home screen is closed as soon as any purchase
			// completes.
			if(Application.loadedLevelName == Values.scenes[Values.scn_homeScreen]) {
				YesNoButton window = FindObjectOfType(typeof(YesNoButton)) as YesNoButton;
				if(window != null) window.DestroyObj();
			}
			
			// Clear the validation variables
			devPayLoad = string.Empty;
			receiptString = string.Empty;
			receiptSignature = string.Empty;
			// Kept so that Update and GiveProduct can reach the receipt after this callback
			// returns.
			pEvent = e;
			// Check for AMAZON IAP
			if(!ServerData.Instance.useAmazonIAP) {
				// get the receipt signature and json string
				if(!string.IsNullOrEmpty(e.PurchasedItem.receipt)) {
					// The receipt is JSON with a "json" entry holding another JSON string and a
					// "signature" entry. The inner string is parsed again, only for its
					// developerPayload; for example, an inner json whose developerPayload is "abc"
					// leaves devPayLoad as "abc".
					var dict = Json.Deserialize(e.PurchasedItem.receipt) as Dictionary<string, object>;
					if(dict.ContainsKey("json")) receiptString = dict["json"].ToString();
					else receiptString = string.Empty;
					
					if(!string.IsNullOrEmpty(receiptString)) {
						var dez = Json.Deserialize (receiptString) as Dictionary<string, object>;
						if(dez.ContainsKey("developerPayload")) devPayLoad = dez["developerPayload"].ToString();
						else devPayLoad = string.Empty;
					}
					
					// For Google and Apple no server check runs here: givePurchase is set even
					// when the receipt is empty, and GiveProduct decides by the payload.
					if(dict.ContainsKey("signature")) receiptSignature = dict["signature"].ToString();
					else receiptSignature = string.Empty;
				}
				
				// execute the purchase
				givePurchase = true;
			}
			else {
				amazonUserId = string.Empty;
				amazonReceiptId = string.Empty;
				
				// A null receipt leaves the ids empty and sets no flag, so nothing is granted or
				// reported for that purchase.
				if(e.Receipt != null) {
					// set the amazon payload values
					var dict = Json.Deserialize(e.Receipt) as Dictionary<string, object>;
					if(dict.ContainsKey("userId")) amazonUserId = dict["userId"].ToString();
					if(dict.ContainsKey("receiptId")) amazonReceiptId = dict["receiptId"].ToString();
					
					var paramz = new Dictionary<string, object>();
					paramz.Add ("playerId", ServerData.Instance.my_player.playerObjectId);
					paramz.Add ("amazonUserId", amazonUserId);
					paramz.Add ("amazonReceiptId", amazonReceiptId);
					paramz.Add ("product", Store_Canvas.purchasedStoreData.packId);
					
					// The server function receives the player id, the Amazon ids and the pack id,
					// and returns true for a valid receipt.
					Parse.ParseCloud.CallFunctionAsync<bool>("validateAmazonReceipt", paramz).ContinueWith(t => {
						try {
							// A Parse error, a false result or an exception all end in
							// amazonValidFail, which Update then handles.
							if(sUtil.isNotParseError(t)) {
								var result = t.Result;
								if(result) {
									Debug.Log ("Valid Receipt");
									givePurchase = true;
								}
								else {
									Debug.Log ("Invalid Receipt");
									// this failure will be handled in the main thread
									amazonValidFail = true;
								}
							}
							else {
								amazonValidFail = true;
							}
						}
						catch(Exception ex) {
							Debug.LogError (ex.ToString());
							amazonValidFail = true;
						}
					});
				}
			}
		};
	
		Unibiller.onBillerReady += delegate(UnibillState state) {
			// Any state other than CRITICAL_ERROR counts as ready. Every item is added to
			// unibillItems, but only items available to purchase are logged.
			if (state != UnibillState.CRITICAL_ERROR) {
				Debug.Log ("<color=#008000ff>BILLING SUCCESSFUL</color>");
				Debug.Log("Available items:");
				foreach (var item in Unibiller.AllPurchasableItems)
				{
					if (item.AvailableToPurchase)
					{
						Debug.Log(string.Join(" - ",
						                      new[]
						                      {
							item.localizedTitle,
							item.localizedDescription,
							item.isoCurrencySymbol,
							item.priceInLocalCurrency.ToString(),
							item.localizedPriceString
						}));
					}
					unibillItems.Add(item);
				}
			}
			else {
				Debug.LogError("UNIBILL CRITICAL ERROR \n"+state);
				if(GameObject.Find ("TopBar_Canvas"))
					GameObject.Find ("TopBar_Canvas").GetComponent<TopBar_Canvas>().InitMessage("In app init error:" + Unibiller.Errors, false);
				
				// Records the failure with the Unibill error list in place of a pack id and
				// description.
				ServerData.Instance.store.SavePurchaseHistory(false, ("CRITICAL ERROR"), Unibiller.Errors.ToString(), ("CRITICAL ERROR " + Unibiller.Errors), string.Empty);
			}
		};
		
		Unibiller.onTransactionsRestored += delegate(bool success) {
			// Logged against the current purchasedStoreData, whatever the success value is.
			ServerData.Instance.store.SavePurchaseHistory(false, Store_Canvas.purchasedStoreData.packId, Store_Canvas.purchasedStoreData.packDesc, string.Empty, ("restored"));
		};		
		
		Unibiller.onPurchaseFailed += delegate(PurchaseFailedEvent e) {
			// Closes the home-screen dialog, shows the reason, and records the failure against the
			// pack in purchasedStoreData.
			if(Application.loadedLevelName == Values.scenes[Values.scn_homeScreen]) {
				YesNoButton window = FindObjectOfType(typeof(YesNoButton)) as YesNoButton;
				if(window != null) window.DestroyObj();
			}
			
			Debug.Log (e.Reason);
			if(GameObject.Find ("TopBar_Canvas"))
				GameObject.Find ("TopBar_Canvas").GetComponent<TopBar_Canvas>().InitMessage("Purchase Failed : "+ e.Reason, false);
			
			ServerData.Instance.store.SavePurchaseHistory(false, Store_Canvas.purchasedStoreData.packId, Store_Canvas.purchasedStoreData.packDesc, e.Reason.ToString(), string.Empty);
			
		};
		
		Unibiller.onPurchaseDeferred += delegate(PurchasableItem item) {
			if(GameObject.Find ("TopBar_Canvas"))
				GameObject.Find ("TopBar_Canvas").GetComponent<TopBar_Canvas>().InitMessage("Purchase deferred blud: "+item.Id, false);
			
			// Deferred and refunded items are recorded by their localized title and description.
			ServerData.Instance.store.SavePurchaseHistory(false, item.localizedTitle, item.localizedDescription, string.Empty, ("deferred"));
			
		};
		
		Unibiller.onPurchaseRefunded += delegate(PurchasableItem item) {
			if(GameObject.Find ("TopBar_Canvas"))
				GameObject.Find ("TopBar_Canvas").GetComponent<TopBar_Canvas>().InitMessage("Purchase refunded blud: "+item.Id, false);
			
			ServerData.Instance.store.SavePurchaseHistory(false, item.localizedTitle, item.localizedDescription, string.Empty, ("refunded"));
		};	
		
		// Handlers are attached first so that events raised while Unibill starts reach them;
		// clearTransactions follows initialisation.
		Unibiller.Initialise();
		Unibiller.clearTransactions();
	}
	
	/// <summary>
	/// Uses the devPayLoad field, not a parameter, for the ownership check. Amazon purchases skip
	/// this check because their receipt was already checked on the server. On a mismatch it only
	/// raises androidValidFail, which Update reports.
	/// </summary>
	private void GiveProduct(string receiptString, string receiptSignature, PurchaseEvent e) {

		// if we are not using Amazon then Google or Apple
		
		bool receiptValidation = true;
		if(!ServerData.Instance.useAmazonIAP) {
			
			// If the dev load does not match this player's, this might not be their reciept.
			
			if(devPayLoad != ServerData.Instance.my_player.developerPayLoadString) {
				receiptValidation=false;
				androidValidFail = true;
			}
			Debug.Log("PAY LOAD: "+devPayLoad);
		}
		
		Debug.Log ("IS PURCHASE VALID: "+receiptValidation);
		
		if(receiptValidation) {
			
			// The credited amount is itemValue, or saleItemValue while onSale; itemValue 100 with
			// onSale and saleItemValue 150 credits 150.
			int tValue = Store_Canvas.purchasedStoreData.itemValue;
			if(Store_Canvas.purchasedStoreData.onSale)
				tValue = Store_Canvas.purchasedStoreData.saleItemValue;
				
			// Gold and featured packs credit gold and silver packs credit silver. Any other type
			// credits nothing but still records the purchase history below.
			if(Store_Canvas.purchasedStoreData.storeType == storePackType.gold) {
				ServerData.Instance.my_player.paidUser = true;
				// purchasedGold keeps a running total of bought gold, separate from the balance
				// credited by AddGold.
				ServerData.Instance.my_player.purchasedGold = ServerData.Instance.my_player.purchasedGold + tValue;
				ServerData.Instance.my_player.AddGold(tValue);
				
				if(GameObject.Find ("TopBar_Canvas"))
					GameObject.Find ("TopBar_Canvas").GetComponent<TopBar_Canvas>().ChangeGold();
				
				PurchasePowerUp powerUpWindow = FindObjectOfType(typeof(PurchasePowerUp)) as PurchasePowerUp;
				// If the power-up purchase window is open, its gold label is refreshed to the new
				// balance.
				if(powerUpWindow != null)
					powerUpWindow.totalGoldOwned.text = ServerData.Instance.my_player.gold.ToString();

				Dictionary<string, object> paramz = new Dictionary<string, object>();
				paramz.Add("packId", Store_Canvas.purchasedStoreData.packId);
				paramz.Add("price", Store_Canvas.purchasedStoreData.price);
				Util.LogEvents(Values.al_inAppPurchaseCompleted, paramz);	

				Dictionary<string, object> paramz2 = new Dictionary<string, object>();
				paramz2.Add("location", "store");
				paramz2.Add("amount", tValue);
				Util.LogEvents(Values.al_goldEarned, paramz2);	
				
				//*** appsflyer code **//
				String values = Store_Canvas.purchasedStoreData.price.ToString();
				Dictionary<string, string> eventValues = new Dictionary<string, string>();
				eventValues.Add ("af_type", "gold");
				eventValues.Add ("af_currency", "USD");
				eventValues.Add ("af_revenue", values);
				eventValues.Add ("af_quantity", "1");
				
				AppsFlyer.trackRichEvent ("af_purchase", eventValues);
				Debug.Log("Appsflyer tracking events");
				//*** appsflyer code **//
				
				if(Values.amplitudeOn) {
					// Google and Apple revenue carries the receipt and signature; Amazon revenue
					// carries the receipt id and user id instead.
					if(!ServerData.Instance.useAmazonIAP)
						Amplitude.Instance.logRevenue(Store_Canvas.purchasedStoreData.packId, 1, (double)Store_Canvas.purchasedStoreData.price, receiptString, receiptSignature);
					else
						Amplitude.Instance.logRevenue(Store_Canvas.purchasedStoreData.packId, 1, (double)Store_Canvas.purchasedStoreData.price, amazonReceiptId, amazonUserId);
				}
				
			}
			else if(Store_Canvas.purchasedStoreData.storeType == storePackType.silver) {
				ServerData.Instance.my_player.paidUser = true;
				ServerData.Instance.my_player.purchasedSilver = ServerData.Instance.my_player.purchasedSilver + tValue;
				ServerData.Instance.my_player.AddSilver(tValue);	
				
				if(GameObject.Find ("TopBar_Canvas"))
					GameObject.Find ("TopBar_Canvas").GetComponent<TopBar_Canvas>().ChangeSilver();

				Dictionary<string, object> paramz = new Dictionary<string, object>();
				paramz.Add("packId", Store_Canvas.purchasedStoreData.packId);
				paramz.Add("price", Store_Canvas.purchasedStoreData.price);
				Util.LogEvents(Values.al_inAppPurchaseCompleted, paramz);	

				Dictionary<string, object> paramz2 = new Dictionary<string, object>();
				paramz2.Add("location", "store");
				paramz2.Add("amount", tValue);
				Util.LogEvents(Values.al_silverEarned, paramz2);	
				
				//*** appsflyer code **//
				String values = Store_Canvas.purchasedStoreData.price.ToString();
				Dictionary<string, string> eventValues = new Dictionary<string, string>();
				eventValues.Add ("af_type", "silver");
				eventValues.Add ("af_currency", "USD");
				eventValues.Add ("af_revenue", values);
				eventValues.Add ("af_quantity", "1");
				
				AppsFlyer.trackRichEvent ("af_purchase", eventValues);
				Debug.Log("Appsflyer tracking events");
				//*** appsflyer code **//
				
				if(Values.amplitudeOn) {
					if(!ServerData.Instance.useAmazonIAP)
						Amplitude.Instance.logRevenue(Store_Canvas.purchasedStoreData.packId, 1, (double)Store_Canvas.purchasedStoreData.price, receiptString, receiptSignature);
					else
						Amplitude.Instance.logRevenue(Store_Canvas.purchasedStoreData.packId, 1, (double)Store_Canvas.purchasedStoreData.price, amazonReceiptId, amazonUserId);
				}
			}
			else if(Store_Canvas.purchasedStoreData.storeType == storePackType.featured) {
				ServerData.Instance.my_player.paidUser = true;
				ServerData.Instance.my_player.purchasedGold = ServerData.Instance.my_player.purchasedGold + tValue;;
				ServerData.Instance.my_player.AddGold(tValue);
				
				if(GameObject.Find ("TopBar_Canvas"))
					GameObject.Find ("TopBar_Canvas").GetComponent<TopBar_Canvas>().ChangeGold();
				
				Dictionary<string, object> paramz = new Dictionary<string, object>();
				paramz.Add("packId", Store_Canvas.purchasedStoreData.packId);
				paramz.Add("price", Store_Canvas.purchasedStoreData.price);
				Util.LogEvents(Values.al_inAppPurchaseCompleted, paramz);	

				Dictionary<string, object> paramz2 = new Dictionary<string, object>();
				paramz2.Add("location", "featuredCard");
				paramz2.Add("amount", tValue);
				Util.LogEvents(Values.al_goldEarned, paramz2);
				
				// Off the home screen, or without a specialPack, a featured purchase credits only
				// its gold.
				if(Application.loadedLevelName == Values.scenes[Values.scn_homeScreen] && specialPack != null) {
					OpenCardPackReward();
				}
				
				if(Values.amplitudeOn) {
					if(!ServerData.Instance.useAmazonIAP)
						Amplitude.Instance.logRevenue(Store_Canvas.purchasedStoreData.packId, 1, (double)Store_Canvas.purchasedStoreData.price, receiptString, receiptSignature);
					else
						Amplitude.Instance.logRevenue(Store_Canvas.purchasedStoreData.packId, 1, (double)Store_Canvas.purchasedStoreData.price, amazonReceiptId, amazonUserId);
				}
				
				//*** appsflyer code **//
				String values = Store_Canvas.purchasedStoreData.price.ToString();
				Dictionary<string, string> eventValues = new Dictionary<string, string>();
				eventValues.Add ("af_type", "gold");
				eventValues.Add ("af_currency", "USD");
				eventValues.Add ("af_revenue", values);
				eventValues.Add ("af_quantity", "1");
				
				AppsFlyer.trackRichEvent ("af_purchase", eventValues);
				Debug.Log("Appsflyer tracking events");
				//*** appsflyer code **//
			}
			// The history description follows the same sale rule as the credited value.
			string descri = Store_Canvas.purchasedStoreData.packDesc;
			if(Store_Canvas.purchasedStoreData.onSale)
				descri = Store_Canvas.purchasedStoreData.saleDesc;
				
			ServerData.Instance.store.SavePurchaseHistory(true, Store_Canvas.purchasedStoreData.packId, descri, string.Empty, e.Receipt);
		}
	}
	
	private void OpenCardPackReward() {

		Debug.Log ("Extra Card Pack Id: "+specialPack.extraCardPackId);
		string id = string.Empty;
		// Uses the pack's extra card pack id when set, otherwise the pack's own objectId, to
		// request rewards from the store; the coroutine then waits for them.
		if(specialPack.extraCardPackId != string.Empty)
			id = specialPack.extraCardPackId;
		else id =specialPack.objectId;
		
		if(id != string.Empty) {
			ServerData.Instance.store.GetCardPackRewards(id, ServerData.Instance.my_player.playerObjectId);
			StartCoroutine(OpenCardPack());
		}
	}
	
	private IEnumerator OpenCardPack () {

		// Polls once per frame until the store reports rewards; resetting the flag makes the next
		// request wait again.
		while(!ServerData.Instance.store.hasCardPackRewards) 
			yield return null;
		
		ServerData.Instance.store.hasCardPackRewards = false;
		
		// check for card rewards and open card pack window
		// 2. get the pack info
		int comPowerUpAmount = 0;
		int elitePowerUpAmount = 0;
		int lockAmount = 0;
		
		
		comPowerUpAmount = specialPack.commonPowerUps;
		elitePowerUpAmount = specialPack.elitePowerUps;
		lockAmount = specialPack.locksInCardPack;
		
		HomeScreenManager hsm = FindObjectOfType(typeof(HomeScreenManager)) as HomeScreenManager;
		GameObject cp_Window = Instantiate(Resources.Load<GameObject>("Prefabs/Store/CardPack_Panel_new")) as GameObject;
		// Parented with worldPositionStays false so the panel takes its layout from the home
		// screen's main panel.
		cp_Window.transform.SetParent(hsm.mainPanel.transform, false);
		CardPackPanel cpPanel = cp_Window.GetComponent<CardPackPanel>();
		// The card ids come from the store, while power-ups and locks come from specialPack.
		// specialPack is cleared afterwards, so a later featured purchase opens nothing unless a
		// new pack is set.
		cpPanel.Init(ServerData.Instance.store.cardPackRewardIds, comPowerUpAmount, elitePowerUpAmount, lockAmount);
		specialPack = null;
		
	}

	/// <summary>
	/// Grants a special pack without billing by adding itemValue as gold directly. It skips the
	/// sale value, paidUser, purchasedGold, analytics and purchase history, then opens the card
	/// reward on the home screen.
	/// </summary>
	public void TestPurchaseSpecialPack(StoreData specialCardPack) {
		if(Application.loadedLevelName == Values.scenes[Values.scn_homeScreen]) {
			YesNoButton window = FindObjectOfType(typeof(YesNoButton)) as YesNoButton;
			
			if(window != null) window.DestroyObj();
		}
		
		ServerData.Instance.my_player.AddGold(specialCardPack.itemValue);
		if(GameObject.Find ("TopBar_Canvas"))
			GameObject.Find ("TopBar_Canvas").GetComponent<TopBar_Canvas>().ChangeGold();
		
		specialPack = specialCardPack;
		
		if(Application.loadedLevelName == Values.scenes[Values.scn_homeScreen] && specialPack != null) {
			OpenCardPackReward();
		}
	}

}
