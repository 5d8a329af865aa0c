/*
 * Base for city tutorials that must not start under the level-up window. TrySafeLaunch works out
 * whether the XP just added crossed a city level. If it did, the start is deferred until the
 * level-up window fires OnClose; otherwise the tutorial starts immediately.
 */
using Reborn.TaskManaging;
using UnityEngine;

public abstract class CityTutorial : TutorialConsumableStage
{
    protected bool isPaused = false;
    protected bool waitingForLaunch = false;

    protected void TrySafeLaunch(int _xpAdded)
    {
        if (!consumed)
        {
            // Compares the city level without the new XP against the current level. With 120 XP
            // and _xpAdded 30, the level at 90 XP is compared with the level at 120 XP.
            int preLevelUpCity = CityManager.GetCityLevel(GameFSM.userSaveGame.GetUserInfo().GetXp(false) - _xpAdded);
            int defLevelUpCity = CityManager.GetCityLevel();
            if (preLevelUpCity < defLevelUpCity)
            {
                CityHud.Instance.levelUpWindow.OnClose += HandleOnLevelUpClosed;
                waitingForLaunch = true;
            }
            else
            {
                StartTutorial();
            }
        }
    }

    protected virtual void HandleOnLevelUpClosed()
    {
        CityHud.Instance.levelUpWindow.OnClose -= HandleOnLevelUpClosed;
        if (waitingForLaunch)
        {
            StartTutorial();
            waitingForLaunch = false;
        }
        else if (isPaused)
        {
            Resume();
            isPaused = false;
        }
    }

}
