/*
 * Fighter component that holds thumbnail configs, looks one up by id, and refreshes each one in
 * turn.
 */
using UnityEngine;

public class FighterThumbnailConfigsArray :
	ThumbnailConfigsArray
{
	public FighterThumbnailConfig[] configs;

	public override ThumbnailConfig GetConfig( string _id )
	{	
		return SearchConfig<FighterThumbnailConfig>(_id, configs);
	}
	
	public override void RefreshAll()
	{
		foreach (FighterThumbnailConfig config in configs)
		{
			config.Refresh();
		}
	}
}
