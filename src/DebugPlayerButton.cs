/*
 * A debug list button that carries a DebugPlayerData record and, when pressed, asks its
 * DebugPlayerLoader parent to select a player, a player card or a card, logging each choice
 * through DebugOutput.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugPlayerButton : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// Replaced through the PlayerData setter when the loader builds the button.
	/// </summary>
	private DebugPlayerData _data = new DebugPlayerData();

	public void OnButtonPressLoadCards()
	{
		// The flags are checked in this order, so only the first true one acts.
		if(_data.isPlayer)
		{
			_data.parent.DebugOutput("Loading cards for player " + _data.id + " " + _data.name);
			_data.parent.SelectPlayer(_data.id, _data.name, _data.deviceId);
		}
		else if(_data.isPlayerCard)
		{
			OnButtonPressSelectPlayerCard();
		}
		else if(_data.isCard)
		{
			OnButtonPressSelectCard();
		}
	}

	void OnButtonPressSelectPlayerCard()
	{
		_data.parent.DebugOutput("Selected player card " + _data.name + " " + _data.id);
		// The first argument is false for a player card and true for a plain card.
		_data.parent.ActivateButton(false, _data.id, _data.name);
	}

	public void OnButtonPressSelectCard()
	{
		_data.parent.DebugOutput("Selected card " + _data.name + " " + _data.id);
		_data.parent.ActivateButton(true, _data.id, _data.name);

		_data.parent.cardsText.text = "Selected " + _data.name;
	}

	public DebugPlayerData PlayerData 
	{
		get 
		{
			return _data;
		}
		
		set 
		{
			_data = value;
		}
	}
}

/// <summary>
/// Plain record that sets which kind of entry a debug button stands for and what ids and names it
/// passes to the loader.
/// </summary>
public class DebugPlayerData
{
	public DebugPlayerLoader parent;
	public string name;
	public string id;
	public CardMeta cardId;
	public bool isPlayer;
	public bool isPlayerCard;
	public bool isCard;
	public int buttonID;
	public string deviceId;
}
