/*
 * Shows a count badge for multiplayer events: outdated events plus one when the multiplayer score
 * needs attention. It recounts on scene initialization, on multiplayer refresh and when the app
 * resumes, and hides the badge when the count is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerEventsNotificationBadge : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key for the last stored score; this class only reads it, defaulting to 0.
    /// </summary>
    private const string SCORE_KEY = "MP_LAST_SCORE";

    public GameObject badget;
    public Text quantityLabel;

    void Awake()
    {
        GameFSM.SceneInitialized += GameFSM_SceneInitialized;
        MultiplayerManager.OnRefresh += Refresh;
    }

    void OnDestroy()
    {
        GameFSM.SceneInitialized -= GameFSM_SceneInitialized;
        MultiplayerManager.OnRefresh -= Refresh;
    }

    private void OnApplicationPause(bool _paused)
    {
        //check when we're back in the app!
        if (!_paused)
        {
            //if game not loaded, dont bother!!
            if (GameFSM.gameData == null) return;

            Refresh();
        }
    }

    void Refresh()
    {
        // Unity's overloaded equality treats a destroyed component as null, so a late call on a
        // destroyed badge returns here.
        if(this == null) {
            return;
        }

        int val = 0;

        if (MultiplayerEventsController.Instance != null)
        {
            val = MultiplayerEventsController.Instance.GetOutdadedEvents();
        }

        if (MultiplayerManager.Instance != null)
        {
            bool mpBadgeVisible = false;

            int lastScore = PlayerPrefs.GetInt(SCORE_KEY, 0);
            int currentScore = MultiplayerManager.Instance.Score;
            int minScore = MultiplayerManager.Instance.MinScore;

            // For example, lastScore 80, minScore 100 and currentScore 120 add one to the count,
            // while lastScore 100 would not.
            if (MultiplayerManager.Instance.SeasonHasEnded)
            {
                //season has ended, badge will be visible always, until player clears it when he reaches >= min score      
                mpBadgeVisible = true;
            }
            else if (lastScore < minScore && currentScore >= minScore)
            {
                mpBadgeVisible = true;
            }

            if (mpBadgeVisible)
            {
                val++;
            }
        }

        if (val > 0)
        {
            badget.gameObject.SetActive(true);
            quantityLabel.text = val.ToString();
        }
        else
        {
            badget.gameObject.SetActive(false);
        }
    }

    private void GameFSM_SceneInitialized (UserInfo _userInfo)
	{
		// Refreshes only in scenes where CityManager exists.
		if (CityManager.Instance == null) return;	
        Refresh();
    }
}
