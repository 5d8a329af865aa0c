/*
 * Shows Unity Ads rewarded videos and reports the outcome through the static OnRewardedVideo
 * event. Awake registers the instance and initialises the ads SDK once, and only when the platform
 * supports ads. ShowVideo plays only when the rewarded placement is ready. HandleShowResult then
 * reports true for a finished video and false for a failed or skipped one.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;


public class GFFAdsManager : MonoBehaviour
{
    public static GFFAdsManager Instance { get; private set; }

    public static event Action<bool>    OnRewardedVideo;
    
    private string rewardedVideosZoneId = "rewardedVideo";
    private string androidGameId        = "YOUR_UNITY_ADS_GAME_ID";

    private void Awake()
    {
        Instance = this;

        string gameId = null;
        if (Advertisement.isSupported)
        {
            gameId = this.androidGameId;
        } 

        // Skipped when the platform is unsupported, which leaves gameId null, or when the SDK is
        // already initialised, so a second manager does not initialise it again.
        if(gameId != null && Advertisement.isInitialized == false)
        {
            Advertisement.Initialize(gameId);
        }
    }
    
    private void OnDestroy()
    {
        Instance = null;
        // Clearing the static event drops every subscriber, so listeners must subscribe again once
        // a new manager exists.
        OnRewardedVideo = null;
    }

    public bool     IsVideoAdsEnable()
    {
        return true;
    }

    public bool     IsVideoAvailable()
    {
        return this.IsVideoAdsEnable() && Advertisement.IsReady(this.rewardedVideosZoneId);
    }

    public void ShowVideo()
    {
        if(this.IsVideoAvailable())
        {
            ShowOptions showOptions = new ShowOptions();
            showOptions.resultCallback = HandleShowResult;

            GameFSM.Instance.SkipInitializationWhenReturningFromBackground(60);
            Advertisement.Show(this.rewardedVideosZoneId, showOptions);
        }
    }
    
    private void HandleShowResult(ShowResult _result)
    {
        switch (_result)
        {
            case ShowResult.Finished:
                if (OnRewardedVideo != null)
                {
                    OnRewardedVideo(true);
                }
                break;

            case ShowResult.Failed:
            case ShowResult.Skipped:
                if (OnRewardedVideo != null)
                {
                    OnRewardedVideo(false);
                }
                break;
        }
    }
}
