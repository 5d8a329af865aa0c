/*
 * Drives the clan banner editor, where eight dropdown-based selectors hold the shape, pattern,
 * icon and five colour indices. Every selector change copies all of them into bannerData and
 * re-renders the preview through CityManager's banner capture. Opening with a base64 string
 * records it as the entry state. Save returns the current banner encoded as base64 to the
 * create-content panel. Back, and the clan windows closing, restore the selectors from the entry
 * string and return that string unchanged. The isSetup flag gates OnToggleChanged so selector
 * callbacks raised while values load do not overwrite the banner.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ClanFlagEditorWindow : MonoBehaviour
{
    public RebornButton saveChangesButton;
    public RebornButton cancelButton;

    public ClanFlagEditorWindowSwatchSelector shape;
    public ClanFlagEditorWindowSwatchSelector logoModel;
    public ClanFlagEditorWindowSwatchSelector patternModel;
    public ClanFlagEditorWindowSwatchSelector patternMainColor;
    public ClanFlagEditorWindowSwatchSelector patternSecondayColor;
    public ClanFlagEditorWindowSwatchSelector patternTrimColor;
    public ClanFlagEditorWindowSwatchSelector logoMainColor;
    public ClanFlagEditorWindowSwatchSelector logoSecondayColor;

    public ClanBanner bannerData = new ClanBanner();

    public GameObject shapeTemplate;
    public GameObject patternTemplate;
    public GameObject iconTemplate;
    public GameObject frameTemplate;

    public UICreateClan sourcePanel;

    public Image
        frameImage;

    private bool
        isSetup = false;


    private ClanWindowCreateContent createContent;
    /// <summary>
    /// Entry state used by Back and ResetFlag; it and createContent are set only by the string
    /// overload of Open, which those paths depend on.
    /// </summary>
    private string entryBase64;

    #region Initialize salvage
    public void Open(String _base64Str, ClanWindowCreateContent _createContent)
    {
        createContent = _createContent;

        entryBase64 = _base64Str;

        Open(new ClanBanner(_base64Str));
    }

    #endregion

    /**
     * @brief	The base function to open the emblem editor, uses a clan banner to determine the current values.
     *
     * @param	data	(Optional) the data.
     */

    public void Open(ClanBanner data = null)
    {
        // A null argument keeps the current bannerData, so Open() with no argument reopens the
        // last edited banner.
        if (data != null)
        {
            bannerData = data;
        }

        bannerData.isEmpty = false;

        // The preview is captured directly here because the selector callbacks that SetData
        // triggers are suppressed and will not capture it.
        SetCaptureData();

        logoModel.Initialize(this);
        patternModel.Initialize(this);
        shape.Initialize(this);
        patternMainColor.Initialize(this);
        patternSecondayColor.Initialize(this);
        patternTrimColor.Initialize(this);
        logoMainColor.Initialize(this);
        logoSecondayColor.Initialize(this);

        SetData(bannerData);

        // Only from here on do selector changes reach OnToggleChanged and update bannerData.
        isSetup = true;
    }

    public void OnEnable()
    {
        saveChangesButton.OnClickEvent += OnSaveButtonClicked;
        cancelButton.OnClickEvent += OnBackButtonClicked;

        // Closing the clan windows runs ResetFlag, which reverts the editor to the entry banner.
        ClanWindow.OnClanWindowsClosed += ResetFlag;
    }

    public void OnDisable()
    {
        saveChangesButton.OnClickEvent -= OnSaveButtonClicked;
        cancelButton.OnClickEvent -= OnBackButtonClicked;

        ClanWindow.OnClanWindowsClosed -= ResetFlag;
    }


    /**
     * @fn	public void OnSaveButtonClicked(GameObject _source)
     *
     * @brief	Saves the edited banner and closes the editor.
     *
     * @param	_source	Source for the.
     */

    public void OnSaveButtonClicked(GameObject _source)
    {
        createContent.OnFlagEditorWindowClose(bannerData.ToBase64());
    }

    public void OnBackButtonClicked(GameObject _source)
    {
        // A fresh banner is parsed from the entry string, so edits made to bannerData are
        // discarded.
        ClanBanner data = new ClanBanner(entryBase64);

        SetData(data);

        createContent.OnFlagEditorWindowClose(entryBase64);

        // The preview is recaptured from the entry string so it shows the restored banner.
        CityManager.Instance.BannerCapture.SetDataAndCapture(entryBase64);
    }

    /** @brief	On toggle changed.
     *
     * @param	state	true to state.
     */
    public void OnToggleChanged(bool state)
    {
        // Every selector's current dropdown value is copied, not only the one that changed, so
        // bannerData matches all eight selectors. Nothing happens when state is false or before
        // setup finishes.
        if (state && isSetup)
        {
            bannerData.shape = shape.swatch.value;

            bannerData.pattern = patternModel.swatch.value;
            bannerData.icon = logoModel.swatch.value;

            bannerData.patternSwatch1 = patternMainColor.swatch.value;
            bannerData.patternSwatch2 = patternSecondayColor.swatch.value;
            bannerData.trimSwatch = patternTrimColor.swatch.value;

            bannerData.iconSwatch1 = logoMainColor.swatch.value;
            bannerData.iconSwatch2 = logoSecondayColor.swatch.value;

            SetCaptureData();
        }
    }


    /**
     * @fn	private void SetData(ClanBanner data)
     *
     * @brief	Sets the data.
     *
     * @param	data	The data.
     */

    private void SetData(ClanBanner data)
    {
        // bannerData is replaced before the swatches are set; the change callbacks are held off
        // until every swatch carries the new banner's values.
        bool _wasSetup = isSetup;
        isSetup = false;

        this.bannerData = data;
        this.bannerData.shape = data.shape;
        this.bannerData.pattern = data.pattern;
        this.bannerData.icon = data.icon;

        shape.swatch.value = data.shape;

        logoModel.swatch.value = data.icon;

        patternModel.swatch.value = data.pattern;

        patternMainColor.swatch.value = data.patternSwatch1;

        patternSecondayColor.swatch.value = data.patternSwatch2;

        patternTrimColor.swatch.value = data.trimSwatch;

        logoMainColor.swatch.value = data.iconSwatch1;

        logoSecondayColor.swatch.value = data.iconSwatch2;

        // Restoring the earlier flag instead of setting it true keeps a first Open from enabling
        // updates before Open's own final step.
        isSetup = _wasSetup;
    }

    private void SetToggles()
    {
    }

    /// <summary>
    /// Returns the position of the first switched-on Toggle, counting only children that have a
    /// Toggle, or -1 if none is on. For example, children [label, toggle off, toggle on] give 1.
    /// </summary>
    private int GetToggleGroupIndex(Transform root)
    {
        int _child = 0;

        for (int _i = 0; _i < root.childCount; _i++)
        {
            Toggle _toggle = root.GetChild(_i).GetComponent<Toggle>();

            if (_toggle != null)
            {
                if (_toggle.isOn)
                {
                    return _child;
                }

                _child++;
            }
        }

        return -1;
    }

    /// <summary>
    /// Switches on the Toggle at that position, counted as in GetToggleGroupIndex; an out-of-range
    /// position changes nothing, and other toggles are not switched off here.
    /// </summary>
    private void SetToggleGroupIndex(Transform root, int position)
    {
        int _child = 0;

        for (int _i = 0; _i < root.childCount; _i++)
        {
            Toggle _toggle = root.GetChild(_i).GetComponent<Toggle>();

            if (_toggle != null)
            {
                if (_child == position)
                {
                    _toggle.isOn = true;
                    return;
                }

                _child++;
            }
        }
    }

    private void SetCaptureData()
    {
        // Renders the preview from the live bannerData, so it reflects every selector change
        // already applied.
        CityManager.Instance.BannerCapture.SetDataAndCapture(bannerData);
    }

    private void SetupSelectors()
    {
    }

    private void InstantiateClones(GameObject template, int count)
    {
    }

    public void ResetFlag()
    {
        // Passes a null source, which OnBackButtonClicked does not read.
        OnBackButtonClicked(null);
    }
}
