using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Parse;

/// <summary>
/// Collections screen (on the "Script" object): one CollectionDetail row per collection of the
/// server data, in the state the player's claim records, level and season give; tabs show the rows of
/// one card type; claiming opens the reward window and records the claim.
/// </summary>
public class CardCollectionsManager : MonoBehaviour {

	// cards shown in all rows, counted by the rows as they fill
	public static int totalCardsAtBeginning;
	public static event Action OnTabChange;

	// covers the screen while the reward window is up; the window's close removes it
	public GameObject blocker;
	public Transform collectionPanel;

	List<CollectionDetail> rows = new List<CollectionDetail>();

	void Start () {
		totalCardsAtBeginning = 0;
		StartCoroutine(LoadCollections());
	}

	IEnumerator LoadCollections() {
		PlayerData player = ServerData.Instance.my_player;
		var recordsTask = ParseObject.GetQuery("playerCollections")
			.WhereEqualTo("playerId", ParseObject.CreateWithoutData("player", player.playerObjectId)).FindAsync();
		while(!recordsTask.IsCompleted)
			yield return null;
		if(!sUtil.isNotParseError(recordsTask))
			yield break;

		List<string> claimedIds = new List<string>();
		foreach(ParseObject p in recordsTask.Result)
		{
			PlayerCollectionData record = new PlayerCollectionData();
			record.loadFromServerObject(p);
			claimedIds.Add(record.collectionId);
		}

		// the rows are filled with the list hidden; showing it enables them, which starts the countdowns
		collectionPanel.gameObject.SetActive(false);
		foreach(CollectionsMeta collection in ServerData.Instance.collectionsList)
		{
			CollectionState state = CollectionState.AVAILABLE;
			if(claimedIds.Contains(collection.objectID))
				state = CollectionState.CLAIMED;
			else if(player.level < collection.unlockLevel || player.seasonIdx < collection.unlockSeason)
				state = CollectionState.LOCKED;

			GameObject rowObj = Instantiate(Resources.Load<GameObject>("Prefabs/Collections/CollectionDetail")) as GameObject;
			rowObj.transform.SetParent(collectionPanel, false);
			CollectionDetail row = rowObj.GetComponent<CollectionDetail>();
			row.rewardGold = collection.rewardGold;
			row.rewardSilver = collection.rewardSilver;
			row.unlockLevel = collection.unlockLevel;
			row.unlockSeason = collection.unlockSeason;
			row.Init(collection, state);
			rows.Add(row);

			PlayerCollectionData claim = new PlayerCollectionData();
			row.claimButton.onClick.AddListener(() => ClaimCollection(row, claim));
		}
		collectionPanel.gameObject.SetActive(true);
	}

	void ClaimCollection(CollectionDetail row, PlayerCollectionData claim) {
		blocker.SetActive(true);
		GameObject window = Instantiate(Resources.Load("Prefabs/RewardWindow")) as GameObject;
		window.name = "rewardWindow";
		window.GetComponent<RewardsPF>().init(row.rewardSilver, row.rewardGold, row.rewardXP, false, row.collMeta.rewardCard);
		TopBar_Canvas topBar = FindObjectOfType(typeof(TopBar_Canvas)) as TopBar_Canvas;
		if(topBar)
		{
			topBar.ChangeGold();
			topBar.ChangeSilver();
		}

		claim.saveOrCreateNewEntry(row.collectionID);
		row.collectionState = CollectionState.CLAIMED;
		row.UpdateCollectionState(CollectionState.CLAIMED);
		row.claimButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the rows whose cards are of the tab's card type; open sub-menus close.
	/// </summary>
	public void OnButtonPressTab(int type) {
		foreach(CollectionDetail row in rows)
			row.gameObject.SetActive(row.collectionType == type);
		if(OnTabChange != null)
			OnTabChange();
	}
}
