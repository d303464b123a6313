using UnityEngine;

/// <summary>
/// The music player ("musicObj", with an AudioSource). It is kept across scenes as Values.music,
/// so a scene opened directly (no music object) can tell. The clips are Resources "Music/NAME"
/// after Values.musicNames; the background music loops, the win and lose tunes play once.
/// </summary>
public class GameMusic : MonoBehaviour {

	private AudioSource source;

	void Awake()
	{
		source = GetComponent<AudioSource>();
		Values.music = gameObject;
		DontDestroyOnLoad(gameObject);
	}

	public void StartMusic(Values.musicNames music)
	{
		source.clip = Resources.Load<AudioClip>("Music/" + music);
		source.loop = music == Values.musicNames.newMusic;
		source.Play();
	}
}
