/*
 * Displays one customization reward slot as either a hard-coin icon or a tinted bottle with an
 * optional count. Awake infers the bottle type from a bottle already shown in the scene, and
 * Initialize replaces the icon, gradient colours and visibility. Amount, Add and Subtract keep the
 * count and its label in step, and Add can destroy the object once the count reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICustomizationItem : MonoBehaviour
{
	[SerializeField] private GameObject m_hardCoinGroup, m_bottleGroup;
	[SerializeField] private Image m_liquidImage, m_bottleImage;
	[SerializeField] private Text m_numberText;
	[SerializeField] private Sprite[] m_liquidSprites, m_bottleSprites;

	/// <summary>
	/// m_isSetup is set once Awake has found the gradient, so Initialize does not fetch it again.
	/// </summary>
	private bool m_isHardCoin, m_isSetup;
	private int m_amount;
	private bool m_showNumber = true;
	private TintType m_bottleType = TintType.None;
	private Color m_tint = Color.white;
	private UnityEngine.UI.GradientV2 m_gradient;
	private TintReward m_data;

	public bool IsHardCoin { get { return m_isHardCoin; } }
	public TintType BottleType { get { return m_bottleType; } }
	public Color Tint { get { return m_tint; } }
	public Color Gradient1 { get { return m_gradient.vertex1; } }
	public Color Gradient2 { get { return m_gradient.vertex2; } }
	public TintReward Data { get { return m_data; } set { m_data = value; } }

	/// <summary>
	/// The setter zeroes the count and re-adds the value without destroying, so Amount = 3 gives 0
	/// + 3 with label 3, and Amount = 0 only hides the label.
	/// </summary>
	public int Amount
	{
		get { return m_amount; }
		set
		{
			m_amount = 0;
			Add(value, false);
		}
	}

	private void Awake()
	{
		if (m_bottleGroup != null && m_bottleGroup.activeInHierarchy) {
			m_gradient = m_liquidImage.GetComponent<UnityEngine.UI.GradientV2>();
			// Deduce the type
			for (int i = 0; i < m_liquidSprites.Length; ++i) {
				if (m_liquidImage.sprite == m_liquidSprites[i]) {
					m_bottleType = (TintType) i;
					break;
				}
			}

			m_isSetup = true;
		}
	}

	/// <summary>
	/// Always a bottle, and unlike the other overload the number is hidden by default.
	/// </summary>
	public void Initialize(TintReward reward, int amount = 0, bool showNumber = false)
	{
		m_data = reward;
		Initialize(false, amount, reward.TintType, reward.Color, reward.ColorGradient1, reward.ColorGradient2, showNumber);
	}

	public void Initialize(bool isHardCoin, int amount, TintType bottleType, Color tint, Color gradient1, Color gradient2, bool showNumber = true)
	{
		m_isHardCoin = isHardCoin;
		m_amount = amount;
		m_tint = tint;
		m_bottleType = bottleType;
		m_showNumber = showNumber;

		// Deduce the index, since if hard coin, we don't know...
		int bottleIndex = (int) bottleType;

		// Set visibility values
		if (m_numberText != null)
			m_numberText.enabled = showNumber;
		if (m_hardCoinGroup != null)
			m_hardCoinGroup.SetActive(isHardCoin);
		if (m_bottleGroup != null)
			m_bottleGroup.SetActive(!isHardCoin);

		// Sprites and gradient change only when the type indexes into the sprite arrays; otherwise
		// the bottle keeps its previous look.
		if (!m_isHardCoin && bottleIndex >= 0 && bottleIndex < m_bottleSprites.Length) {
			if (!m_isSetup) {
				m_gradient = m_liquidImage.GetComponent<UnityEngine.UI.GradientV2>();
			}
			m_bottleImage.sprite = m_bottleSprites[bottleIndex];
			m_liquidImage.sprite = m_liquidSprites[bottleIndex];
			// The liquid is reset to white and takes its colours from the two gradient vertices.
			m_liquidImage.color = Color.white;
			m_gradient.vertex1 = gradient1;
			m_gradient.vertex2 = gradient2;
			m_gradient.enabled = false;
			m_gradient.enabled = true;
		}

		if (showNumber && m_numberText != null) {
			m_numberText.text = amount.ToString();
			// The label stays hidden for zero or negative amounts even when showNumber is set.
			m_numberText.enabled = m_amount > 0;
		}
	}

	public bool IsSameType(UICustomizationItem other)
	{
		if (other == null)
			return false;
		return other.IsHardCoin == IsHardCoin && other.BottleType == BottleType && other.Tint == Tint;
	}

	public void Add(int amount, bool destroyOnZero = true)
	{
		m_amount += amount;

		// Example: with 2 items, Subtract(2) leaves 0 and destroys the object; with destroyOnZero
		// false the label is hidden instead.
		if (destroyOnZero && m_amount <= 0) {
			Destroy(gameObject);
		} else if (m_showNumber && m_numberText != null) {
			m_numberText.text = m_amount.ToString();
			m_numberText.enabled = m_amount > 0;
		}
	}

	public void Subtract(int amount, bool destroyOnZero = true)
	{
		Add(-amount, destroyOnZero);
	}

	public void SetRedText(bool state)
	{
		if (m_numberText != null)
		{
			m_numberText.color = state ? Color.red : Color.white;
		}
	}
}
