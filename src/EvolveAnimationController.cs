using UnityEngine;

/// <summary>
/// The evolve animation: its two child cards (AnimatingCard) fly together; when they meet they set
/// collided, and the controller then shows the evolved card.
/// </summary>
public class EvolveAnimationController : MonoBehaviour {

	public static bool collided;

	public GameObject evolvedCard;	// hidden until the cards have met

	void Start()
	{
		collided = false;
	}

	void Update()
	{
		if (collided)
		{
			collided = false;
			evolvedCard.SetActive(true);
		}
	}
}
