/// <summary>
/// What a store pack is paid with.
/// </summary>
public enum storePriceTypes {
	realMoney,
	gold,
	silver
}
