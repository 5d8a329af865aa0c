/*
 * Tutorial panel for the clan war phases: each phase has a button that highlights its selector and
 * shows that phase's localized explanation. Initialize takes the phase either from the manager's
 * current state or from a given state. Configure maps that state to the matching button handler
 * and calls it directly with a null source. Every handler first hides all selectors through
 * UnseleckAll, so one selector stays shown afterwards. Button subscriptions are added on enable
 * and removed on disable.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///  Clan wars tutorial informations <(¯ ¯)>
/// </summary>
public class ClanWarsTutorialComponent : MonoBehaviour
{
    /// <summary>
    /// Localization keys for the five phase texts; some constant names differ from their key
    /// strings.
    /// </summary>
    public const string CLAN_WARS_SEARCH_TUTORIAL = "CLAN_WARS_SEARCH_TUTORIAL";
    public const string CLAN_WARS_INWAR_TUTORIAL = "CLAN_WARS_INWAR_TUTORIAL";  
    public const string CLAN_WARS_CALCULATE_TUTORIAL = "CLAN_WARS_TUTORIAL_CALCULATE_RESULT";   
    public const string CLAN_WARS_END_TUTORIAL = "CLAN_WARS_TUTORIAL_RESULT";
    public const string CLAN_WARS_PREVIEW_TUTORIAL = "CLAN_WARS_TUTORIAL_PREVIEW";

    /// <summary>
    /// One button per phase, each wired to its own handler in OnEnable.
    /// </summary>
    public RebornButton stateSearchButton;
    public RebornButton statePreviewButton;
    public RebornButton stateInWarButton;
    public RebornButton stateCalculateButton;
    public RebornButton stateEndButton;

    /// <summary>
    /// Phase highlight objects; stateSearchingSelector is the one the preview phase shows.
    /// </summary>
    public GameObject stateSearchSelector;
    public GameObject stateSearchingSelector;
    public GameObject stateInWarSelector;
    public GameObject stateCalculateSelector;
    public GameObject stateEndSelector;

    public Text infoText;

    private void OnEnable()
    {
        stateSearchButton.OnClickEvent += StateSearchButton_OnClickEvent;
        statePreviewButton.OnClickEvent += StatePreviewButton_OnClickEvent;
        stateInWarButton.OnClickEvent += StateInWarButton_OnClickEvent;
        stateEndButton.OnClickEvent += StateEndButton_OnClickEvent;
        stateCalculateButton.OnClickEvent += StateCalculateButton_OnClickEvent;
    }

    private void OnDisable()
    {
        stateSearchButton.OnClickEvent -= StateSearchButton_OnClickEvent;
        statePreviewButton.OnClickEvent -= StatePreviewButton_OnClickEvent;
        stateInWarButton.OnClickEvent -= StateInWarButton_OnClickEvent;
        stateEndButton.OnClickEvent -= StateEndButton_OnClickEvent;
        stateCalculateButton.OnClickEvent -= StateCalculateButton_OnClickEvent;
    }

    public void Initialize()
    {
        // Needs ClanWarsManager.Instance to exist, since it reads the live state.
        var _state = ClanWarsManager.Instance.ClanWarState;
        Configure(_state);
    }

    /// <summary>
    /// Lets a caller show a phase other than the live one, as the previous-war window does with
    /// Ended.
    /// </summary>
    public void Initialize(ClanWarState _stateToInitialize)
    {
        var _state = _stateToInitialize;
        Configure(_state);
    }

    /// <summary>
    /// Selects the end war state button
    /// </summary>
    /// <param name="_source">The Source</param>
    private void StateEndButton_OnClickEvent(GameObject _source)
    {
        // The handlers ignore _source, which is why Configure can pass null.
        UnseleckAll();
        stateEndSelector.gameObject.SetActive(true);
        infoText.text = RebornLocalization.Get(CLAN_WARS_END_TUTORIAL);
        RebornLocalizationExt.ArabicFix(infoText);
    }

    /// <summary>
    /// Selects the in war state button
    /// </summary>
    /// <param name="_source">the source</param>
    private void StateInWarButton_OnClickEvent(GameObject _source)
    {
        UnseleckAll();
        stateInWarSelector.gameObject.SetActive(true);
        infoText.text = RebornLocalization.Get(CLAN_WARS_INWAR_TUTORIAL);
        RebornLocalizationExt.ArabicFix(infoText);
    }

    /// <summary>
    /// Selects the in preview state button
    /// </summary>
    /// <param name="_source"></param>
    private void StatePreviewButton_OnClickEvent(GameObject _source)
    {
        UnseleckAll();
        // The preview phase highlights stateSearchingSelector; no selector field carries the
        // preview name.
        stateSearchingSelector.gameObject.SetActive(true);
        infoText.text = RebornLocalization.Get(CLAN_WARS_PREVIEW_TUTORIAL);
        RebornLocalizationExt.ArabicFix(infoText);
    }

    /// <summary>
    /// Selects the search war state tutorial
    /// </summary>
    /// <param name="_source">the source of the object</param>
    private void StateSearchButton_OnClickEvent(GameObject _source)
    {
        UnseleckAll();
        stateSearchSelector.gameObject.SetActive(true);
        infoText.text = RebornLocalization.Get(CLAN_WARS_SEARCH_TUTORIAL);
        RebornLocalizationExt.ArabicFix(infoText);
    }

    /// <summary>
    /// Select the calculate war state tutorial
    /// </summary>
    /// <param name="_source">The source calculate button</param>
    private void StateCalculateButton_OnClickEvent(GameObject _source)
    {
        UnseleckAll();
        stateCalculateSelector.gameObject.SetActive(true);
        infoText.text = RebornLocalization.Get(CLAN_WARS_CALCULATE_TUTORIAL);
        RebornLocalizationExt.ArabicFix(infoText);
    }

    /// <summary>
    /// Configures the screen depending on the "_state" argument in input
    /// </summary>
    /// <param name="_state">the state to configure the stuff to</param>
    protected void Configure(ClanWarState _state)
    {
        // Searching and None share the search text. Any state not listed leaves the selectors and
        // the text unchanged.
        switch (_state)
        {
            case ClanWarState.Searching:
            case ClanWarState.None:
                StateSearchButton_OnClickEvent(null);
                break;
            case ClanWarState.InPreview:
                StatePreviewButton_OnClickEvent(null);
                break;
            case ClanWarState.InWar:
                StateInWarButton_OnClickEvent(null);
                break;
            case ClanWarState.CalculateWarResults:
                StateCalculateButton_OnClickEvent(null);
                break;
            case ClanWarState.Ended:
                StateEndButton_OnClickEvent(null);
                break;
        }
    }

    /// <summary>
    /// Unselect with is no longer influent in the state tutorial
    /// </summary>
    protected void UnseleckAll()
    {
        // All five selectors are hidden here; a new phase selector must be added too, or two
        // selectors could show at once.
        stateSearchSelector.SetActive(false);
        stateSearchingSelector.SetActive(false);
        stateInWarSelector.SetActive(false);
        stateEndSelector.SetActive(false);
        stateCalculateSelector.SetActive(false);
    }
}
