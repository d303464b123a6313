/*
 * Holds the bundle version as a read-only static string.
 */
using UnityEngine;

public static class CurrentBundleVersion
{
	public static readonly string version = "1.0.2";
}
