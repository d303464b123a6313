// Stand-in for the Amplitude Unity SDK (analytics): records and logs what it is given.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Records each call as a line in Calls and writes it to the Unity log; unlike the real SDK, it
/// sends nothing to Amplitude.
/// </summary>
public class Amplitude
{
	public static Amplitude Instance { get; } = new Amplitude();

	public readonly List<string> Calls = new List<string>();

	public void setUserId(string userId)
	{
		Record("setUserId " + userId);
	}

	public void setUserProperties(IDictionary<string, object> properties)
	{
		Record("setUserProperties " + Text(properties));
	}

	public void logEvent(string eventName, IDictionary<string, object> eventProperties)
	{
		Record("logEvent " + eventName + " " + Text(eventProperties));
	}

	public void logRevenue(string productId, int quantity, double price, string receipt, string receiptSignature)
	{
		Record("logRevenue " + productId + " x" + quantity + " " + price + " receipt=" + receipt + " signature=" + receiptSignature);
	}

	void Record(string call)
	{
		Calls.Add(call);
		Debug.Log("Amplitude." + call);
	}

	static string Text(IDictionary<string, object> d)
	{
		return d == null ? "{}" : "{" + string.Join(", ", d.Select(p => p.Key + "=" + p.Value)) + "}";
	}
}
