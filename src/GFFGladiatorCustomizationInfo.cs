/*
 * Customization-list card for one gladiator. InitializeData fills power, experience, health and
 * task status. DoAction opens the customization window for that gladiator's data with no UI mode.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GFFGladiatorCustomizationInfo : GFFGladiatorActionInfo
{
	[SerializeField]
	private Text m_powerLabel;

	[SerializeField]
	private Text m_statusLabel;

	[SerializeField]
	private Image m_statusIcon;

	[SerializeField]
	private Slider m_expSlider;

	[SerializeField]
	private Slider m_healthSlider;

	[SerializeField]
	private Sprite m_healingSprite;

	[SerializeField]
	private Sprite m_trainingSprite;

	[SerializeField]
	private Sprite m_restingSprite;

	protected override void InitializeData ()
	{
		m_powerLabel.text = "" + gladiator.GladiatorStats.GetPower ();
		m_expSlider.value = gladiator.Data.GetExpProgress ();
		m_healthSlider.value = gladiator.GetHealthProgress ();

		// Only healing, training and leveling up set a status. Any other task type leaves the
		// label and icon as they were, and having no task counts as resting.
		var task = gladiator.GetCurrentTask ();
		if (task != null) {
			switch (task.type) {
				case TaskTypes.HEALING:
					m_statusLabel.text = RebornLocalization.Get("GLADIATOR_HEALING_STATUS");
					m_statusLabel.ArabicFix();
					m_statusIcon.sprite = m_healingSprite;
					break;
				case TaskTypes.TRAINING:
					m_statusLabel.text = RebornLocalization.Get ("GLADIATOR_TRAINING_STATUS");
					m_statusLabel.ArabicFix();
					m_statusIcon.sprite = m_trainingSprite;
					break;
				case TaskTypes.LEVELING_UP:
					m_statusLabel.text = RebornLocalization.Get("TRAINING_LEVELING_UP");
					m_statusLabel.ArabicFix();
					m_statusIcon.sprite = m_trainingSprite;
					break;
			}
		}
		else {
			m_statusLabel.text = RebornLocalization.Get ("STATUS_RESTING");
			m_statusLabel.ArabicFix();
			m_statusIcon.sprite = m_restingSprite;
		}
	}

	void OnDisable()
	{
		// Passing true completes the badge's running tweens before killing them, so the badge is
		// not left mid-animation when the card is disabled.
		levelUpBadge.transform.DOKill(true);
	}

	protected override void DoAction()
	{
		CityHud.Instance.customizationWindow.OpenWithFighter (gladiator.Data, false, CustomizationWindow.UIMode.None);
	}
}
