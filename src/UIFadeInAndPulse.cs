/*
 * Fades a Graphic in and keeps it pulsing in scale, timed in unscaled time so it also runs when
 * the time scale is zero. Each enable resets alpha to 0 and starts the fade m_delay seconds later.
 */
using DG.Tweening;
using GeneraNeuron.Utils;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class UIFadeInAndPulse : MonoBehaviour
{
	[SerializeField] private float m_delay = 0.5f, m_fadeTime = 1f;
	[SerializeField] private float m_frequency = 10f, m_amplitude = 0.035f;
	[SerializeField] private bool m_wobble = false;

	private Graphic m_graphic;
	private Color m_color = Color.white;
	private float m_startTime;

	private void Awake()
	{
		m_graphic = GetComponent<Graphic>();
		// Only the starting RGB is kept; alpha is always replaced.
		m_color = m_graphic.color;
	}

	private void OnEnable()
	{
		m_startTime = Time.unscaledTime + m_delay;
		SetAlpha(0);
	}

	private void Update()
	{
		if (Time.unscaledTime > m_startTime)
		{
			float delta = Time.unscaledTime - m_startTime;
			float alpha = CurveUtils.ApplyCurve(CurveUtils.CurveType.kSineInOut, Mathf.Clamp01(delta / m_fadeTime));
			// With the defaults the scale swings between 0.965 and 1.035 about every 0.63 s;
			// wobble uses the cosine for Y, a quarter cycle out of step with X.
			float scale = 1f + m_amplitude * Mathf.Sin(delta * m_frequency);
			float scale2 = 1f + m_amplitude * Mathf.Cos(delta * m_frequency);
			SetAlpha(alpha);
			SetScale(scale, scale2);
		}
	}

	private void SetAlpha(float alpha)
	{
		m_graphic.color = new Color(m_color.r, m_color.g, m_color.b, alpha);
	}

	private void SetScale(float scale, float scaleY)
	{
		if (m_wobble)
			transform.localScale = new Vector3(scale, scaleY, 1f);
		else
			transform.localScale = new Vector3(scale, scale, 1f);
	}
}
