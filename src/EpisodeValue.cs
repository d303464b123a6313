/*
 * Shows a countdown to an episode's unlock date in a text whose parent is visible only while time
 * remains. The parent is hidden as soon as the date has already passed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class EpisodeValue : MonoBehaviour {
    public int episodeValue;
    public Text episodeTimeText;
	// Use this for initialization
	void Start () {
	
	}

    public void setEpisodeTimerText(DateTime endDate)
    {
        float seconds = Util.GetRemainingTimeInSeconds(endDate);
        if (seconds > 0)
        {
            episodeTimeText.transform.parent.gameObject.SetActive(true);
            // disableLockOnExpire is handed to Util.CountDown as its expiry callback.
            StartCoroutine(Util.CountDown(seconds, episodeTimeText, disableLockOnExpire, string.Empty, true, null, true, false));
        }
        else
        {
            // A date that is now or already past hides the countdown at once, without starting a
            // coroutine.
            disableLockOnExpire();
        }
    }

    void disableLockOnExpire()
    {
        episodeTimeText.transform.parent.gameObject.SetActive(false);
    }
	// Update is called once per frame
	void Update () {
	
	}
}
