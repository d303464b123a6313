/// <summary>
/// Where a tutorial arrow points.
/// </summary>
public enum arrowDirection {
	up,
	down,
	left,
	right
}
