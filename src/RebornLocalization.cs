/*
 * Static helpers that look up localized text through LocalizationManager and then apply light
 * post-processing, such as escaped-newline conversion, a single tag swap or numbered [VALUE]
 * placeholders.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class RebornLocalization
{
    public static string Get(string _key)
    {
        return GetRaw(_key);
    }

    public static string GetRaw(string _key)
    {
        var tLocalizationManager = LocalizationManager.getInstance();

        string tResult = tLocalizationManager.GetText(_key);
        // A missing key returns the key itself; found text has literal backslash-n pairs turned
        // into real newlines.
        if(tResult == null)
        {
            tResult = _key;
        }
        else
        {
            tResult = tResult.Replace("\\n", "\n");
        }

        return tResult;
    }

    public static string GetAndReplace(string _key, string _tag, string _replacement)
    {
        var tLocalizationManager = LocalizationManager.getInstance();

        string tResult = tLocalizationManager.GetText(_key) ?? _key;
        // A missing key falls back to the key itself, as in GetRaw.
        tResult = tResult.Replace(_tag, _replacement);

        return tResult;
    }

	public static string Get(string _key, params string[] _replacements)
	{
		var tLocalizationManager = LocalizationManager.getInstance();

		// Unlike the other getters, a missing key gives null rather than the key, and no newline
		// conversion is done.
		string tLoc = tLocalizationManager.GetText(_key);
		if(_replacements != null && !string.IsNullOrEmpty(tLoc))
		{
            for(int i = 0; i < _replacements.Length; i++ )
            {
                string tTag = string.Empty;

                // The first replacement fills [VALUE] and later ones fill [VALUE1], [VALUE2] and
                // so on; two replacements fill [VALUE] and [VALUE1].
                if(i == 0)
                {
                    tTag = "[VALUE]";
                }
                else
                {
                    tTag = string.Format("[VALUE{0}]", i);
                }

                tLoc = tLoc.Replace(tTag, _replacements[i]);
            }
		}
		return tLoc;
	}

	public static string[] GetAllText(string _key)
	{
		return LocalizationManager.getInstance().GetAllText( _key );
	}
}
