/*
 * Statue reward whose fighter group is chosen at run time from the fighter type unlock table for
 * the current HQ level. CanApplyReward must pass first, which needs the city state and, unless
 * forced, a group to unlock. ApplyReward then draws a statue fighter and opens the presentation
 * window.
 */
using UnityEngine;

public class AutoGroupUnlockStatueSO : StatueSO
{
	private const string ERROR_KEY = "STATUE_AUTO_FIGHTER_UNLOCK_ERROR";
    enum UnlockMode { NONE, AUTO, RANDOM }

    [SerializeField] UnlockMode m_unlockMode;

    public override string CanApplyReward(RewardCollection _reward, bool _force)
    {
        string statueError = null;

        if (GameFSM.Instance.fsm.GetCurrentState() != GameFSM.Instance.cityState)
        {
            // Outside the city the reward is flagged to be kept pending, and the fixed message is
            // returned as the error.
            storeAsPendingIfErrorExist = true;
            statueError = "NEED TO BE OPENED IN CITY";
        }
        else
        {
            int hqLevel = GameFSM.gameData.GetHqLevel();
            var unlockSerializableContent = GetUnlockGroupContent(hqLevel);
            // Forcing skips only the missing-group check, not the city check.
            if(unlockSerializableContent == null && !_force)
            	statueError = RebornLocalization.Get(ERROR_KEY);
        }
        return statueError;
    }

    public override void ApplyReward(RewardCollection _reward, string _context, bool _isSavings = false)
    {
        if (GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.cityState)
        {
            int hqLevel = GameFSM.gameData.GetHqLevel();
            FighterData fighter = FighterManager.Instance.GetRandomStatueFighter(this, hqLevel);
            CityHud.Instance.OpenGladiatorPresentationWindow(fighter, false, this, false, false);
        }
    }

    public override FighterTypeUnlockSO.UnlockGroupSerializableContent GetUnlockGroupContent(int hqLevel)
    {
        FighterTypeUnlockSO table = FighterManager.Instance.fighterTypeUnlockTable;
        FighterTypeUnlockSO.UnlockGroupSerializableContent unlock = null;

        if(m_unlockMode == UnlockMode.AUTO)
            unlock = table.SearchNextGroupToBeUnlockeByInApp(hqLevel);
        else
        {
            // NONE and RANDOM both land here; the server day of the year (1 to 366) goes to the
            // table along with the HQ level.
            int day = TimeManager.Instance.GetServerTime().DayOfYear;
            unlock = table.RandomGroupToBeUnlockeByInApp(hqLevel, day);
        }
        return unlock;
    }
}
