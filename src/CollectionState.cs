/// <summary>
/// States of a collection row: claimed if the player has a claim record, locked below its unlock
/// level or season, otherwise available.
/// </summary>
public enum CollectionState {
	LOCKED,
	AVAILABLE,
	CLAIMED
}
