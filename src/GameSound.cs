using UnityEngine;

/// <summary>
/// The sound effects player ("soundObj", with an AudioSource whose volume is the effects volume).
/// </summary>
public class GameSound : MonoBehaviour {

	public AudioClip a_button;
	public AudioClip a_cardDetail;
	public AudioClip a_cardReward;
	public AudioClip a_silverReward;
	public AudioClip a_match3Attack;

	private AudioSource source;

	void Awake()
	{
		source = GetComponent<AudioSource>();
	}

	public void PlayButtonSound()
	{
		play(a_button);
	}

	public void PlayCardDetailSound()
	{
		play(a_cardDetail);
	}

	public void PlayCardRewardSound()
	{
		play(a_cardReward);
	}

	public void PlayMatch3Attack()
	{
		play(a_match3Attack);
	}

	/// <summary>
	/// The coins counting up; looped, it runs until StopSilverSound.
	/// </summary>
	public void PlaySilverRewardSound(bool loop)
	{
		source.clip = a_silverReward;
		source.loop = loop;
		source.Play();
	}

	public void StopSilverSound()
	{
		source.Stop();
	}

	private void play(AudioClip clip)
	{
		AudioSource.PlayClipAtPoint(clip, transform.position, source.volume);
	}
}
