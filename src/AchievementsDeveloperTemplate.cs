/*
 * Row that shows one achievement's description and one star image per tier, lit when that tier is
 * completed; Initialize has to run before SetStars or a star click, since both read the stored
 * achievement.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsDeveloperTemplate : MonoBehaviour
{
    public Text achievementDesc;
    public List<Image> starsOn = new List<Image>();
    AchievementMission m_achievement;

    public void Initialize(AchievementMission achievement)
    {
        m_achievement = achievement;
        achievementDesc.text = achievement.GetCustomLocalizatedDescription;
        SetStars();
    }

    public void SetStars() 
    {
        for (int i = 0; i < starsOn.Count; i++) {
            if (m_achievement.IsCompleted(i))
                starsOn[i].gameObject.SetActive(true);
            else
                starsOn[i].gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Clicking a star that is not completed sets the value to that tier's target; clicking a
    /// completed one sets the previous tier's target, or 0 for the first star.
    /// </summary>
    public void OnClikStar(int index) {
        float quantity = m_achievement.GetTargetQuantity(index);
        if (m_achievement.IsCompleted(index)) {
            if (index == 0)
                quantity = 0;
            else
                quantity = m_achievement.GetTargetQuantity(index - 1);
        }
        AchievementsManager.Instance.SetValue(m_achievement.name, quantity);
        SetStars();
    }
}
