using UnityEngine;
using System;

/// <summary>
/// Tutorial or season arrow that bounces from its place toward where it points (setPositon sets
/// the place, in its parent's space).
/// </summary>
public class arrowBounce : MonoBehaviour {

	public arrowDirection arrowPointingTo;
	public float distance = .3f;	// how far one bounce goes
	public float speed = 6f;

	private Vector3 basePos;
	private float timer;

	void Awake()
	{
		basePos = transform.localPosition;
	}

	void Update()
	{
		timer += Time.deltaTime;
		float d = (float)Math.Abs(Math.Sin(timer * speed)) * distance;
		transform.localPosition = basePos + direction() * d;
	}

	public void setPositon(Vector3 pos)
	{
		basePos = pos;
		resetPos();
	}

	/// <summary>
	/// Back at its place, the bounce starting over.
	/// </summary>
	public void resetPos()
	{
		timer = 0;
		transform.localPosition = basePos;
	}

	private Vector3 direction()
	{
		switch (arrowPointingTo)
		{
			case arrowDirection.up: return new Vector3(0, 1, 0);
			case arrowDirection.down: return new Vector3(0, -1, 0);
			case arrowDirection.left: return new Vector3(-1, 0, 0);
			default: return new Vector3(1, 0, 0);
		}
	}
}
