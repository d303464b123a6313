using UnityEngine;

/// <summary>
/// A shot of the match-3 attack: it flies from one card to the other along an arc bent by the
/// given offset, hits its target on arrival, then reports complete and is removed.
/// </summary>
public class ArcShot : MonoBehaviour {

	public float flightTime = .6f;	// seconds from card to card
	public bool complete;

	private CardObj target;
	private Vector3 start;
	private Vector3 bend;
	private float hitBonus;
	private float comboBonus;
	private bool bonusAttack;
	private float t;
	private bool flying;

	/// <summary>
	/// hitBonus and comboBonus are multiples of a standard hit (see CardObj). A bonus attack (the
	/// opponent's own symbol was matched) is labelled so under the hit; tutorial shots, the
	/// player's shots in a first round, hit twice as hard.
	/// </summary>
	public void initAttack(CardObj from, CardObj to, Vector3 arc, float hitBonus, float comboBonus, bool bonusAttack, bool tutorial)
	{
		target = to;
		start = from.transform.position;
		transform.position = start;
		bend = (start + to.transform.position) / 2f + arc;
		this.hitBonus = tutorial ? hitBonus * 2f : hitBonus;
		this.comboBonus = tutorial ? comboBonus * 2f : comboBonus;
		this.bonusAttack = bonusAttack;
		t = 0;
		complete = false;
		flying = true;
	}

	void Update()
	{
		if (!flying)
			return;
		t += Time.deltaTime / flightTime;
		if (t > 1f)
			t = 1f;
		// Quadratic curve from the shooter through the bend toward the target.
		Vector3 end = target.transform.position;
		transform.position = start * ((1 - t) * (1 - t)) + bend * (2 * (1 - t) * t) + end * (t * t);
		if (t >= 1f)
		{
			flying = false;
			int before = target.health;
			target.Hit(hitBonus + comboBonus);
			if (bonusAttack && target.hitAmtObj != null)
				target.hitAmtObj.init("-" + (before - target.health) + System.Environment.NewLine + "Bonus");
			complete = true;
			Destroy(gameObject);
		}
	}
}
