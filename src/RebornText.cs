using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RebornText : UnityEngine.UI.Text
{
    [SerializeField]
    private bool fixArabicAlignment = default;
    private string unfixedText;
    /// <summary>Use this to fix alignments issue on arabic text</summary>
    private TextAnchor initAlignment;
    private Coroutine arabicTask;
    bool fixing;

    [SerializeField, HideInInspector]
    private string customLocalizationKey;
    [SerializeField, HideInInspector]
    private bool customLocalization;
    private bool pendingTask;

    public override string text
    {
        // have to override this so we can CURRENTLY reverse RTL languages
        get => this.ArabicFix(base.text);
        set => base.text = value;
    }

    public string GetUnfixedText => base.text;

    protected override void Awake()
    {
        base.Awake();

        // Remembers the designer alignment so it can be restored on disable, even if the text
        // turns Arabic later.
        initAlignment = alignment;
        if (Application.isPlaying && GetUnfixedText.HasArabicGlyphs())
        {
            FixArabicAlignment();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // do some stuff for custom localization
        if (Application.isPlaying)
        {
            // basically add the event :)
            LocalizationManager.getInstance().onLanguageChanged += OnLanguageChanged;

            // listen to language changed, and refresh the text
            if (customLocalization)
            {
                RefreshText();
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // do some stuff for custom localization
        if (Application.isPlaying)
        {
            LocalizationManager.getInstance().onLanguageChanged -= OnLanguageChanged;

            if (GetUnfixedText.HasArabicGlyphs())
            {
                alignment = initAlignment;
                ReturnInitAlignment();
            }
        }
    }

    private void TryToManualFix(string _text)
    {
        if (_text.HasArabicGlyphs())
        {
            // if the object is disabled, queue it up
            if (!isActiveAndEnabled)
            {
                // Disabled objects cannot run coroutines, so the fix is flagged to be applied
                // later.
                pendingTask = true;
                return;
            }

            // else, we're fixing hte text
            pendingTask = false;
            fixing = true;
            {
                if (arabicTask != null)
                    StopCoroutine(arabicTask);
                arabicTask = StartCoroutine(WaitForWrite(_text, this));
            }
            FixArabicAlignment();
        }
        else ReturnInitAlignment();
    }

    IEnumerator WaitForWrite(string _text, Text textComponent)
    {
        yield return new WaitForEndOfFrame();
        text = this.ArabicFix(_text);
    }

    private void FixArabicAlignment()
    {
        // Only flips once: after the alignment is changed it no longer equals initAlignment, so
        // repeated calls do nothing. Center and right anchors are left as is.
        if (!fixArabicAlignment || initAlignment != alignment)
            return;

        switch (alignment)
        {
            case TextAnchor.LowerLeft:
                alignment = TextAnchor.LowerRight;
                break;
            case TextAnchor.MiddleLeft:
                alignment = TextAnchor.MiddleRight;
                break;
            case TextAnchor.UpperLeft:
                alignment = TextAnchor.UpperRight;
                break;
        }
    }

    private void ReturnInitAlignment()
    {
        alignment = initAlignment;
    }

    public void SetKey(string _key)
    {
        customLocalizationKey = _key;
        RefreshText();
    }

    private void OnLanguageChanged()
    {
        RefreshText();
    }

    private void RefreshText()
    {
        // only custom localization
        if (!customLocalization || string.IsNullOrEmpty(customLocalizationKey))
            return;

        text = RebornLocalization.Get(customLocalizationKey);
    }
}
