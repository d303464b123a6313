// Stand-in for the Twitter posting plugin (TwitterSNS): records and logs posts and log-outs.
using System.Collections.Generic;
using UnityEngine;

public class TwitterSNS
{
	static readonly TwitterSNS instance = new TwitterSNS();

	public readonly List<string> Calls = new List<string>();
	public readonly List<byte[]> Images = new List<byte[]>();

	public static TwitterSNS Instance()
	{
		return instance;
	}

	public void PostImage(byte[] image, string message)
	{
		string call = "PostImage " + image.Length + " bytes: " + message;
		Calls.Add(call);
		Images.Add(image);
		Debug.Log("TwitterSNS." + call);
	}

	public void Logout()
	{
		Calls.Add("Logout");
		Debug.Log("TwitterSNS.Logout");
	}
}
