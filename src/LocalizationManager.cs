using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the texts of the loaded language. A language is read from the text file
/// Resources/Localization/&lt;CODE&gt;, one "KEY=Text" pair per line; a key that is not there has no
/// text, and callers fall back to the key itself.
/// </summary>
public class LocalizationManager
{
	public class ArabicModeInfo
	{
		public bool ItsArabic;
	}

	public delegate void LanguageChangedHandler();
	public event LanguageChangedHandler onLanguageChanged;

	/// <summary>
	/// Codes of the languages the game ships (a text file under Resources/Localization holding every key of the
	/// first), in the order the options window cycles them.
	/// </summary>
	private static readonly string[] LANGUAGES = { "EN", "FR" };

	/// <summary>
	/// System language names (as saved by default) and the code each one loads.
	/// </summary>
	private static readonly Dictionary<string, string> SYSTEM_LANGUAGES = new Dictionary<string, string>
	{
		{ "english", "EN" }, { "french", "FR" }, { "german", "DE" }, { "spanish", "ES" }, { "portuguese", "PT" },
		{ "italian", "IT" }, { "dutch", "NL" }, { "russian", "RU" }, { "japanese", "JA" }, { "chinese", "CH" },
		{ "chinesesimplified", "CH" }, { "chinesetraditional", "CH" }, { "korean", "KO" }, { "turkish", "TK" }, { "arabic", "AR" },
	};

	private static LocalizationManager instance;

	private readonly Dictionary<string, string> texts = new Dictionary<string, string>();
	private readonly List<string> keysInOrder = new List<string>();
	private string languageLoaded;

	public ArabicModeInfo ItsArabicMode { get; private set; }

	private LocalizationManager()
	{
		ItsArabicMode = new ArabicModeInfo();
	}

	public static LocalizationManager getInstance()
	{
		if (instance == null)
		{
			instance = new LocalizationManager();
		}

		return instance;
	}

	public static string[] GetAllAvailableLanguages()
	{
		return (string[])LANGUAGES.Clone();
	}

	public bool hasLanguageLoaded()
	{
		return languageLoaded != null;
	}

	/// <summary>
	/// Code of the loaded language, e.g. "EN"; empty before any load.
	/// </summary>
	public string getLanguageLoaded()
	{
		return languageLoaded ?? string.Empty;
	}

	/// <summary>
	/// Loads a language by code ("ES", "es") or by system language name ("spanish"); anything
	/// unknown loads English.
	/// </summary>
	public void LoadLanguageV2(string _language)
	{
		string code = (_language ?? string.Empty).Trim();
		string mapped;
		if (SYSTEM_LANGUAGES.TryGetValue(code.ToLowerInvariant(), out mapped))
		{
			code = mapped;
		}

		code = code.ToUpperInvariant();
		if (Array.IndexOf(LANGUAGES, code) < 0)
		{
			code = LANGUAGES[0];
		}

		texts.Clear();
		keysInOrder.Clear();

		TextAsset file = Resources.Load<TextAsset>("Localization/" + code);
		if (file != null)
		{
			foreach (string line in file.text.Split('\n'))
			{
				int separator = line.IndexOf('=');
				if (separator <= 0)
					continue;

				string key = line.Substring(0, separator).Trim();
				if (!texts.ContainsKey(key))
				{
					keysInOrder.Add(key);
				}
				texts[key] = line.Substring(separator + 1).TrimEnd('\r');
			}
		}

		languageLoaded = code;
		ItsArabicMode.ItsArabic = code == "AR";

		if (onLanguageChanged != null)
		{
			onLanguageChanged();
		}
	}

	/// <summary>
	/// The text of the key in the loaded language, or null when it has none.
	/// </summary>
	public string GetText(string _key)
	{
		string text;
		if (_key != null && texts.TryGetValue(_key, out text))
		{
			return text;
		}

		return null;
	}

	/// <summary>
	/// The texts of every key that starts with the given key, in file order.
	/// </summary>
	public string[] GetAllText(string _key)
	{
		List<string> result = new List<string>();
		foreach (string key in keysInOrder)
		{
			if (key.StartsWith(_key, StringComparison.Ordinal))
			{
				result.Add(texts[key]);
			}
		}

		return result.ToArray();
	}
}
