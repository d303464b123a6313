/*
 * Drives a loading overlay made of an Image on this object and a Text beneath it. LoadScreenOn
 * starts a coroutine that pulses both alphas down and back up, and the coroutine restarts itself
 * until LoadScreenOff clears the colors. LockScreen only stores a message and sets a flag. On the
 * next Update, the pulse stops and the message shows in black over a half-transparent black image.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LoadingScript : MonoBehaviour {

    public Color loadingTextColor; 
    public string loadText;
    public Sprite loadImageSprte;

    private Image loadI;
    private Text loadT;
    /// <summary>
    /// Captured in Awake from the Image so the pulse can keep its RGB and vary only the alpha.
    /// </summary>
    private Color loadImageColor;

    private bool isActive;
    private bool lockScreen;
	// Use this for initialization
	void Awake () {
        loadI = GetComponent<Image>();
        loadT = GetComponentInChildren<Text>();
        loadImageColor = loadI.color;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // The lock is applied here on the frame loop, not inside LockScreen. The flag is cleared
        // so each LockScreen call takes effect once.
        if(lockScreen)
        {
            lockScreen = false;
            StopAllCoroutines();
            loadT.text = loadText;
            loadT.color = Color.black;
            loadI.color = new Color(0, 0, 0, 0.5f);
        }
	}

    void Start()
    {
        loadI.sprite = loadImageSprte;
        loadT.text = loadText;
        loadT.color = loadingTextColor;
    }

    public void LoadScreenOn()
    {
        isActive = true;
        // Stopping first keeps two pulse loops from writing the same colors.
        StopAllCoroutines();
        StartCoroutine(animateLoadScreen());
    }

    public void LoadScreenOff()
    {
        isActive = false;
        StopAllCoroutines();
        loadI.color = Color.clear;
        loadT.color = Color.clear;
    }

    public void LockScreen(string message)
    {
        loadText = message;
        lockScreen = true;
    }

    IEnumerator animateLoadScreen()
    {
        if(isActive)
        {
            float i = .5f;
            // Alpha falls from 0.5 in 0.05 steps every 0.1 s, taking about a second, then climbs
            // back the same way.
            while (i > .05f)
            {
                loadI.color = new Color(loadImageColor.r, loadImageColor.g, loadImageColor.b, i);
                loadT.color = new Color(loadingTextColor.r, loadingTextColor.g, loadingTextColor.b, i);
                yield return new WaitForSeconds(.1f);
                i -= .05f;
            }
            i = .05f;
            while (i < .5f)
            {
                loadI.color = new Color(loadImageColor.r, loadImageColor.g, loadImageColor.b, i);
                loadT.color = new Color(loadingTextColor.r, loadingTextColor.g, loadingTextColor.b, i);
                yield return new WaitForSeconds(.1f);
                i += .05f;
            }
            StartCoroutine(animateLoadScreen());
        }
        
    }
}
