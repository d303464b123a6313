// Stand-in for the AppsFlyer Unity plugin (attribution): records and logs tracked events.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppsFlyer
{
	public static readonly List<string> Calls = new List<string>();

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		string call = eventName + " {" + string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value)) + "}";
		Calls.Add(call);
		Debug.Log("AppsFlyer.trackRichEvent " + call);
	}
}
