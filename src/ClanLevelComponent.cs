/*
 * Shows a clan level as a one-based number, so level 0 reads 1, and fills the optional slider with
 * progress taken from xp.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanLevelComponent : MonoBehaviour
{
	public Text levelNumber;

	public Slider clanExpSlider;

	public void ConfigureComponent(int _level, int _xp = 0)
	{
		levelNumber.text = (_level + 1).ToString();
		if (clanExpSlider != null)
		{
			clanExpSlider.value = Clan.PercentageOfExpOfLevel(_xp);
		}
	}
}
