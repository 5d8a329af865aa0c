/*
 * Debug tool that draws an on-screen button which, when pressed, rolls the configured statue rolls
 * times at the given HQ level and tallies how many fighters of each type come out.
 */
using System.Collections.Generic;
using UnityEngine;

public class OpenStatueTester : MonoBehaviour
{
    public StatueSO statue;
    public int hqLevel = 99;
    public int rolls = 1000;

    void OnGUI()
    {
        if (GUILayout.Button("STATUES"))
        {
            Dictionary<FighterTypes, int> stats = new Dictionary<FighterTypes, int>();
            for (int i = 0; i < rolls; i++)
            {
                // Each roll passes the same four fighter types to GetRandomStatueFighter along
                // with the statue and HQ level.
                var fighter = FighterManager.Instance.GetRandomStatueFighter(statue, hqLevel, 
                    new List<FighterTypes>() { 
                          FighterTypes.TWO_HANDED,
                          FighterTypes.SWORD_SHIELD,
                          FighterTypes.SPEAR,
                          FighterTypes.DUAL_WEAPON });

                if (!stats.ContainsKey(fighter.type))
                    stats.Add(fighter.type, 0);
                stats[fighter.type]++;
            }

            foreach (var fighter in stats)
            {
            }
        }
    }
}
