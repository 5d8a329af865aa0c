/*
 * Developer panel that, on Open, loads the BASIC achievements from AchievementsManager and adds
 * one cloned template row per achievement beside the template, keeping each clone in garbage;
 * Close hides the panel and destroys those clones.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsDeveloperPanel : MonoBehaviour {

    public AchievementsDeveloperTemplate template;
    List<AchievementMission> achievements = new List<AchievementMission>();
    List<GameObject> garbage = new List<GameObject>();

    public void Open()
    {
        gameObject.SetActive(true);
        achievements = AchievementsManager.Instance.GetListByCategory(AchievementMission.GLOBAL_DIFFICULTY.BASIC);
        // The template is active only while cloning, so the copies start active; it is hidden
        // again after the loop.
        template.gameObject.SetActive(true);
        for (int i = 0; i < achievements.Count; i++)
        {
            AchievementsDeveloperTemplate obj = Instantiate(template);
            obj.gameObject.transform.parent = template.transform.parent;
            obj.gameObject.transform.localPosition = Vector3.zero;
            obj.gameObject.transform.localScale = Vector3.one;
            obj.Initialize(achievements[i]);
            garbage.Add(obj.gameObject);
        }

        template.gameObject.SetActive(false);
    }

    public void Close() 
    {
        gameObject.SetActive(false);
        for (int i = 0; i < garbage.Count; i++) {
            Destroy(garbage[i]);
        }
        garbage.Clear();
    }
}
