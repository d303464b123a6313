using UnityEngine;

/// <summary>
/// The level-up show of the reward window (the scene's "levelUp" object): set to s_showGlare, it
/// shows the glare turning behind the new level for showTime seconds, then is complete.
/// </summary>
public class LevelUp : MonoBehaviour {

	public const int s_idle = 0;
	public const int s_showGlare = 1;
	public const int s_complete = 2;

	public SpriteRenderer glare;
	public TextMesh levelText;
	public float showTime = 2f;
	public float turnSpeed = 90f;	// degrees per second

	private int state = s_idle;
	private float timer;

	public void SetState(int s)
	{
		state = s;
		timer = 0;
		glare.gameObject.SetActive(s == s_showGlare);
		if (s == s_showGlare)
			levelText.text = "Level " + ServerData.Instance.my_player.level;
	}

	public bool isComplete()
	{
		return state == s_complete;
	}

	void Update()
	{
		if (state != s_showGlare)
			return;
		timer += Time.deltaTime;
		glare.transform.localEulerAngles = new Vector3(0, 0, timer * turnSpeed);
		if (timer >= showTime)
			SetState(s_complete);
	}
}
