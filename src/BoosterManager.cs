/*
 * Tracks timed boosters as ActiveBoosterData records stored in GameFSM.gameData, each ending a set
 * time after TimeManager's server time. A record's id is the prefab's infoPrefabPath, which
 * GetBoosterPrefab uses to look the ConsumableBoosterPrefab up again. ActivateBooster saves a
 * record and raises OnBoosterActive, while GetActiveBoosters returns the live prefabs and prunes
 * expired records. The scene instance is found on demand and cached until it is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoosterManager : MonoBehaviour {
    /// <summary>
    /// Raised by ActivateBooster after it saves the record, carrying the booster type.
    /// </summary>
    public static event Action<BoosterType> OnBoosterActive;

    private static BoosterManager instance;

    /// <summary>
    /// Searched for in the scene on first access and then cached; when none exists, null is
    /// returned and the search repeats on the next access.
    /// </summary>
    public static BoosterManager Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<BoosterManager>();

                if (instance == null) {
                }
            }

            return instance;
        }
    }

    public void  Init() {

    }

    /// <summary>
    /// Clears the cache so Instance does not hand out a destroyed object.
    /// </summary>
    private void OnDestroy() {
        instance = null;
    }

    #region EVENTS
    protected void OnEnable () {
		BindEvents();
	}

	protected void OnDisable () {
        UnBindEvents();
	}

    protected void BindEvents () {
    }

    protected void UnBindEvents () {

	}
    #endregion

    #region BOOSTERS

    /// <summary>
    /// True when any stored record of this type has time left; unlike CheckIfBoosterTypeIsActive,
    /// expired records do not count.
    /// </summary>
    public bool CheckIfBoostersAreActive(BoosterType boosterType)
    {
        var result = false;
        List<ActiveBoosterData> activeBoosters = GameFSM.gameData.GetActiveBoosters();
        if (activeBoosters != null && activeBoosters.Count >= 0)
        {
            foreach (ActiveBoosterData data in activeBoosters)
            {
                // Remaining time is taken from this record's own endDate.
                if (data.type == boosterType && GetPendingTime(data) > 0)
                {
                    result = true;
                    break;
                }
            }
        }

        return result;
    }
    
    /// <summary>
    /// Matched by reference, so only an object taken from the stored list is found; a copy with
    /// equal fields gives false.
    /// </summary>
    public bool CheckIfBoosterIsActive(ActiveBoosterData _activeBooster)
    {
        bool result = false;
        List<ActiveBoosterData> activeBoosters = GameFSM.gameData.GetActiveBoosters();
        
        if (activeBoosters != null && activeBoosters.Count >= 0)
        {
            foreach (ActiveBoosterData data in activeBoosters)
            {
                if (data == _activeBooster)
                {
                    float pendingTime = GetPendingTime(data);
                    result = pendingTime > 0;
                    break;
                }
            }
        }
        
        return result;
    }
    
    /// <summary>
    /// The end date is duration hours after server time, e.g. a duration of 1.5 ends 90 minutes
    /// from now.
    /// </summary>
    public void ActivateBooster(ConsumableBoosterPrefab consumableBooster)
    {
        ActiveBoosterData activeBooster = new ActiveBoosterData();
        activeBooster.id = consumableBooster.infoPrefabPath;
        DateTime serverTime = TimeManager.Instance.GetServerTime();
        DateTime endDate = serverTime.AddHours(consumableBooster.consumableDef.duration);
        activeBooster.endDate = endDate;
        activeBooster.type = consumableBooster.consumableDef.boosterType;
        //Save booster
        GameFSM.gameData.AddActiveBooster(activeBooster);
        
        if (OnBoosterActive != null)
        {
            OnBoosterActive(consumableBooster.consumableDef.boosterType);
        }
    }
    
    /// <summary>
    /// Removes only the last record whose id matches the prefab's path, after the loop ends; with
    /// no match nothing changes.
    /// </summary>
    public void DisableBooster(ConsumableBoosterPrefab booster)
    {
        List<ActiveBoosterData> activeBoosters = GameFSM.gameData.GetActiveBoosters();
        ActiveBoosterData data = null;

        if (activeBoosters != null && activeBoosters.Count >= 0)
        {
            foreach (ActiveBoosterData activeBooster in activeBoosters)
            {
                if (activeBooster.id == booster.infoPrefabPath)
                {
                    data = activeBooster;
                }
            }

            if (data != null)
            {
                GameFSM.gameData.RemoveActiveBooster(data);
            }

        }
    }
    
    /// <summary>
    /// Returns the prefabs of unexpired records and removes expired ones after the loop; an
    /// unexpired record whose prefab lookup fails is neither returned nor removed.
    /// </summary>
    public List<ConsumableBoosterPrefab> GetActiveBoosters()
    {
        var boosters = new List<ConsumableBoosterPrefab>();
        List<ActiveBoosterData> activeBoosters = GameFSM.gameData.GetActiveBoosters();
        List<ActiveBoosterData> boostersToDelete = new List<ActiveBoosterData>();
        
        if (activeBoosters != null && activeBoosters.Count >= 0)
        {
            foreach (ActiveBoosterData data in activeBoosters)
            {
                bool active = CheckIfBoosterIsActive(data);
                if (active)
                {
                    var booster = GetBoosterPrefab(data.id);
                    if (booster != null)
                    {
                        boosters.Add(booster);
                    }
                }
                else
                {
                    boostersToDelete.Add(data);
                }
            }
        }

        for (int i = 0; i < boostersToDelete.Count; i++)
        {
            GameFSM.gameData.RemoveActiveBooster(boostersToDelete[i]);
        }
        
        return boosters;
    }

    /// <summary>
    /// GetActiveBooster picks the prefab from the last record of this type, then the last record
    /// with that prefab's path gives the seconds left. Gives 0 when no prefab is found and a
    /// negative value once expired.
    /// </summary>
    public float GetPendingTime(BoosterType type)
    {
        float result = 0;
        ConsumableBoosterPrefab booster = GetActiveBooster(type);

        List<ActiveBoosterData> activeBoosters = GameFSM.gameData.GetActiveBoosters();

        if (activeBoosters != null && activeBoosters.Count >= 0 && booster != null)
        {
            foreach (ActiveBoosterData data in activeBoosters)
            {
                if (data.id == booster.infoPrefabPath)
                {
                    result =(float)data.endDate.Subtract(TimeManager.Instance.GetServerTime()).TotalSeconds;
                }
            }
        }
        
        return result;
    }
    
    /// <summary>
    /// E.g. 90 when the record ends a minute and a half from now, and -30 when it ended half a
    /// minute ago; callers count only values above 0.
    /// </summary>
    public float GetPendingTime(ActiveBoosterData _activeBooster)
    {
        float result = 0;
        DateTime serverTime = TimeManager.Instance.GetServerTime();
        result = (float)_activeBooster.endDate.Subtract(serverTime).TotalSeconds;        
        return result;
    }

    /// <summary>
    /// The last record of the type decides, even when its lookup fails and gives null; end dates
    /// are not checked.
    /// </summary>
    public ConsumableBoosterPrefab GetActiveBooster(BoosterType type)
    {
        ConsumableBoosterPrefab result = null;
        List<ActiveBoosterData> activeBoosters = GameFSM.gameData.GetActiveBoosters();
        
        if (activeBoosters != null && activeBoosters.Count >= 0)
        {
            foreach (ActiveBoosterData data in activeBoosters)
            {
                if (data.type == type)
                {
                    result = GetBoosterPrefab(data.id);
                }
            }
        }

        return result;
    }
    
    /// <summary>
    /// Expired records still count here until GetActiveBoosters prunes them.
    /// </summary>
    public bool CheckIfBoosterTypeIsActive(BoosterType type)
    {
        bool result = false;
        ConsumableBoosterPrefab activeBooster = GetActiveBooster(type);

        result = (activeBooster != null);

        return result;
    }

    protected ConsumableBoosterPrefab GetBoosterPrefab(string boosterPath)
    {
        return GFFConsumableItemManager.Instance.GetConsumablePrefab<ConsumableBoosterPrefab>(boosterPath);
    } 
    #endregion
}
