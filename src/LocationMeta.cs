using System.Collections.Generic;

/// <summary>
/// A location of an episode: its sub-locations (the quests that are played) in order.
/// </summary>
public class LocationMeta {
	public List<SubLocationMeta> subLocations = new List<SubLocationMeta>();
}
