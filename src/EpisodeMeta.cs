using System.Collections.Generic;

/// <summary>
/// An episode of a season: its locations in order.
/// </summary>
public class EpisodeMeta {
	public List<LocationMeta> locationsList = new List<LocationMeta>();
}
