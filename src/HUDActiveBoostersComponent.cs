/*
 * Keeps this object active only while at least one booster is active, re-checking about once per
 * second. It hides the booster particles while a GFFWindow is open and shows them when one closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class HUDActiveBoostersComponent : MonoBehaviour {

    public ParticleSystem activeBoosterParticles;

    /// <summary>
    /// A countdown to the next check. OnEnable resets it to 1, so the first check comes about a
    /// second after enabling.
    /// </summary>
    private float timeCounter;

    void Update() {
        timeCounter -= Time.deltaTime;
        // At a deltaTime of 0.016 s, the check runs about every 63 frames.
        if (timeCounter <= 0)
        {
            CheckActiveBoosters();
            timeCounter = 1f;
        }
    }

    private void OnEnable() {
        timeCounter = 1;
        GFFWindow.OnWindowsOpen += GFFWindow_OnWindowsOpen;
        GFFWindow.OnWindowsClose += GFFWindow_OnWindowsClose;
    }

    private void OnDisable() {
        GFFWindow.OnWindowsOpen -= GFFWindow_OnWindowsOpen;
        GFFWindow.OnWindowsClose -= GFFWindow_OnWindowsClose;
    }

    private void GFFWindow_OnWindowsClose() {
        activeBoosterParticles.gameObject.SetActive(true);

    }

    private void GFFWindow_OnWindowsOpen() {
        activeBoosterParticles.gameObject.SetActive(false);

    }

    public void CheckActiveBoosters() {
        List<ConsumableBoosterPrefab> actives = BoosterManager.Instance.GetActiveBoosters();
        if(actives != null && actives.Count > 0)
        {
            gameObject.SetActive(true);
        }else
        {
            // Deactivating stops Update and, through OnDisable, the window subscriptions until
            // something else enables the object again.
            gameObject.SetActive(false);
        }
    }


}
