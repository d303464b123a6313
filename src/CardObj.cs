using UnityEngine;

/// <summary>
/// A card on the board or in the reward window: its image (the SpriteRenderer on this object),
/// its match-3 symbol and its health. Hits and heals are multiples of one standard hit, a tenth of
/// the user card's max health, so the opponents (about half the user's health, see
/// Match3Mode.initGame) fall after fewer hits than the user.
/// </summary>
public class CardObj : MonoBehaviour {

	// Share of the user card's max health one standard (1x) hit or heal is worth.
	const float hitShare = 0.1f;

	public GameObject symbol;		// child "symbol": the card's match-3 symbol
	public TextMesh healthText;		// child 1: the health number
	public GameObject freeze;		// the frost overlay of battle cards (artifact cards have none)

	public CardMeta cardMeta;
	public Match3Mode m3;
	public HitRising hitAmtObj;
	public int idx;

	public int health;
	public int maxHealth;
	public bool healthDeath;
	public int symbolType;

	private bool showingBack;
	private Sprite frontSprite;

	/// <summary>
	/// Takes the card's data: its defense is its health, and its meta's symbol (counted from 1)
	/// gives the symbol index into Values.symbolNames.
	/// </summary>
	public void init(CardData card)
	{
		cardMeta = card.cardMeta;
		maxHealth = card.defense;
		health = maxHealth;
		healthDeath = false;
		symbolType = cardMeta.symbolType - 1;
		cardMeta.loadImageToSprite(GetComponent<SpriteRenderer>(), null, card.stage > 0 ? card.stage - 1 : 0);
		// Artifact cards carry no symbol.
		if (symbol != null && symbolType >= 0)
			symbol.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/Match3Symbols/i_" + Values.symbolNames[symbolType]);
		showHealth();
	}

	/// <summary>
	/// Health points a multiple of the standard hit is worth. A hit cannot take more than the
	/// health left, so the amount shown is the amount lost.
	/// </summary>
	public int getMatch3Amount(float multiplier, bool isHit)
	{
		int amount = (int)(multiplier * m3.userCard.maxHealth * hitShare + 0.5f);
		if (isHit && amount > health)
			amount = health;
		return amount;
	}

	/// <summary>
	/// Lowers health, shows the amount rising from the card, and marks the card dead at 0. Every
	/// landed hit asks Match3Mode to check for the end of the game.
	/// </summary>
	public void Hit(float amount)
	{
		int lost = getMatch3Amount(amount, true);
		health -= lost;
		if (hitAmtObj != null)
		{
			hitAmtObj.transform.position = transform.position;
			hitAmtObj.init("-" + lost);
		}
		if (health <= 0)
		{
			healthDeath = true;
			setAlpha(.5f);
		}
		showHealth();
		m3.checkGameState = true;
	}

	public void Heal(float amount)
	{
		health += getMatch3Amount(amount, false);
		if (health > maxHealth)
			health = maxHealth;
		showHealth();
	}

	/// <summary>
	/// Opponents in match-3 only take hits: their card is no tap target.
	/// </summary>
	public void disableAttack()
	{
		Collider col = GetComponent<Collider>();
		if (col != null)
			col.enabled = false;
	}

	/// <summary>
	/// Turns the card to its other side: the card back (its parts hidden) or the face it had.
	/// </summary>
	public void flipSides()
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (!showingBack)
		{
			frontSprite = sr.sprite;
			sr.sprite = Resources.Load<Sprite>("backcard");
		}
		else
		{
			sr.sprite = frontSprite;
		}
		showingBack = !showingBack;
		foreach (Transform child in transform)
			child.gameObject.SetActive(!showingBack);
	}

	/// <summary>
	/// Puts every renderer of the card on a sorting layer; layer indexes Util.layersArray.
	/// </summary>
	public void pushToCustomLayer(int layer)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
			r.sortingLayerName = Util.layersArray[layer];
	}

	public void setAlpha(float a)
	{
		foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
			sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, a);
	}

	private void showHealth()
	{
		if (healthText != null)
			healthText.text = health.ToString();
	}
}
