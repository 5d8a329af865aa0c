using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Localizes the Text on the same object from a key, and again whenever the language changes.
/// </summary>
public class CustomLocalization : MonoBehaviour
{
	public string key;

	private void OnEnable()
	{
		LocalizationManager.getInstance().onLanguageChanged += Localize;
		Localize();
	}

	private void OnDisable()
	{
		LocalizationManager.getInstance().onLanguageChanged -= Localize;
	}

	public void SetKey(string _key)
	{
		key = _key;
		Localize();
	}

	private void Localize()
	{
		Text text = GetComponent<Text>();
		if (text == null || string.IsNullOrEmpty(key))
			return;

		text.text = RebornLocalization.Get(key);
		text.ArabicFix();
	}
}
