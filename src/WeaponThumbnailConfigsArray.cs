/*
 * Holds the weapon thumbnail configs, finds one by id through the base SearchConfig, and refreshes
 * each one in RefreshAll.
 */
using ZalvaLor.Nova;
using UnityEngine;

public class WeaponThumbnailConfigsArray : ThumbnailConfigsArray
{
	public WeaponThumbnailConfig[] configs;

	public override ThumbnailConfig GetConfig(string _id)
	{
		return this.SearchConfig<WeaponThumbnailConfig>(_id, this.configs);
	}

	public override void RefreshAll() 
	{
		foreach (var _conf in configs) 
		{
			_conf.Refresh();
		}
	}
}
