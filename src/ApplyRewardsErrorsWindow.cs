using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup listing why some rewards cannot be applied (e.g. a full armory), asking whether to claim
/// anyway.
/// </summary>
public class ApplyRewardsErrorsWindow : MonoBehaviour
{
	public Text errorsLabel;
	public RebornButton claimAnywayButton;
	public RebornButton notNowButton;

	private Action<bool> callback;

	/// <summary>
	/// The callback gets true for "claim anyway" and false for "not now"; the popup closes either
	/// way.
	/// </summary>
	public void Open(string[] _errors, Action<bool> _callback)
	{
		callback = _callback;
		gameObject.SetActive(true);

		if (errorsLabel != null)
		{
			errorsLabel.text = string.Join("\n", _errors);
			errorsLabel.ArabicFix();
		}

		claimAnywayButton.OnClickEvent -= OnClaimAnyway;
		claimAnywayButton.OnClickEvent += OnClaimAnyway;
		notNowButton.OnClickEvent -= OnNotNow;
		notNowButton.OnClickEvent += OnNotNow;
	}

	private void OnClaimAnyway(GameObject _source)
	{
		Answer(true);
	}

	private void OnNotNow(GameObject _source)
	{
		Answer(false);
	}

	private void Answer(bool _claimAnyway)
	{
		claimAnywayButton.OnClickEvent -= OnClaimAnyway;
		notNowButton.OnClickEvent -= OnNotNow;
		gameObject.SetActive(false);

		Action<bool> answered = callback;
		callback = null;
		if (answered != null)
		{
			answered(_claimAnyway);
		}
	}
}
