/*
 * Statue reward tied to one unlock group set in the inspector. CanApplyReward only requires the
 * city state, and ApplyReward then draws a statue fighter for this statue and opens the
 * presentation window; GetUnlockGroupContent looks the configured group up in the fighter type
 * unlock table.
 */
using UnityEngine;

public class GroupUnlockStatueSO : StatueSO
{
	[SerializeField] FighterTypeUnlockSO.UnlockGroup m_unlockGroup = FighterTypeUnlockSO.UnlockGroup.NONE;

    public override string CanApplyReward(RewardCollection _reward, bool _force)
    {
        string statueError = null;

        // Outside the city the reward is marked to be stored as pending; in the city no further
        // check is made.
        if (GameFSM.Instance.fsm.GetCurrentState() != GameFSM.Instance.cityState)
        {
            storeAsPendingIfErrorExist = true;
            statueError = "NEED TO BE OPENED IN CITY";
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
        return table.SearchUnlockGroup(m_unlockGroup);
    }

    public FighterTypeUnlockSO.UnlockGroup GetUnlockGroup()
    {
        return m_unlockGroup;
    }
}
