using UnityEngine;

/// <summary>
/// Copies of a Vector3 with one component replaced.
/// </summary>
public static class VectorExtensions {

	public static Vector3 AssignVecY(this Vector3 v, float y) {
		return new Vector3(v.x, y, v.z);
	}

	public static Vector3 AssignVecZ(this Vector3 v, float z) {
		return new Vector3(v.x, v.y, z);
	}
}
