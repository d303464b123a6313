/*
 * Caches the Button on this object and the first Text under it at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class refreshButton : MonoBehaviour {

    private Button rButton;
    private Text rTimerText;
    

	// Use this for initialization
	void Start ()
    {
        rButton = GetComponent<Button>();
        rTimerText = GetComponentInChildren<Text>();

	}
}
