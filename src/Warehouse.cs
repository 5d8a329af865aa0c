/*
 * Looks up per-resource storage capacity from a table with one entry per level. Building levels
 * start at 1 while the table starts at 0, and level 0 or an out-of-range level gives capacity 0.
 */
using System;
using UnityEngine;

public class Warehouse : Building
{
	public WarehouseLevels[] storageLevels;

	[Serializable]
	public class WarehouseLevels
	{
		public GFFResourcesCollection[] resources;

		public int GetCapacity(ResourceTypes _resource)
		{
			int capacity = 0;

			// The first matching entry wins; an unlisted resource gives 0.
			for (int i = 0; i < resources.Length; i++)
			{
				if (_resource == resources[i].type)
				{
					capacity = resources[i].quantity;
					break;
				}
			}

			return capacity;
		}
	}

	public int GetCapacity(ResourceTypes _resource, int _level)
	{
		if (_level >= storageLevels.Length || _level < 0)
		{
			return 0;
		}
		else
		{
			return storageLevels[_level].GetCapacity(_resource);
		}
	}

	public int GetCapacity(ResourceTypes _resource)
	{
		if (GetLevel() > 0)
		{
			// For example, level 3 reads storageLevels[2].
			return GetCapacity(_resource, GetLevel() - 1);
		}
		else
		{
			return 0;
		}
	}
}
