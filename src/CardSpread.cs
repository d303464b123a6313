using UnityEngine;

/// <summary>
/// The cards of a level-up or season reward, spread out from a corner (StartingPointForCardSpread:
/// a title text with the cards as children). It flies to the screen centre at its depth offsetZ
/// while the cards fan out side by side; after holdTime the reward window goes on counting
/// (RewardsPF.PrepareToDropWindow) and it is removed.
/// </summary>
public class CardSpread : MonoBehaviour {

	public bool leveledUp;
	public int canGetSeasonReward;	// 1 mid-season, 2 end-of-season reward, 0 none
	public float offsetZ;

	public float speed = 15f;		// world units per second
	public float cardSpacing = 2f;
	public float holdTime = 2f;

	private float timer;

	void Start()
	{
		GetComponent<TextMesh>().text = leveledUp ? "Level Up!" : canGetSeasonReward == 1 ? "Mid Season Reward" : "Season Reward";
		// the reward tier shown is claimed: the next tier of the season is the one to earn
		PlayerData player = ServerData.Instance.my_player;
		if (canGetSeasonReward > 0)
		{
			System.Collections.Generic.List<int> claimed = canGetSeasonReward == 1 ? player.seasonMiddleRewardClmd : player.seasonRewardClaimed;
			while (claimed.Count < player.seasonIdx)
				claimed.Add(0);
			claimed[player.seasonIdx - 1]++;
			player.savePlayer();
		}
	}

	void Update()
	{
		Vector3 centre = new Vector3(0, 0, offsetZ);
		transform.position = Vector3.MoveTowards(transform.position, centre, speed * Time.deltaTime);
		foreach (Transform card in transform)
		{
			Vector3 spot = new Vector3((card.GetSiblingIndex() - (transform.childCount - 1) / 2f) * cardSpacing, 0, 0);
			card.localPosition = Vector3.MoveTowards(card.localPosition, spot, speed * Time.deltaTime);
		}
		if (transform.position != centre)
			return;
		timer += Time.deltaTime;
		if (timer >= holdTime)
		{
			RewardsPF window = FindObjectOfType(typeof(RewardsPF)) as RewardsPF;
			window.PrepareToDropWindow();
			Destroy(gameObject);
		}
	}
}
