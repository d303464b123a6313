/// <summary>
/// Kind of store pack. The value indexes StoreMessage.itemSprites; generic (0) shows no item image.
/// </summary>
public enum storePackType {
	generic,
	gold,
	silver,
	energy,
	bp,
	featured,
	cardpack,
	powerUp,
	hidden
}
