/*
 * Describes one map path: its mission points, chest points, clouds, caravan transform and unlock
 * flag. Toggle shows or hides the missions and, when locking, turns the covering clouds fully
 * opaque again. ClearClouds fades those clouds out.
 */
using GladiatorManager.Enums;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Everything that is in a map
/// </summary>
[System.Serializable]
public class MissionPath
{
    public string id;
    public int availableAtCaravanDistance;
    public bool isUnlocked;
    public Transform missionsParent;
    public Transform cloudsParent;

    public CampaignMapMission[] campaignMissions;
    public RandomMapMission[] randomMissions;
    public RandomMapMission[] singlePlayerEvents;
    public MapMission[] otherMissions;

    public Transform[] chestSpawnPoints;
    public MissionChestInMap[] missionChests;

    public Transform caravanTransform;

    /// <summary>
    /// isUnlocked mirrors the argument. The cloud reset runs only when locking and skips children
    /// that carry an EasyFontTextMesh.
    /// </summary>
    public void Toggle(bool _toggle)
    {
        missionsParent.gameObject.SetActive(_toggle);

        if (cloudsParent != null && !_toggle)
        {
            foreach (Transform child in cloudsParent)
            {
                if(child.gameObject.GetComponent<EasyFontTextMesh>() == null)
                {

                    // Renderer.material gives a per-renderer instance, so the alpha reset affects
                    // only this cloud and undoes the fade from ClearClouds.
                    Material cloudMaterial = child.gameObject.GetComponent<Renderer>().material;
                    cloudMaterial.color = new Color(cloudMaterial.color.r, cloudMaterial.color.g, cloudMaterial.color.b, 1);
                
                    child.gameObject.SetActive(true);
                }
            }
        }

        isUnlocked = _toggle;
    }

    public CampaignMapMission FindCampaignMission(string _id)
    {
        CampaignMapMission result = null;
        // There is no break, so when several missions share the name the last one is returned;
        // null if none match.
        for (int i = 0; i < this.campaignMissions.Length; i++)
        {
            if (campaignMissions[i].mission.GetName() == _id)
            {
                result = campaignMissions[i];
            }
        }
        return result;
    }

    public void ClearClouds(float _time)
    {
        // Plain clouds fade their material alpha over _time and are then deactivated. Text
        // children tween a local alpha from 1 to 0 over a fixed 1 second, whatever _time is, and
        // ChangeAlpha applies it on each update.
        foreach (Transform child in cloudsParent)
        {
            EasyFontTextMesh textMesh = child.gameObject.GetComponent<EasyFontTextMesh>();

            if (textMesh == null)
            {
                child.gameObject.GetComponent<Renderer>().material.DOFade(0, _time).OnComplete(() => child.gameObject.SetActive(false));
                continue;
            }

            float textAlphaValue = 1;

            DOTween.To
            (
                () => textAlphaValue,
                x => textAlphaValue = x,
                0,
                1
            ).OnComplete( () => child.gameObject.SetActive(false) ).OnUpdate( () => textMesh.ChangeAlpha(textAlphaValue) );
        }
    }

    public List<MapMission> GetPlayerMissions()
    {
        List<MapMission> playerTypeMissions = new List<MapMission>();

        foreach (var item in otherMissions)
        {
            if (item.mission.type == MatchTypes.MULTIPLAYER)
            {
            }
        }

        return playerTypeMissions;
    }

    /// <summary>
    /// Gets all the available MapMission buttons filling all campaign missions and player based missions
    /// </summary>
    /// <returns></returns>
    public List<MapMission> GetAvailableMissionButtons(bool _getFullPath)
    {
        // Campaign missions come first in array order, followed by every entry of otherMissions.
        var availableMissions = new List<MapMission>();

        // Campaign missions should be added whenever the user has achieved them since they are not based in the caravan position, 
        // otherwise the map wouldn't show all campaign missions that the user has unlocked
        foreach (CampaignMapMission item in this.campaignMissions)
        {
            // debug option get the full path
            if (_getFullPath || item.isAvailable)
            {
                availableMissions.Add(item);
            }
            else
            {
                // Stops at the first unavailable campaign mission, so later ones are left out even
                // if they are marked available.
                break;
            }
        }

        // Other Missions
        availableMissions.AddRange(this.otherMissions);

        return availableMissions;
    }
}

public class CampaignMapMission : MapMission
{
    public bool isAvailable;

    public CampaignMatch GetCampaignMatch()
    {
        // Returns null when the assigned match is not a CampaignMatch.
        return mission as CampaignMatch;
    }
}
