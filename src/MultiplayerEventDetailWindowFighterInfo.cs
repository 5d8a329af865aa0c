/*
 * Fills one fighter row of the event detail window: a name, and, when the fighter is one of the
 * city's fighters, its power, which is also added into a shared total. Initialize does the lookup
 * and display after the base class has set up its own part; ActivateFigther and DisabledFigther
 * show or hide the name and power objects.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerEventDetailWindowFighterInfo : MultiplayerResultEnemyInfo
{
    public Text fighterName;
    public Text powerTxt;
    public Text totalPower;

    public GameObject nameObject;
    public GameObject powerObject;

    float power = 0;

    List<CityFighter> gladiators = new List<CityFighter>();

    public override void Initialize(FighterData _fighter, Dictionary<StatType, float> _statBonus, string _asyncIdDetail = null)
    {
        base.Initialize(_fighter, _statBonus, _asyncIdDetail);


        // Heroes carry a localization key as their name; other fighters show their name as stored.
        if (_fighter.type != FighterTypes.HERO)
            fighterName.text = _fighter.name;
        else
            fighterName.text = RebornLocalization.Get(_fighter.name);

        fighterName.ArabicFix();

        gladiators = CityManager.Instance.GetAllFighters();

        // Matching is by fighter id against every city fighter; Initialize only ever activates the
        // row, so hiding unmatched rows is left to DisabledFigther.
        for (var i = 0; i < gladiators.Count; i++)
        {
            if (gladiators[i].Data.id == _fighter.id)
            {
                ActivateFigther();
                var power = gladiators[i].GladiatorStats.GetPower();

                powerTxt.text = power.ToString();

                // The total's current text is read back as the running sum, so it must hold an
                // integer before each match; e.g. "120" plus power 35 becomes "155".
                float total = int.Parse(totalPower.text);
                total += power;
                totalPower.text = total.ToString();
            }
        }
    }

    public void DisabledFigther()
    {
        nameObject.SetActive(false);
        powerObject.SetActive(false);
    }

    public void ActivateFigther()
    {
        nameObject.SetActive(true);
        powerObject.SetActive(true);
    }
}
