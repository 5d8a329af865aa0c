/*
 * Drives one achievement row in the list, switching it between three display states: in progress,
 * reward ready to claim, and fully finished. Initialize binds the row to a mission, fills its
 * texts and stars, and picks the starting state. If the mission is not yet completed, the row
 * waits for the mission's unlock event. Claiming applies the oldest pending reward and then
 * recomputes the state. It then raises OnChangeStatus and OnClamePrize so the owning window can
 * reorder rows, and finally saves both achievements and the game.
 */
using UnityEngine;
using UnityEngine.UI;
public class GFFAchievementInfo : MonoBehaviour {

 
    public Transform goIncomplete;
    public Transform goComplete;
    public Image[] stars;
    public Image shine;
    public RebornButton btnReclaim;
    public Slider sliderHowMany; 
    public Text howMany;
    public Text revenue;
    public Text desc;
    
    public delegate void ChangeStatus();
    public event ChangeStatus OnChangeStatus;
    public delegate void ClaimPrize();
    public event ClaimPrize OnClamePrize;
    public AchievementMission myMission;
    public enum States
    {
        incomplete,
        complete,
        totallyComplete
    }
    public States states;
    /// <summary>
    /// Must run before any other member is used, since every method reads myMission. Each call adds
    /// one more OnReclaim handler to the button.
    /// </summary>
    public void Initialize(AchievementMission _mision)
    {
        myMission = _mision;
        SetStars();
        UpdateTexts();
        if (_mision.IsCompleted(_mision.GetCurrentDifficulty()))
        {
            MisionComplete(_mision);
        }
        else
        {
            // Only subscribed while the current difficulty is unfinished; OnDisable removes it.
            _mision.MissionUnlockedEvent += MisionComplete;
        }
        Refresh();
        btnReclaim.OnClickEvent += OnReclaim;
    }
    public void OnDisable()
    {
        if (myMission != null)
        {
            myMission.MissionUnlockedEvent -= MisionComplete;
        }
       
    }
    void MisionComplete(AchievementMission _mission)
    {
        SetStars();
        setState(States.complete);
    }
    void OnReclaim(GameObject _source)
    {
        // A value of -1 means no reward is waiting, so nothing is applied and Refresh falls
        // through to the incomplete or totallyComplete branch.
        int lastPendingReward = myMission.GetLastPendingReward();
        if (lastPendingReward != -1)
        {
            myMission.ApplyReward(lastPendingReward, revenue.transform);
        }
        Refresh();
        if (OnChangeStatus != null)
        {
            OnChangeStatus();
        }
        if (OnClamePrize != null)
        {
            OnClamePrize();
        }
        // Both saves run on every click, even when no reward was pending.
        AchievementsManager.Instance.Save();
        SaveGameManager.Instance.SaveGame();
    }
    void Refresh()
    {
        // A pending reward takes priority: its quantity replaces the revenue text set by
        // UpdateTexts. The parameterless IsCompleted decides between finished-everywhere and still
        // in progress.
        int lastPendingReward = myMission.GetLastPendingReward();
        if (lastPendingReward != -1)
        {
            revenue.text = myMission.GetRewardAt(lastPendingReward).quantity.ToString();
            MisionComplete(myMission);

        }
        else
        {
            if (myMission.IsCompleted())
            {
                setState(States.totallyComplete);
            }
            else
            {
                setState(States.incomplete);
            }
           
        }
        SetStars();
        
    }
    private void SetStars()
    {
        // Counts one star more than the pending reward index, or than the current difficulty. For
        // example, pending index 2 checks stars 0 to 2. The stars array must hold at least that
        // many entries, and stars are only ever switched on here.
        int numStar=1;
        if (myMission.GetLastPendingReward() > -1)
        {
            numStar += myMission.GetLastPendingReward();
        }
        else
        {
            numStar += myMission.GetCurrentDifficulty();
        }
       
        for (int i = 0; i < numStar; i++)
        {
            if (myMission.IsCompleted(i))
            {
                stars[i].gameObject.SetActive(true);
            }
        }
    }
    private void setState(States _state)
    {
        states = _state;
        if (_state == States.complete)
        {
            sliderHowMany.value = 1;
            sliderHowMany.gameObject.SetActive(false);
            howMany.gameObject.SetActive(false);
            btnReclaim.gameObject.SetActive(true);
            shine.gameObject.SetActive(true);
        }
        else if (_state == States.incomplete)
        {
            sliderHowMany.gameObject.SetActive(true);
            howMany.gameObject.SetActive(true);
            shine.gameObject.SetActive(false);
            btnReclaim.gameObject.SetActive(false);
            UpdateTexts();

        }
        else
        {
            // The totallyComplete branch only swaps the two containers and leaves the slider,
            // button and shine as they were.
            goComplete.gameObject.SetActive(true);
            goIncomplete.gameObject.SetActive(false);
        }
    }

    void UpdateTexts()
    {
        int Difficulty = myMission.GetCurrentDifficulty();
        float target = myMission.GetTargetQuantity(Difficulty);
        // ArabicFix is applied after the text is assigned, so it works on the localized
        // description.
        desc.text = myMission.GetCustomLocalizatedDescription;
        desc.ArabicFix();
        // For example, 3 done out of a target of 10 reads "3/10". The slider takes GetProgress
        // separately, not this ratio.
        howMany.text = myMission.GetCurrentQuantity().ToString() + "/" + target;
        sliderHowMany.value = myMission.GetProgress();
        revenue.text = myMission.GetRewardAt(Difficulty).quantity.ToString();
        
    }


}
