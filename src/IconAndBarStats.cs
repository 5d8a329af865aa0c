/*
 * Sets a stat bar's slider value and can swap its icon. The icon is left unchanged when the field
 * or the given sprite is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconAndBarStats : MonoBehaviour
{

	[SerializeField]
	private Image icon;
	[SerializeField]
	private Slider barSlider;

	public void SetData(float _sliderValue, Sprite _icon = null)
	{
		barSlider.value = _sliderValue;

		if (icon != null && _icon != null)
		{
			icon.sprite = _icon;
		}
	}
}
