/*
 * Plays a single glow flash on each enable. The target group grows from a third of its size and
 * fades in and out over m_duration unscaled seconds. It is then hidden, and this component
 * disables itself until it is enabled again.
 */
using UnityEngine;
using DG.Tweening;

public class UIGlowFlashAnim : MonoBehaviour
{
	[SerializeField] private CanvasGroup m_targetGroup;
	[SerializeField] private float m_duration = 1;
	[Range(0.01f, 0.5f)] [SerializeField] private float m_fade = 0.2f;

	private float m_scale = 0.33f;
	private float m_startTime;
	private void OnEnable()
	{
		m_startTime = Time.unscaledTime;
		m_targetGroup.alpha = 0;
		m_targetGroup.transform.localScale = new Vector3(m_scale, m_scale, m_scale);
		m_targetGroup.gameObject.SetActive(true);
	}

	private void Update()
	{
		float delta = Time.unscaledTime - m_startTime;
		float ratio = delta / m_duration;
		if (ratio > 1f)
		{
			m_targetGroup.gameObject.SetActive(false);
			enabled = false;
		}
		else
		{
			// Lerp clamps, so the group reaches full size at 28.5% of the duration and stays
			// there.
			float scale = Mathf.Lerp(m_scale, 1f, ratio / 0.285f);
			m_targetGroup.transform.localScale = new Vector3(scale, scale, scale);

			if (ratio < 1f / 2f)   //fadein
				m_targetGroup.alpha = Mathf.Clamp01(ratio / m_fade);
			else    //fadeout
				m_targetGroup.alpha = Mathf.Clamp01(1f - (ratio - (1f - m_fade)) / m_fade);
		}
	}
}
