using UnityEngine;

/// <summary>
/// Fades its object (sprite, text or canvas group) after a delay: startTimer counts the delay down
/// to 0, then the alpha runs to its end over fadeTime. An object faded out is switched off; it may
/// also rise while it fades (the "-10" of a hint).
/// </summary>
public class FadeOut : MonoBehaviour {

	public float delay = 2f;
	public float fadeTime = 1f;
	public float riseSpeed;		// world units per second
	public float startTimer;

	private float alpha = 1f;
	private bool fadeOut;
	private bool fading;

	/// <summary>
	/// Starts from full (fading out) or from nothing (fading in).
	/// </summary>
	public void init(bool fadeOut)
	{
		this.fadeOut = fadeOut;
		alpha = fadeOut ? 1f : 0f;
		startTimer = delay;
		fading = true;
		setAlpha();
	}

	public float getCurrentAlpha()
	{
		return alpha;
	}

	void Update()
	{
		if (!fading)
			return;
		if (startTimer > 0)
		{
			startTimer -= Time.deltaTime;
			if (startTimer < 0)
				startTimer = 0;
			return;
		}
		transform.position = transform.position + new Vector3(0, riseSpeed * Time.deltaTime, 0);
		alpha += (fadeOut ? -Time.deltaTime : Time.deltaTime) / fadeTime;
		if (alpha <= 0 || alpha >= 1)
		{
			alpha = fadeOut ? 0f : 1f;
			fading = false;
		}
		setAlpha();
		if (!fading && fadeOut)
			gameObject.SetActive(false);
	}

	private void setAlpha()
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (sr != null)
			sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);
		TextMesh text = GetComponent<TextMesh>();
		if (text != null)
			text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
		CanvasGroup group = GetComponent<CanvasGroup>();
		if (group != null)
			group.alpha = alpha;
	}
}
