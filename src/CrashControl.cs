using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class CrashControl : MonoBehaviour
{
    private static CrashControl _instance;
    public static CrashControl Instance => _instance;

    public bool lastGameCrashed { get; protected set; }
    public bool lastGameKilled { get; protected set; }

    public bool lastGameKilledOrQuit => lastGameKilled || lastGameClosedWithApplicationQuit;

    public bool lastGameClosedWithApplicationQuit { get; protected set; }

    /// <summary>If debug buttons should be shown for backdor logging</summary>
    public bool debugButtons;

    private bool initCrashControl;

    private void Awake()
    {
        // Last Awake wins; Instance is null until some CrashControl has awoken.
        _instance = this;
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Must run before EventTracker is needed and after it exists. Reads the tag left by the
    /// previous session, then arms the tag for this one.
    /// </summary>
    public void Init()
    {
        //check for previos sessions status
        if (PlayerPrefs.HasKey("GameKilled"))
        {
            int value = PlayerPrefs.GetInt("GameKilled");
            //0 = game crashed
            //1 = game killed
            //2 = game closed by android

            // assign value to members
            lastGameCrashed = value == 0;
            // Exactly one of the three flags is true when a tag exists; with no tag, i.e. the
            // first run, all stay false and nothing is reported.
            lastGameKilled = value == 1;
            lastGameClosedWithApplicationQuit = value == 2;

            // create feedback string (for tracking)
            string feedback;
            switch (value)
            {
                // Any unexpected stored value is reported as a crash, matching lastGameCrashed
                // only when the value is 0.
                default:
                    feedback = "Crash";
                    break;
                case 1:
                    feedback = "Kill";
                    break;
                case 2:
                    feedback = "Quit";
                    break;
            }

            EventTracker.Instance.LastApplicationEnd(feedback);
        }

        // From here on, pause events may overwrite the tag; before Init they are ignored so the
        // previous session's value is not lost.
        initCrashControl = true;

        //Set the new tag
        SetPayerPref(0);
    }

    /// <summary>
    /// A clean quit leaves 2, so next launch reads "Quit". This is not gated by initCrashControl.
    /// </summary>
    private void OnApplicationQuit() => SetPayerPref(2);

    //if the app is paused (by pressing home or app switcher) -> there is the actual kill
    //if we resume the app -> just go back to having the tag set to 0
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!initCrashControl)
            return;

        // While backgrounded the tag is 1; if the OS kills the app there, next launch reports
        // "Kill". Resuming restores 0, so an abrupt end while running reads as a crash.
        if (pauseStatus) SetPayerPref(1);
        else SetPayerPref(0);
    }

    private static void SetPayerPref(int _value)
    {
        PlayerPrefs.SetInt("GameKilled", _value);
        // Saved immediately so the tag survives a crash or kill that skips normal shutdown.
        PlayerPrefs.Save();
    }
}

public static class RebornLocalizationExt
{
    private const char SP1 = '�';
    private const char SP2 = '□';
    private const char LineEnding = '\n';

    public static string ArabicFix(this string _text)
    {
        string fixedText = _text;
        // Strings without Arabic code points are returned unchanged and skip reshaping.
        if (HasArabicGlyphs(fixedText))
        {
            fixedText = RtlFix(_text);
        }
        return fixedText;
    }

    public static void ArabicFix(this UnityEngine.UI.Text textComponent)
    {
        string unFixedText = textComponent.text;

        if (HasArabicGlyphs(unFixedText))
        {
            // Deferred one frame via CoroutineManager because the component's layout may not be
            // ready; the fixed text is written back later, not returned.
            CoroutineManager.Instance.StartCoroutine(ArabicFixWaitForFrame(textComponent, unFixedText));
        }
    }

    /// <summary>
    /// REMEMBER: This should STILL be called by CoroutineManager, so dont use it inside coroutine as it'll crash!
    /// </summary>
    /// <param name="textComponent"></param>
    /// <param name="_text"></param>
    /// <returns></returns>
    private static IEnumerator ArabicFixWaitForFrame(this UnityEngine.UI.Text textComponent, string _text)
    {
        yield return new WaitForEndOfFrame();

        // The label may have been destroyed during the wait.
        if (textComponent != null)
        {
            _text = ArabicFix(textComponent, _text);
            textComponent.text = _text;
        }
    }

    public static string ArabicFix(this UnityEngine.UI.Text textComponent, string _text)
    {
        string fixedText = _text;
        if (HasArabicGlyphs(fixedText))
        {
            StringBuilder stringBuilder = new StringBuilder(fixedText);

            MatchCollection matches;
            // Tags are replaced by single marker characters before line layout so they do not get
            // reversed; matches holds the tags in source order.
            stringBuilder.ExtractRichText(out matches);
            RTLFix(textComponent, stringBuilder);
            if (matches.Count > 0)
                stringBuilder.ReturnRichText(matches);
            fixedText = stringBuilder.ToString();
        }
        return fixedText;
    }

    /// <summary>
    /// Extracts rich text from builder and saves the tags in matches variable.
    /// </summary>
    /// <param name="builder"></param>
    /// <param name="matches"></param>
    private static void ExtractRichText(this StringBuilder builder, out MatchCollection matches)
    {
        string uglyText = builder.ToString();
        builder.Length = 0;

        // Matches actual Rich Text strings
        var regex = @"<.*?>";
        // Non-greedy match: "<b>x</b>" yields two matches, "<b>" and "</b>".
        matches = Regex.Matches(uglyText, regex);

        //Replaces everything that looks like a Rich Text string with a marker character, so the tags can be put back later.
        builder.Append(Regex.Replace(uglyText, regex, SP1.ToString()));
    }
    /// <summary>
    /// Converts the fixed text with tags back to the original order
    /// </summary>
    /// <param name="builder"></param>
    /// <param name="matches"></param>
    private static void ReturnRichText(this StringBuilder builder, MatchCollection matches)
    {
        // Splits the RTL fixed text back into lines
        var text = builder.ToString();
        var regexSp1 = new Regex(Regex.Escape(SP1.ToString()));
        // Splits on any line-ending style; each entry is one visual line after RTL fixing.
        var returnFixedRTLLine = Regex.Split(text, "\r\n|\r|\n", RegexOptions.Multiline);
        var missedClosingTag = false;

        builder.Length = 0;
        var matchCount = 0;
        // Goes through each line and put back the rich text.
        for (int i = 0; i < returnFixedRTLLine.Length; i++)
        {
            // Matches the specialChars to know how many control characters there are (special characters or spaces)
            MatchCollection specialCharMatches = Regex.Matches(returnFixedRTLLine[i], SP1.ToString(), RegexOptions.RightToLeft);
            // Once all tags are consumed, remaining lines are copied with a newline ensured.
            if (matchCount >= matches.Count)
            {
                if (returnFixedRTLLine[i].Length > 0 &&
                    returnFixedRTLLine[i][returnFixedRTLLine[i].Length - 1] != LineEnding &&
                    returnFixedRTLLine[i][returnFixedRTLLine[i].Length - 1] != '\r')
                    returnFixedRTLLine[i] += LineEnding;

                builder.Append(returnFixedRTLLine[i]);
                continue;
            }
            // Difference between a <b></b> pair and just <b>
            // It should be considered that some RTL libraries convert <b> to </b> or </b> to <b>
            // Also notice that this happens based on end of line characters.
            if (specialCharMatches.Count == 0 && missedClosingTag == true)
            {
                // A tag pair spans this whole line with no marker on it, so the open and close are
                // wrapped around it.
                returnFixedRTLLine[i] = returnFixedRTLLine[i].Insert(returnFixedRTLLine[i].Length, matches[matchCount + 1].Value);
                returnFixedRTLLine[i] = returnFixedRTLLine[i].Insert(0, matches[matchCount].Value);
            }
            else if (specialCharMatches.Count == 1)
            {
                if (missedClosingTag)
                {
                    returnFixedRTLLine[i] = returnFixedRTLLine[i].Insert(returnFixedRTLLine[i].Length, matches[matchCount + 1].Value);
                    returnFixedRTLLine[i] = regexSp1.Replace(returnFixedRTLLine[i], matches[matchCount].Value, 1);
                    missedClosingTag = false;
                    // The pair at matchCount is now fully placed; advance to the next open/close
                    // pair.
                    matchCount++; matchCount++;
                }
                else
                {
                    returnFixedRTLLine[i] = regexSp1.Replace(returnFixedRTLLine[i], matches[matchCount + 1].Value, 1);
                    returnFixedRTLLine[i] = returnFixedRTLLine[i].Insert(0, matches[matchCount].Value);
                    // Only half the pair fit on this line; the next line must finish it.
                    missedClosingTag = true;
                }
            }
            else if (specialCharMatches.Count == 2)
            {
                if (missedClosingTag)
                {
                    returnFixedRTLLine[i] = returnFixedRTLLine[i].Insert(0, matches[matchCount + 2].Value);
                    returnFixedRTLLine[i] = regexSp1.Replace(returnFixedRTLLine[i], matches[matchCount + 3].Value, 1);
                    returnFixedRTLLine[i] = regexSp1.Replace(returnFixedRTLLine[i], matches[matchCount].Value, 1);
                    returnFixedRTLLine[i] = returnFixedRTLLine[i].Insert(returnFixedRTLLine[i].Length, matches[matchCount + 1].Value);
                }
                else
                {
                    returnFixedRTLLine[i] = regexSp1.Replace(returnFixedRTLLine[i], matches[matchCount].Value, 1);
                    returnFixedRTLLine[i] = regexSp1.Replace(returnFixedRTLLine[i], matches[matchCount + 1].Value, 1);
                }
                matchCount++; matchCount++;
            }

            if (returnFixedRTLLine[i].Length > 0 &&
                returnFixedRTLLine[i][returnFixedRTLLine[i].Length - 1] != LineEnding &&
                returnFixedRTLLine[i][returnFixedRTLLine[i].Length - 1] != '\r')
                returnFixedRTLLine[i] += LineEnding;

            builder.Append(returnFixedRTLLine[i]);
        }
    }
    /// <summary>
    /// Fixes the layout of each line in the UI Text.
    /// </summary>
    /// <param name="textComponent"></param>
    /// <param name="builder"></param>
    private static void RTLFix(this UnityEngine.UI.Text textComponent, StringBuilder builder)
    {
        string result = RTLFix(textComponent, builder.ToString());
        builder.Length = 0;
        builder.Append(result);
    }

    /// <summary>
    /// Returns null when the generator's lines are not a List, so callers may get null text.
    /// </summary>
    public static string RTLFix(this UnityEngine.UI.Text textComponent, string text)
    {
        // Uses the cached generator of the UI Text and the inner string of the StringBuilder to determine the lines of the text
        string returnStr = text;
        // Lines come from the label's actual rect size, so wrapping matches what is displayed; an
        // unsized rect gives different breaks.
        textComponent.cachedTextGenerator.Populate(returnStr, textComponent.GetGenerationSettings(textComponent.rectTransform.rect.size));
        var lines = textComponent.cachedTextGenerator.lines as List<UILineInfo>;
        if (lines == null)
            return null;
        var reverse = string.Empty;
        for (int i = 0; i < lines.Count; i++)
        {
            // Reverses the order of each line based on the range of characters within the line
            if (i < lines.Count - 1)
            {

                // Each line is sliced from its start to the next line's start; e.g. starts 0 and
                // 12 give Substring(0, 12). A newline is forced so the reshaper treats each visual
                // line separately.
                reverse = reverse + (returnStr.Substring(lines[i].startCharIdx, lines[i + 1].startCharIdx - lines[i].startCharIdx));
                if (reverse.Length > 0 && reverse[reverse.Length - 1] != LineEnding && reverse[reverse.Length - 1] != '\r')
                    reverse += LineEnding;
            }
            else
                reverse = reverse + (returnStr.Substring(lines[i].startCharIdx));
        }
        // reverse the final string
        return RtlFix(reverse);
    }

    private static string RtlFix(this string str)
    {
        var sb = new StringBuilder(str);
        // Persian yeh and keheh are mapped to Arabic presentation forms before reshaping so the
        // fixer shapes them.
        sb.Replace('ی', 'ﻱ');
        sb.Replace('ک', 'ﻙ');

        str = ArabicSupport.ArabicFixer.Fix(sb.ToString(), true, false);
        str = str.Replace('ﺃ', 'آ');

        return str;
    }

    public static bool HasArabicGlyphs(this string text)
    {
        if (string.IsNullOrEmpty(text))
            return false;

        char[] characters = text.ToCharArray();

        foreach (var c in characters)
            if (c >= '\u0600' && c <= '\u06FF')
                return true;//Arabic
            else if (c >= '\u0750' && c <= '\u077F')
                return true; // arabic supplement
            else if (c >= '\uFB50' && c <= '\uFC3F')
                return true;//Arabic Presentation Forms-A
            else if (c >= '\uFE70' && c <= '\uFEFC')
                return true;//Arabic Presentation Forms-B
        return false;
    }
}
