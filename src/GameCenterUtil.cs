using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reports achievement progress (0..100) to the platform's game service.
/// </summary>
public class GameCenterUtil {

	public static List<string> reported = new List<string>();

	public static void ReportAchievement(string achievementId, double progress){
		reported.Add(achievementId + " " + progress);
		Debug.Log("Achievement " + achievementId + ": " + progress);
	}
}
