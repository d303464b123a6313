using System.Collections.Generic;

/// <summary>
/// A season of quests: episodes, each with locations, each with sub-locations.
/// </summary>
public class SeasonMeta {
	public List<EpisodeMeta> myEpisodes = new List<EpisodeMeta>();

	/// <summary>
	/// Puts the sub-location under its episode and location, creating them as needed. Sub-locations
	/// are added in their order within the location.
	/// </summary>
	public void AddSubLocation(SubLocationMeta sub){
		while(myEpisodes.Count <= sub.episode)
			myEpisodes.Add(new EpisodeMeta());
		List<LocationMeta> locations = myEpisodes[sub.episode].locationsList;
		while(locations.Count <= sub.location)
			locations.Add(new LocationMeta());
		locations[sub.location].subLocations.Add(sub);
	}
}
