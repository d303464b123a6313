// Stand-in for the Tapjoy Unity plugin (TapjoyUnity.Tapjoy): records and logs completed actions.
using System.Collections.Generic;
using UnityEngine;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static readonly List<string> Calls = new List<string>();

		public static void ActionComplete(string actionID)
		{
			Calls.Add(actionID);
			Debug.Log("Tapjoy.ActionComplete " + actionID);
		}
	}
}
