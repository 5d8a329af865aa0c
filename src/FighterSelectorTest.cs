/*
 * Fills three UI texts from a FighterData: the name, run through localization only for heroes, and
 * the rank and relative level with short prefixes.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterSelectorTest : MonoBehaviour
{
	public Text fighterName;
	public Text rank;
	public Text lvl;
	public void Initialize(FighterData _fighter){
		if (_fighter.type != FighterTypes.HERO) {
			fighterName.text = _fighter.name;
		} else {
			fighterName.text = RebornLocalization.Get (_fighter.name);
		}
		rank.text ="Rk: "+ _fighter.GetCurrentRank (true).ToString();
		lvl.text ="Lvl: "+ _fighter.GetRelativeLevel (true).ToString();
	}
}
