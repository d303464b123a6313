using UnityEngine;
using System.Threading.Tasks;
using Parse;

/// <summary>
/// Parse helpers.
/// </summary>
public class sUtil {

	/// <summary>
	/// The objectId of the object a pointer field points at.
	/// </summary>
	public static string getParsePointerId(ParseObject p, string key) {
		return p.Get<ParseObject>(key).ObjectId;
	}

	/// <summary>
	/// True when the task ended without an error; a failed or cancelled task is logged.
	/// </summary>
	public static bool isNotParseError(Task t) {
		if (t.IsFaulted || t.IsCanceled) {
			Debug.Log("Parse error: " + (t.Exception != null ? t.Exception.ToString() : "cancelled"));
			return false;
		}
		return true;
	}
}
