/*
 * Runs a countdown on this object's Text, from the current server time to the expiry time, and
 * calls HandleExpiredCollections on the linked collection row when it finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TimerScript : MonoBehaviour {

    public bool isTimer;
    public DateTime timer;
    public CollectionDetail collDetail;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        
	}

    void OnEnable()
    {
        // Only set up when CollectionDetail.ActivateTimer has supplied the expiry time and the
        // owner before this runs.
        if (isTimer)
        {
            TimeSpan difference = timer.Subtract(ServerData.Instance.GetCurrentServerTime());
            float seconds = (float)difference.TotalSeconds;
            StartCoroutine(Util.CountDown(seconds, gameObject.GetComponent<Text>(), delegate ()
            {
                collDetail.HandleExpiredCollections(); //callback action

            }, "expires in: ", false, null, true, true));
        }
    }

    void OnDisable()
    {
    }
}
