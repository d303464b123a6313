using UnityEngine;

/// <summary>
/// Reports achievement progress (0..100) to the platform's game service.
/// </summary>
public class GameCenterUtil {

	public static void ReportAchievement(string achievementId, double progress){
		Debug.Log("Achievement " + achievementId + ": " + progress);
	}
}
