using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Static helpers: scene loading, analytics, the physical back button, touch handling, countdown
/// texts, aspect fitting, vector helpers and sorting layers.
/// </summary>
public class Util {

	// Sorting layers, from back to front; the layer numbers index layersArray.
	public static string sortingLayer3 = "Layer3";
	public static string sortingLayer4 = "Layer4";
	public static string sortingLayer5 = "Layer5";
	public static string sortingLayer6 = "Layer6";
	public static string sortingLayer7 = "Layer7";
	public static string sortingLayer8 = "Layer8";
	public static string sortingLayer9 = "Layer9";
	public static string[] layersArray = { "Default", "Layer1", "Layer2", sortingLayer3, sortingLayer4,
		sortingLayer5, sortingLayer6, sortingLayer7, sortingLayer8, sortingLayer9 };
	public static int l_rewardsParticles = 8;
	public static int l_rewardsObjects = 9;

	// The layout is made for a 4:3 screen; aspectPos stretches it to the camera's aspect.
	const float designAspect = 4f / 3f;

	// The scene that was open before the last loadScene; until then the home screen.
	public static string backButtonLastScene = Values.scenes[Values.scn_homeScreen];

	// What the physical (Android) back button closes instead of leaving the scene; read by BackButton.
	public static Action closeDialogCallback;

	// True in the frame a touch began (set by handleTouch).
	public static bool tapPressed;

	public static void loadScene(string name) {
		backButtonLastScene = Application.loadedLevelName;
		ResetPhysicalBackButton();
		Application.LoadLevel(name);
	}

	public static void LogEvents(string eventName, Dictionary<string, object> parameters = null) {
		if (Values.amplitudeOn)
			Amplitude.Instance.logEvent(eventName, parameters);
	}

	public static void logD(string msg) {
		Debug.Log(msg);
	}

	public static void AddCloseDialogToBackButton(Action callback) {
		closeDialogCallback = callback;
	}

	public static void ResetPhysicalBackButton() {
		closeDialogCallback = null;
	}

	/// <summary>
	/// Reads the first touch; true (and tapPressed) in the frame it begins. Its screen position is
	/// Input.mousePosition, where Unity mirrors the first touch.
	/// </summary>
	public static bool handleTouch() {
		tapPressed = Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began;
		return tapPressed;
	}

	public static void resetTouch() {
		tapPressed = false;
	}

	/// <summary>
	/// Casts a ray from the camera through the touch point, up to dist world units.
	/// </summary>
	public static bool checkForHit(out RaycastHit hit, int dist) {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		return Physics.Raycast(ray, out hit, dist);
	}

	/// <summary>
	/// Fits an object placed for a 4:3 screen to the camera's aspect: widens it (scaleX), moves it
	/// out from the centre in x (moveX), and also scales its height to keep its shape (scaleY).
	/// </summary>
	public static void aspectPos(GameObject obj, bool scaleX = true, bool moveX = true, bool scaleY = false) {
		float ratio = Camera.main.aspect / designAspect;
		Vector3 scale = obj.transform.localScale;
		if (scaleX)
			scale.x *= ratio;
		if (scaleY)
			scale.y *= ratio;
		obj.transform.localScale = scale;
		if (moveX) {
			Vector3 pos = obj.transform.position;
			float centerX = Camera.main.transform.position.x;
			pos.x = centerX + (pos.x - centerX) * ratio;
			obj.transform.position = pos;
		}
	}

	public static Vector3 AssignVec(GameObject obj, float x, float y) {
		return new Vector3(x, y, obj.transform.position.z);
	}

	public static Vector3 AssignVec(Vector3 v, float x, float y) {
		return new Vector3(x, y, v.z);
	}

	public static Vector3 CopyVec(Vector3 v, float xOffset) {
		return new Vector3(v.x + xOffset, v.y, v.z);
	}

	public static Vector3 MultiplyVec(Vector3 v, float f) {
		return v * f;
	}

	/// <summary>
	/// Seconds from the server's current time until end (negative once it has passed).
	/// </summary>
	public static float GetRemainingTimeInSeconds(DateTime end) {
		return (float)end.Subtract(ServerData.Instance.GetCurrentServerTime()).TotalSeconds;
	}

	/// <summary>
	/// Shows prefix + the time left on text every frame until it runs out, then shows expiredText
	/// (if given) and calls onExpire. The time reads [Nd ][HH:]MM[:SS]; the largest unit shown
	/// holds the whole remainder (without hours, minutes can pass 59).
	/// </summary>
	public static IEnumerator CountDown(double seconds, Text text, Action onExpire, string prefix,
		bool showDays = false, string expiredText = null, bool showHours = true, bool showSeconds = true) {
		double remaining = seconds;
		while (remaining > 0) {
			if (text != null)
				text.text = prefix + FormatTime(remaining, showDays, showHours, showSeconds);
			yield return null;
			remaining -= Time.deltaTime;
		}
		if (text != null)
			text.text = expiredText != null ? expiredText : prefix + FormatTime(0, showDays, showHours, showSeconds);
		if (onExpire != null)
			onExpire();
	}

	static string FormatTime(double seconds, bool showDays, bool showHours, bool showSeconds) {
		long left = (long)Math.Ceiling(seconds);
		string s = string.Empty;
		if (showDays) {
			long days = left / 86400;
			left %= 86400;
			if (days > 0)
				s = days + "d ";
		}
		if (showHours) {
			s += (left / 3600).ToString("00") + ":";
			left %= 3600;
		}
		s += (left / 60).ToString("00");
		if (showSeconds)
			s += ":" + (left % 60).ToString("00");
		return s;
	}

	/// <summary>
	/// The player level that opens a season (from season 2 on).
	/// </summary>
	public static int getSeasonLevelUnlockValue(int season) {
		return Values.season2UnlockLevel + (season - 2) * Values.seasonUnlockLevelOffset;
	}
}
