using UnityEngine;
using System.Collections;

/// <summary>
/// The combo count ("2X") over the board. Match3Mode sets the text and runs Fade; the text is
/// cleared at the end so the same count shows again on a later turn.
/// </summary>
public class ComboTextFade : MonoBehaviour {

	public TextMesh comboText;
	public float fadeTime = 1f;

	private int fades;

	public void init()
	{
		if (comboText == null)
			comboText = GetComponent<TextMesh>();
		comboText.color = new Color(comboText.color.r, comboText.color.g, comboText.color.b, 1f);
	}

	/// <summary>
	/// Fades the text out. A newer Fade (the next combo of a cascade) takes over from a running
	/// one.
	/// </summary>
	public IEnumerator Fade()
	{
		int fade = ++fades;
		float a = 1f;
		while (a > 0 && fade == fades)
		{
			a -= Time.deltaTime / fadeTime;
			comboText.color = new Color(comboText.color.r, comboText.color.g, comboText.color.b, a);
			yield return null;
		}
		if (fade == fades)
			comboText.text = string.Empty;
	}
}
