/*
 * Shows one team's clan war score, redrawn on Refresh and then about once a second from Update.
 * The shown value never goes down: a lower reading keeps the last one.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanWarsDynamicScoreCounter : MonoBehaviour
{
	Text myText;

	bool isSetup = false;

	bool isMyTeam = true;

	float timeToChange;

	int lastScore;

	void Awake()
	{
		myText = GetComponent<Text> ();
	}

	public void Refresh(bool _isMyTeam)
	{
		isSetup = true;
		isMyTeam = _isMyTeam;
		timeToChange = Time.timeSinceLevelLoad + 1;
		Redraw ();
	}

	void Update()
	{
		if(isSetup && Time.timeSinceLevelLoad > timeToChange)
			Redraw();
	}

	void Redraw()
	{
		timeToChange = Time.timeSinceLevelLoad + 1;
		int score = isMyTeam ? ClanWarsManager.Instance.MyTeamScore : ClanWarsManager.Instance.EnemyTeamScore;
		// For example, if the last value was 120 and the manager now reports 115, 120 stays.
		if(score < lastScore)
			score = lastScore;

		lastScore = score;
		myText.text = Mathf.FloorToInt (score).ToString();
	}
}
