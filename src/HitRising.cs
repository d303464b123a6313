using UnityEngine;

/// <summary>
/// The amount of a hit or heal over a card: shown where it was placed, it rises and fades out. The
/// same object serves every hit of its card, so it stays and is shown again by the next init.
/// </summary>
public class HitRising : MonoBehaviour {

	public float riseSpeed = 1f;	// world units per second
	public float showTime = 1f;		// seconds until it is gone

	private TextMesh text;
	private float alpha;

	void Awake()
	{
		text = GetComponent<TextMesh>();
		text.text = string.Empty;
	}

	public void init(string amount)
	{
		text.text = amount;
		alpha = 1f;
		setAlpha();
	}

	void Update()
	{
		if (alpha <= 0)
			return;
		transform.position = transform.position + new Vector3(0, riseSpeed * Time.deltaTime, 0);
		alpha -= Time.deltaTime / showTime;
		if (alpha <= 0)
		{
			alpha = 0;
			text.text = string.Empty;
		}
		setAlpha();
	}

	private void setAlpha()
	{
		text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
	}
}
