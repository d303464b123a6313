/*
 * Builds a list of power-up buttons under rectPanel once the server's player data is ready. It
 * adds an elite divider with one button per elite entry, then a common divider with one button per
 * common entry. Update polls until the player is valid and owns at least one power-up, and isReady
 * limits the build to one run. Each click passes the button's name, which is its position in its
 * list, and a flag for which list to OnButtonPressUsePowerUp.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class powerUpsDropdown : MonoBehaviour
{
    public enum GameType
    {
        matchThree,
        memoryMatch
    }

    private ServerData srvr;

    public GameObject dividerPanel;
    public GameObject itemButton;
    public GameObject rectPanel;
    
    /// <summary>
    /// Set when the list is built so Update does not build it again.
    /// </summary>
    private bool isReady;

    public GameType gameType;

    /// <summary>
    /// Buttons created for each list, in order.
    /// </summary>
    private List<GameObject> elites = new List<GameObject>();
    private List<GameObject> commons = new List<GameObject>();

	// Use this for initialization
	void Start ()
    {
        srvr = ServerData.Instance;
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Runs once, after the player is valid and has at least one power-up.
        if (srvr.my_player.isValid && !isReady && (srvr.my_player.elitePowerUps.Count > 0 || srvr.my_player.commonPowerUps.Count > 0))
        {
            isReady = true;
            CreateDropDown();
        }
	}

    private void CreateDropDown()
    {
        int i = 0;
        GameObject divider = (GameObject)Instantiate(dividerPanel);
        divider.SetActive(true);
        divider.GetComponentInChildren<Text>().text = "elite";
        // SetParent keeps the world transform, which can change the local scale under a scaled
        // canvas. Scales are reset to one for the clone and every child.
        divider.transform.SetParent(rectPanel.transform);
        divider.transform.localScale = Vector3.one;
        foreach (RectTransform rt in divider.GetComponentsInChildren<RectTransform>())
            rt.localScale = Vector3.one;
        foreach (int val in srvr.my_player.elitePowerUps)
        {
            GameObject newButton = (GameObject)Instantiate(itemButton);
            // The name and label are the zero-based position, so the second elite entry gets 1.
            newButton.name = i.ToString();
            newButton.SetActive(true);
            newButton.GetComponentInChildren<Text>().text = i.ToString();
            // newButton is declared inside the loop, so each listener reads its own button.
            newButton.GetComponent<Button>().onClick.AddListener(() => OnButtonPressUsePowerUp(newButton.name, true));
            newButton.transform.SetParent(rectPanel.transform);
            newButton.transform.localScale = Vector3.one;
            foreach (RectTransform rt in newButton.GetComponentsInChildren<RectTransform>())
                rt.localScale = Vector3.one;
            elites.Add(newButton);
            i++;
        }
        // Positions restart at 0 for commons, and the flag passed on click tells them apart from
        // elites.
        i = 0;
        GameObject divider2 = (GameObject)Instantiate(dividerPanel);
        divider2.SetActive(true);
        divider2.GetComponentInChildren<Text>().text = "common";
        divider2.transform.SetParent(rectPanel.transform);
        divider2.transform.localScale = Vector3.one;
        foreach (RectTransform rt in divider2.GetComponentsInChildren<RectTransform>())
            rt.localScale = Vector3.one;
        foreach (int val in srvr.my_player.commonPowerUps)
        {
            GameObject newButton = (GameObject)Instantiate(itemButton);
            newButton.name = i.ToString();
            newButton.SetActive(true);
            newButton.GetComponentInChildren<Text>().text = i.ToString();
            newButton.GetComponent<Button>().onClick.AddListener(() => OnButtonPressUsePowerUp(newButton.name, false));
            newButton.transform.SetParent(rectPanel.transform);
            newButton.transform.localScale = Vector3.one;
            foreach (RectTransform rt in newButton.GetComponentsInChildren<RectTransform>())
                rt.localScale = Vector3.one;
            commons.Add(newButton);
            i++;
        }
    }

    private void OnButtonPressUsePowerUp(string _val, bool _isElite)
    {
        // Turns the button name back into its list position.
        int i = int.Parse(_val);
    }
}
