using UnityEngine;
using System;

/// <summary>
/// Button of the episode map that switches to the event season (season 0), shown only when the
/// server has an event season and the player is elsewhere and past the quest tutorial.
/// </summary>
public class EventQuests : MonoBehaviour {

	public GameObject eventButton;

	Action onPress;

	public void init(Action callback) {
		onPress = callback;
	}

	public void checkShowButton() {
		PlayerData player = ServerData.Instance.my_player;
		eventButton.SetActive(ServerData.Instance.eventSeasonCountOffset > 0 && player.seasonIdx != 0 && player.questTutDone);
	}

	public void OnButtonPressEvent() {
		onPress();
	}
}
