using UnityEngine;

/// <summary>
/// Marks the reward window's MY CARDS button, which RewardsPF finds and turns on or off.
/// </summary>
public class RewardMyCardButton : MonoBehaviour {
}
