/*
 * Builds the achievement list each time the window opens. Missions come from the BASIC category.
 * Missions with some progress come first, highest progress on top, and one row is cloned per
 * mission from an inactive-after-use template. Each row's status change triggers RefreshOrder,
 * which floats claimable rows to the top and sinks finished ones. Each row's prize claim is
 * forwarded through this window's own OnClamePrize. Close destroys the clones and reactivates the
 * template so the next Open can clone it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GFFAchievementWindow : GFFWindow
{

    /// <summary>
    /// Template row that already sits in the grid; its parent is used as the grid.
    /// </summary>
    public GFFAchievementInfo predeterminateAchievement;
    [SerializeField]
    private RebornText completedAchievemetns;
    List<AchievementMission> achievements;
    Transform gridAchievement;
    List<GFFAchievementInfo> achievementsInfo;
    /// <summary>
    /// Counted only during Open; claims made while the window is open do not change it.
    /// </summary>
    int allLevelsCompletedAchievements;
    public delegate void ClaimPrize();
    public event ClaimPrize OnClamePrize;
    public override void Open()
    {
        base.Open();
        allLevelsCompletedAchievements = 0;
        this.gridAchievement = predeterminateAchievement.transform.parent;
        // Resets the grid scroll position to the top on every open.
        gridAchievement.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        
        achievementsInfo = new List<GFFAchievementInfo>();
        achievements = AchievementsManager.Instance.GetListByCategory(AchievementMission.GLOBAL_DIFFICULTY.BASIC);
        achievements = GetListSort(achievements);
        foreach (AchievementMission ad in achievements)
        {
            GameObject go = Instantiate(predeterminateAchievement.gameObject);
            go.transform.SetParent(gridAchievement,false);
            go.GetComponent<GFFAchievementInfo>().Initialize(ad);
            achievementsInfo.Add(go.GetComponent<GFFAchievementInfo>());
            go.GetComponent<GFFAchievementInfo>().OnChangeStatus += RefreshOrder;
            go.GetComponent<GFFAchievementInfo>().OnClamePrize += ClaimPrizeHandler;
            if (ad.IsCompleted())
            {
                allLevelsCompletedAchievements++;
            }
        }
        RefreshOrder();
        // The template is hidden after cloning so it does not appear as an extra row.
        predeterminateAchievement.gameObject.SetActive(false);
    }
    public override void Close(bool _withAnimation=true)
    {
        base.Close(_withAnimation);
        // Removes from the front until empty, destroying each clone's GameObject.
        while (achievementsInfo.Count>0)
        {
            UnityEngine.Object.Destroy(achievementsInfo[0].gameObject);
            achievementsInfo.RemoveAt(0);
        }
        predeterminateAchievement.gameObject.SetActive(true);
    }
    public void RefreshOrder()
    {
        // Rows in the incomplete state keep their place. A later complete row lands above earlier
        // ones because each is moved to the first slot in turn.
        for (int i = 0; i < achievementsInfo.Count; i++)
        {
            if (achievementsInfo[i].states == GFFAchievementInfo.States.complete)
            {
                achievementsInfo[i].gameObject.transform.SetAsFirstSibling();
            }
            else if (achievementsInfo[i].states == GFFAchievementInfo.States.totallyComplete)
            {
               achievementsInfo[i].gameObject.transform.SetAsLastSibling();
            }
        }
        // For example, 4 fully completed out of 12 missions shows "4/12".
        completedAchievemetns.text = string.Format("{0}/{1}", allLevelsCompletedAchievements.ToString(), achievements.Count.ToString());
    }
    public void ClaimPrizeHandler()
    {
        if (OnClamePrize != null)
        {
            OnClamePrize();
        }
    }
    /// <summary>
    /// Moves every mission with progress above zero to the front, sorted by progress from highest
    /// to lowest, and keeps the rest in their original order. The list passed in is modified: the
    /// moved entries are removed from it. For example, progress values 0, 0.5, 0.2, 0 come back as
    /// 0.5, 0.2, 0, 0.
    /// </summary>
    public List<AchievementMission> GetListSort(List<AchievementMission> _list)
    {
        List<AchievementMission> listSort = new List<AchievementMission>();
        List<int> listIndex = new List<int>();
        for (int i = 0; i < _list.Count; i++)
        {
            if (_list[i].GetProgress() > 0)
            {
                listSort.Add(_list[i]);
                listIndex.Add(i);
            }
        }
        for (int i = 0; i < listSort.Count; i++)
        {
            if (_list.Contains(listSort[i]))
            {
                _list.Remove(listSort[i]);
            }
        }
        for (int i = 0; i < listSort.Count; i++)
        {
            // Compares each position with every later one and swaps in any higher progress, so
            // position i holds the maximum of the rest after its pass.
            for (int j = i+1; j < listSort.Count; j++)
            {
                AchievementMission b, c;
                

                b = listSort[i];
                c = listSort[j];
                if (b == null || c == null)
                {
                    continue;
                }
                else
                {
                    if (c.GetProgress() > b.GetProgress())
                    {
                        AchievementMission aux;
                        aux = listSort[i];
                        listSort[i] = listSort[j];
                        listSort[j] = aux;

                       
                        
                    }
                    
                }
            }
        }
        
        // Whatever is left in _list after the removals is appended behind the sorted part.
        listSort.AddRange(_list);
        
        return listSort;
    }
}
