/*
 * Pushes a card sideways toward the centre after it has existed for two seconds. When it hits
 * anything, it destroys both itself and the other object and raises the static collided flag on
 * EvolveAnimationController.
 */
using UnityEngine;

public class AnimatingCard : MonoBehaviour {

    public float timer;

    int directionIndicator;

    Rigidbody2D rigid;
    BoxCollider2D collider;
    SpriteRenderer sprite;

    EvolveAnimationController evolveAnimController;

	// Use this for initialization
	void Start () {
        timer = 0f;
        rigid = GetComponent<Rigidbody2D>();
        collider = GetComponent<BoxCollider2D>();
        evolveAnimController = GetComponentInParent<EvolveAnimationController>();

        // The card is pushed toward x = 0: a card on the right gets -1 and a card on the left gets
        // +1. A card starting exactly at x = 0 keeps 0 and never moves.
        if (this.transform.position.x > 0)
        {
            directionIndicator = -1;
        }
        if (this.transform.position.x < 0)
        {
            directionIndicator = 1;
        }
	}
	
	// Update is called once per frame
	void Update () {
        timer = timer + Time.deltaTime;
	}

    void FixedUpdate()
    {
        if (timer >= 2f)
        {
            // The force is applied on every physics step, so the card keeps speeding up until it
            // collides.
            rigid.AddForce(Vector2.right * (float)directionIndicator * 100f);
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        Destroy(this.gameObject);
        Destroy(collision.collider.gameObject);
        EvolveAnimationController.collided = true;
    }
}
