/// <summary>
/// Kind of card (CardMeta.type).
/// </summary>
public enum cardType {
	character,
	artifact
}
