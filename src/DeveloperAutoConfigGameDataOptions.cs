/*
 * Serializable settings for preparing game data: city name and level (default 1), resources to
 * add, path and mission to unlock, and a tutorial switch. In ToString, resourcesToAdd prints as
 * the array's type name rather than its items.
 */
using System;
using ElmeNex;
using UnityEngine;

[Serializable]
public class DeveloperAutoConfigGameDataOptions
{
    public string cityName;
    public int cityLevel = 1;
    public GFFResourcesCollection[] resourcesToAdd;
    public int pathToUnlock;
    public int missionToUnlock;
    public bool enableTutorials;

    public override string ToString()
    {
        return string.Format("CityName: {0}, CityLevel: {1}, ResourcesToAdd: {2}, PathToUnlock: {3}, MissionToUnlock: {4}, EnableTutorials: {5}", 
            cityName, cityLevel, resourcesToAdd, pathToUnlock, missionToUnlock, enableTutorials);
    }
}
