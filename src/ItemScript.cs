using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// One symbol of the match-3 board: its cell (i column, j row), its symbol type and the marks the
/// match check leaves on it. Row j sits j cell heights below Match3Mode.startPosVec.
/// </summary>
public class ItemScript : MonoBehaviour {

	public int i;
	public int j;
	public int type;
	public bool dropping;
	public bool removeHoriz;
	public bool removeVert;

	public float dropSpeed = 8f;	// world units per second
	public int frontOrder = 10;		// sorting order while picked up

	private Vector3 target;
	private Vector3 normalScale;

	void Awake()
	{
		normalScale = transform.localScale;
	}

	void Update()
	{
		if (dropping)
		{
			transform.position = Vector3.MoveTowards(transform.position, target, dropSpeed * Time.deltaTime);
			if (transform.position == target)
				dropping = false;
		}
	}

	/// <summary>
	/// Sends the symbol falling to the given row of its column, which becomes its j; dropping stays
	/// true until it is there.
	/// </summary>
	public void UpdatePositionTo(int row)
	{
		j = row;
		target = new Vector3(transform.position.x, Match3Mode.startPosVec.y - row * Match3Mode.cellHeight, transform.position.z);
		dropping = true;
	}

	/// <summary>
	/// Wobbles the symbol while a power-up waits for its target. It runs until Match3Mode.canShake
	/// is cleared (StopTheBoard), since StopCoroutine with a new enumerator stops nothing. Only the
	/// angle moves, so the cell positions stay exact.
	/// </summary>
	public IEnumerator Shake()
	{
		float t = 0;
		while (Match3Mode.canShake)
		{
			t += Time.deltaTime;
			transform.eulerAngles = new Vector3(0, 0, (float)Math.Sin(t * 30f) * 8f);
			yield return null;
		}
		transform.eulerAngles = Vector3.zero;
	}

	/// <summary>
	/// Lifts the picked symbol above the others, slightly larger.
	/// </summary>
	public void pushToFront()
	{
		renderer.sortingOrder = frontOrder;
		transform.localScale = new Vector3(1.1f, 1.1f, normalScale.z);
	}

	public void pushToNormal()
	{
		renderer.sortingOrder = 0;
		transform.localScale = normalScale;
	}
}
