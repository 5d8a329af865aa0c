/*
 * Runs the options window. Open loads the saved settings into the audio toggles, graphics controls
 * and notification toggles, then subscribes the handlers, and Close removes them. Audio changes
 * are saved and applied at once. Graphics handlers only write GameFSM.userSaveGame and set
 * hasChangedOption, so saving, applying the quality config and resetting the resolution all happen
 * together in Close. The window also cycles the language, opens help pages, starts Facebook or
 * Google Play sign-in, and mirrors the clan war order push subscription from the online manager.
 * Update watches for a gesture that opens a password prompt.
 */
using DG.Tweening;
using Facebook.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Options window manager.
/// Requires each toggle to show its respective ON or OFF state
/// </summary>
public class GFFOptionWindow : GFFWindow
{
    public OptionToggle musicToggle;
    public OptionToggle fxToggle;
    public RebornButton graphicsButton;
    public RebornButton helpButton;
    public RebornButton fbButton;
    public RebornButton languageButton;
    public RebornButton playBtn;
    public RebornButton termsAndConditions;
    public RebornButton notificationsButton;

    public GameObject graphicsPanel;
    public GameObject notificationsPanel;
    public GameObject facebookText;

    public Toggle hdTextures;
    public Toggle hdr;
    public Toggle antialiasingCity;
    public Toggle antialiasingCombat;
    public Toggle hqShaders;
    public Toggle multipleFighters;
    public Toggle notificationsToggle;
    public Toggle warOrdersPush;
    public Slider shadowQuality;
    public Slider resolutionMultiplier;
    public Text shadowQualityLabel;
    public Text resolutionMultiplierLabel;
    public Text languageLabel;
    public AudioClip clickSound;
    public Text lastTimeSaved;
    public Text buddyCodeLabel;

    /// <summary>
    /// Set by each graphics handler; when true, Close saves and applies the quality settings.
    /// </summary>
    private bool hasChangedOption;
    private const string TERMS_AND_CONDITIONS_ID = "55";

    /// <summary>
    /// Stops Update from opening the password prompt again while one is open; it is cleared when
    /// the prompt reports its text.
    /// </summary>
    private bool passwordWindowOpened = false;
    private string hardcodedPasswordToDisableMultiplayerTutorial = "#gladiatorheroes";

    private void OnApplicationPause(bool _paused)
    {
        // On resume, read the notification state again so the toggle matches
        // LocalNotificationsManager. Unity's Toggle raises onValueChanged only when the value
        // differs, so ToggleLocalNotifications runs here only if the state changed while the
        // window's listener is attached.
        if (!_paused)
        {
            notificationsToggle.isOn = LocalNotificationsManager.Instance.AreNotificationsEnabled();
        }
    }

    private void Update()
    {
        bool touchedFiveTime = false;
        // In the editor, a press of the left Control key counts as the gesture; on a device it
        // takes exactly five touches at once. The prompt opens only while forceMultiplayerTutorial
        // is still false.
        if (Application.isEditor)
        {
            touchedFiveTime = (Input.GetKeyDown(KeyCode.LeftControl) && !passwordWindowOpened);
        }
        else
        {
            touchedFiveTime = (Input.touchCount == 5 && !passwordWindowOpened);
        }

        if (touchedFiveTime && !GameFSM.userSaveGame.forceMultiplayerTutorial)
        {
            passwordWindowOpened = true;
            CityHud.Instance.writeNameWindow.OpenForPassword();
            // Subscribe after opening the prompt; the handler unsubscribes itself, so each prompt
            // yields one callback.
            CityHud.Instance.writeNameWindow.OnWriteNameEnd += CityHud_Instance_writeNameWindow_OnWriteNameEnd;
        }
    }

    private void CityHud_Instance_writeNameWindow_OnWriteNameEnd(string _newName)
    {
        // Unsubscribe first so the handler fires once per prompt, then allow a new prompt. If the
        // entered text matches the stored string, forceMultiplayerTutorial is set and the city
        // scene is reloaded.
        CityHud.Instance.writeNameWindow.OnWriteNameEnd -= CityHud_Instance_writeNameWindow_OnWriteNameEnd;
        passwordWindowOpened = false;
        if (_newName == hardcodedPasswordToDisableMultiplayerTutorial)
        {
            GameFSM.userSaveGame.forceMultiplayerTutorial = true;
            GameFSM.Instance.GoToCityScene(null, null);
        }
    }

    public override void Open()
    {
        base.Open();

        // Activating Play Games makes it the active Social platform, so the Social calls in
        // LoginGooglePlay go through it.
        GooglePlayGames.PlayGamesPlatform.Activate();
        playBtn.gameObject.SetActive(true);

        // Set toggles
        musicToggle.btn.OnClickEvent += HandleOnClickMusic;
        fxToggle.btn.OnClickEvent += HandleOnClickFx;
        // Initialize forces the saved state into each toggle with zero-length tweens.
        musicToggle.Initialize(GameFSM.userSaveGame.music);
        fxToggle.Initialize(GameFSM.userSaveGame.fx);

        // Both sub-panels start hidden. InitializeGraphicOptions runs before the graphics
        // listeners are attached further down, so filling the controls from the save does not
        // count as a change and leaves hasChangedOption false.
        graphicsPanel.SetActive(false);
        notificationsPanel.SetActive(false);
        InitializeGraphicOptions();

        // The state is set before the listener is attached, so the initial value is not sent back
        // to the manager.
        notificationsToggle.isOn = LocalNotificationsManager.Instance.AreNotificationsEnabled();
        notificationsToggle.onValueChanged.AddListener(ToggleLocalNotifications);

        // Last time saved
        SetupLastTimeSavedOnline();
        RefreshLanguage();
        helpButton.OnClickEvent += HelpButtonOnClick;
        termsAndConditions.OnClickEvent += TermsAndConditionsButtonOnClick;

        fbButton.OnClickEvent += HandleOnClickFacebook;
        languageButton.OnClickEvent += LanguageButton_OnClickEvent;
        playBtn.OnClickEvent += LoginGooglePlay;

        // The user id is shown as the buddy code; with an empty or null id the label is hidden
        // instead.
        UserInfo _info = GameFSM.userSaveGame.GetUserInfo();
        string _uId = _info.GetUserId();
        if (!string.IsNullOrEmpty(_uId))
        {
            buddyCodeLabel.text = _uId;
        }
        else
        {
            buddyCodeLabel.gameObject.SetActive(false);
        }


        // SHow graphic options
        graphicsButton.OnClickEvent += HandleOnGraphicsEvent;
        graphicsButton.interactable = true;

        hdTextures.onValueChanged.AddListener(ToggleHdTextures);
        hdr.onValueChanged.AddListener(ToggleHDR);
        antialiasingCity.onValueChanged.AddListener(ToggleAntialiasingCity);
        antialiasingCombat.onValueChanged.AddListener(ToggleAntialiasingCombat);
        hqShaders.onValueChanged.AddListener(ToggleHQShaders);
        multipleFighters.onValueChanged.AddListener(ToggleMultipleFighters);
        shadowQuality.onValueChanged.AddListener(ShadowQualityChange);
        resolutionMultiplier.onValueChanged.AddListener(ResolutionMultiplierChange);

        notificationsButton.OnClickEvent += ToggleNotificationsPanel;

        // War order push stays disabled until the online manager answers. Its listener is attached
        // only on a successful answer, after isOn is set, so showing the loaded state sends no
        // subscribe request.
        warOrdersPush.interactable = false;

        if (GFFOnlineManager.Instance != null && GFFOnlineManager.Instance.IsReady())
        {
            GFFOnlineManager.Instance.ClanWarsIsSubscribedToOrderPush((bool state, bool success) =>
            {
                if (success)
                {
                    warOrdersPush.interactable = true;
                    warOrdersPush.isOn = state;
                    warOrdersPush.onValueChanged.AddListener(ToggleWarOrderPush);
                }
            });
        }
    }

    public void LoginGooglePlay(GameObject _source)
    {
        // If the user is not signed in, start authentication and ignore the result; if signed in,
        // show achievements. So the first tap signs in and a later tap opens the achievements
        // screen.
        if (!Social.localUser.authenticated)
            Social.localUser.Authenticate((bool success) => { });
        else
            Social.ShowAchievementsUI();
    }

    private void HelpButtonOnClick(GameObject _source)
    {
        GameFSM.Instance.HelpShiftProperty.ShowFAQ();
    }

    private void TermsAndConditionsButtonOnClick(GameObject _source)
    {
        GameFSM.Instance.HelpShiftProperty.ShowFAQSection(TERMS_AND_CONDITIONS_ID);
    }

    protected void SetupLastTimeSavedOnline()
    {
        // Any time before MinValue plus ten days counts as never synced, which covers an unset
        // MinValue timestamp. Otherwise the UTC time is converted to local time and shown in the
        // default format.
        DateTime _noValueDateTimeTrack = DateTime.MinValue.AddDays(10);
        if (GameFSM.userSaveGame.user.GetLastTimeWriteOnlineUtc() < _noValueDateTimeTrack)
        {
            lastTimeSaved.text = RebornLocalization.Get("ONLINE_NO_SYNC_YET");
            RebornLocalizationExt.ArabicFix(lastTimeSaved);
        }
        else
        {
            lastTimeSaved.text = GameFSM.userSaveGame.user.GetLastTimeWriteOnlineUtc().ToLocalTime().ToString();
        }
    }

    public override void Close(bool _withAnimation = true)
    {

        // Each subscription made in Open is removed here. A handler added in Open needs a matching
        // removal here, or it would be attached again on every reopen and run several times per
        // click.
        musicToggle.btn.OnClickEvent -= HandleOnClickMusic;
        fxToggle.btn.OnClickEvent -= HandleOnClickFx;
        graphicsButton.OnClickEvent -= HandleOnGraphicsEvent;
        notificationsButton.OnClickEvent -= ToggleNotificationsPanel;
        helpButton.OnClickEvent -= HelpButtonOnClick;
        fbButton.OnClickEvent -= HandleOnClickFacebook;
        languageButton.OnClickEvent -= LanguageButton_OnClickEvent;
        playBtn.OnClickEvent -= LoginGooglePlay;
        termsAndConditions.OnClickEvent -= TermsAndConditionsButtonOnClick;

        hdTextures.onValueChanged.RemoveListener(ToggleHdTextures);
        hdr.onValueChanged.RemoveListener(ToggleHDR);
        antialiasingCity.onValueChanged.RemoveListener(ToggleAntialiasingCity);
        antialiasingCombat.onValueChanged.RemoveListener(ToggleAntialiasingCombat);
        hqShaders.onValueChanged.RemoveListener(ToggleHQShaders);
        multipleFighters.onValueChanged.RemoveListener(ToggleMultipleFighters);

        shadowQuality.onValueChanged.RemoveListener(ShadowQualityChange);
        resolutionMultiplier.onValueChanged.RemoveListener(ResolutionMultiplierChange);
        notificationsToggle.onValueChanged.RemoveListener(ToggleLocalNotifications);
        warOrdersPush.onValueChanged.RemoveListener(ToggleWarOrderPush);

        // Graphics changes are applied once, on close, instead of on each slider or toggle move.
        if (hasChangedOption)
        {
            ChangeGraphicOptions();
        }

        base.Close(_withAnimation);
    }

    public void HandleOnClickMusic(GameObject _source)
    {
        // Flip the current state. If music is on, the new state is off with volume 0; if off, it
        // turns on at SoundManager's default music volume. The event is logged after ToggleOption
        // has updated isOn, so it reports the new state.
        bool _musicIsOn = musicToggle.isOn;
        float aux = (!_musicIsOn) ? SoundManager.Instance.defaultMusicVolume : 0f;

        GameFSM.userSaveGame.music = !_musicIsOn;
        SaveGameManager.Instance.SaveGame();
        musicToggle.ToggleOption(!_musicIsOn);
        SoundManager.Instance.SetMusicVolume(aux);

        EventTracker.Instance.OptionChanged("Music", musicToggle.isOn.ToString());
    }

    public void HandleOnClickFx(GameObject _source)
    {
        // Same flip as music: for example, off becomes on at SoundManager's default FX volume, and
        // the new state is saved before the toggle animates.
        bool _fxIsOn = fxToggle.isOn;
        float aux = (!_fxIsOn) ? SoundManager.Instance.defaultFXVolume : 0f;

        GameFSM.userSaveGame.fx = !_fxIsOn;
        SaveGameManager.Instance.SaveGame();
        fxToggle.ToggleOption(!_fxIsOn);
        SoundManager.Instance.SetFXVolume(aux);

        EventTracker.Instance.OptionChanged("Fx", fxToggle.isOn.ToString());
    }

    public void HandleOnGraphicsEvent(GameObject _source)
    {
        // Showing graphics disables its own button and re-enables the notifications one, so only
        // one panel is visible at a time.
        graphicsButton.interactable = false;
        notificationsButton.interactable = true;
        graphicsPanel.SetActive(true);
        notificationsPanel.SetActive(false);

        // From() makes the panel start one unit to the left and slide into its current position
        // over 0.2 seconds.
        graphicsPanel.transform.DOMove(graphicsPanel.transform.position - Vector3.right * 1f, 0.2f).From();
    }

    public void HandleOnClickFacebook(GameObject _target)
    {
        // Disabled while login runs to block repeated taps. On success the window closes; on
        // failure the button is enabled again.
        fbButton.interactable = false;

        GameFSM.Instance.LoginWithFacebook((bool _logged) =>
        {
            if (_logged)
            {
                Close();
            }
            else
            {
                fbButton.interactable = true;
            }
        });
    }

    private void InitializeGraphicOptions()
    {
        hdTextures.isOn = GameFSM.userSaveGame.hdTextures;
        hdr.isOn = GameFSM.userSaveGame.hdr;
        antialiasingCity.isOn = GameFSM.userSaveGame.antialiasingCity;
        antialiasingCombat.isOn = GameFSM.userSaveGame.antialiasingCombat;
        hqShaders.isOn = GameFSM.userSaveGame.hqShaders;

        multipleFighters.isOn = GameFSM.userSaveGame.multipleGladiatorsCity;

        // The label is set from the saved level, then the slider value. Setting the value here
        // calls no handler, because Open attaches the listeners afterwards.
        SetShadowQuality(GameFSM.userSaveGame.shadowQuality);
        shadowQuality.value = GameFSM.userSaveGame.shadowQuality;


        SetResolutionMultiplier();
        resolutionMultiplier.value = GameFSM.userSaveGame.resolutionMultiplier;
    }

    private void SetShadowQuality(int _level)
    {
        string languageKey = string.Empty;
        // Levels 0, 1 and 2 map to off, low and high; any other level leaves the label empty. The
        // variable holds localized text, not a key.
        switch (_level)
        {
            case 0:
                languageKey = RebornLocalization.Get("SHADOW_QUALITY_OFF");
                break;
            case 1:
                languageKey = RebornLocalization.Get("SHADOW_QUALITY_LOW");
                break;
            case 2:
                languageKey = RebornLocalization.Get("SHADOW_QUALITY_HIGH");
                break;
        }
        shadowQualityLabel.text = languageKey;
        RebornLocalizationExt.ArabicFix(shadowQualityLabel);
    }

    private void SetResolutionMultiplier()
    {
        // The label reads the configurator's saved multiplier, not the slider argument; for
        // example, 2 gives "x2".
        string languageKey = string.Format("x{0}", QualitySettingsConfigurator.Instance.GetSavedResolutionMultiplier());
        resolutionMultiplierLabel.text = languageKey;
    }

    private void ShadowQualityChange(float _value)
    {
        // The slider float is truncated toward zero, so 1.0 stores 1 and 2.7 would store 2.
        GameFSM.userSaveGame.shadowQuality = (int)_value;
        GameFSM.userSaveGame.hasChangedGraphicOptions = true;
        hasChangedOption = true;
        SoundManager.Instance.Play2DSound(clickSound);

        SetShadowQuality((int)_value);
        EventTracker.Instance.OptionChanged("ShadowQuality", GameFSM.userSaveGame.shadowQuality.ToString());
    }

    private void ResolutionMultiplierChange(float _value)
    {
        GameFSM.userSaveGame.resolutionMultiplier = (int)_value;
        GameFSM.userSaveGame.hasChangedGraphicOptions = true;
        hasChangedOption = true;
        SoundManager.Instance.Play2DSound(clickSound);

        SetResolutionMultiplier();

        EventTracker.Instance.OptionChanged("ResolutionMultiplier", GameFSM.userSaveGame.resolutionMultiplier.ToString());
    }

    private void ChangeGraphicOptions()
    {
        // Order matters: save first, then apply the saved config, then read the configurator's
        // multiplier and reset the screen resolution with it.
        SaveGameManager.Instance.SaveGame();
        QualitySettingsConfigurator.Instance.ApplySavedConfig();
        float _multiplier = QualitySettingsConfigurator.Instance.resolutionMultiplier;

        // I need to reset resolution to apply new resolution changes
        FindObjectOfType<ScreenResolutionChanger>().ChangeResolutionMultiplier(_multiplier);
    }

    private void ToggleHdTextures(bool _isOn)
    {
        // Each graphics toggle handler follows the same steps: store the value in the save, set
        // both the save's and the window's change flags, play the click sound and log the event.
        // Nothing takes effect until Close.
        GameFSM.userSaveGame.hdTextures = _isOn;
        GameFSM.userSaveGame.hasChangedGraphicOptions = true;
        hasChangedOption = true;
        SoundManager.Instance.Play2DSound(clickSound);

        EventTracker.Instance.OptionChanged("HD Textures", GameFSM.userSaveGame.hdTextures.ToString());
    }

    private void ToggleHDR(bool _isOn)
    {
        GameFSM.userSaveGame.hdr = _isOn;
        GameFSM.userSaveGame.hasChangedGraphicOptions = true;
        hasChangedOption = true;
        SoundManager.Instance.Play2DSound(clickSound);

        EventTracker.Instance.OptionChanged("HDR", GameFSM.userSaveGame.hdr.ToString());
    }

    private void ToggleAntialiasingCity(bool _isOn)
    {
        GameFSM.userSaveGame.antialiasingCity = _isOn;
        GameFSM.userSaveGame.hasChangedGraphicOptions = true;
        hasChangedOption = true;
        SoundManager.Instance.Play2DSound(clickSound);

        EventTracker.Instance.OptionChanged("CityAliasing", GameFSM.userSaveGame.antialiasingCity.ToString());
    }

    private void ToggleAntialiasingCombat(bool _isOn)
    {
        GameFSM.userSaveGame.antialiasingCombat = _isOn;
        GameFSM.userSaveGame.hasChangedGraphicOptions = true;
        hasChangedOption = true;
        SoundManager.Instance.Play2DSound(clickSound);

        EventTracker.Instance.OptionChanged("CombatAliasing", GameFSM.userSaveGame.antialiasingCombat.ToString());
    }

    private void ToggleHQShaders(bool _isOn)
    {
        GameFSM.userSaveGame.hqShaders = _isOn;
        GameFSM.userSaveGame.hasChangedGraphicOptions = true;
        hasChangedOption = true;
        SoundManager.Instance.Play2DSound(clickSound);

        EventTracker.Instance.OptionChanged("HQShaders", GameFSM.userSaveGame.hqShaders.ToString());
    }

    private void ToggleMultipleFighters(bool _isOn)
    {
        GameFSM.userSaveGame.multipleGladiatorsCity = _isOn;
        GameFSM.userSaveGame.hasChangedGraphicOptions = true;
        hasChangedOption = true;
        SoundManager.Instance.Play2DSound(clickSound);

        EventTracker.Instance.OptionChanged("MultipleFightersInCity", GameFSM.userSaveGame.multipleGladiatorsCity.ToString());
    }

    private void ToggleLocalNotifications(bool _isOn)
    {
        // Passed straight to the manager and applied at once; unlike the graphics options, it is
        // not written to the save here.
        LocalNotificationsManager.Instance.ToggleNotifications(_isOn);

        EventTracker.Instance.OptionChanged("ToggleNotifications", _isOn.ToString());
    }

    private void ToggleWarOrderPush(bool subscribe)
    {
        // Interactable doubles as a busy flag, so value changes are ignored while a request is
        // pending. On failure the toggle reverts to !subscribe. That revert raises onValueChanged,
        // but it is skipped because interactable is still false, and only then is the toggle
        // enabled again.
        if (warOrdersPush.interactable)
        {
            warOrdersPush.interactable = false;
            if (GFFOnlineManager.Instance != null && GFFOnlineManager.Instance.IsReady())
            {
                GFFOnlineManager.Instance.ClanWarsRecieveOrderPush(subscribe, (bool success) =>
                {
                    if (!success)
                        warOrdersPush.isOn = !subscribe;
                    warOrdersPush.interactable = true;
                });
            }
        }
    }

    void ToggleNotificationsPanel(GameObject source)
    {
        // Opening shows the panel, hides graphics, re-enables the graphics button and uses the
        // same slide-in; a second press only hides the panel.
        if (!notificationsPanel.activeSelf)
        {
            notificationsPanel.SetActive(true);
            graphicsButton.interactable = true;
            graphicsPanel.SetActive(false);

            notificationsPanel.transform.DOMove(notificationsPanel.transform.position - Vector3.right * 1f, 0.2f).From();
        }
        else
            notificationsPanel.SetActive(false);
    }

    private void LanguageButton_OnClickEvent(GameObject _source)
    {
        // Cycle to the next language using an exact match on the upper-cased current name.
        // Example: with the list {EN, ES, FR} and "fr" loaded, the index 2 becomes 3, wraps to 0,
        // and EN loads. A current language not in the list also loads index 0.
        string _currentLang = LocalizationManager.getInstance().getLanguageLoaded().ToUpper();
        string[] _allLang = LocalizationManager.GetAllAvailableLanguages();
        int _currentIndex = Array.IndexOf(_allLang, _currentLang);

        if (_currentIndex >= 0)
        {
            _currentIndex++;
            if (_currentIndex >= _allLang.Length)
            {
                _currentIndex = 0;
            }
        }
        else
        {
            _currentIndex = 0;
        }

        string _loadLang = _allLang[_currentIndex];
        LocalizationManager.getInstance().LoadLanguageV2(_loadLang);
        // The choice is saved so it persists, then the label is refreshed to show it.
        GameFSM.userSaveGame.language = _loadLang;
        SaveGameManager.Instance.SaveGame();

        RefreshLanguage();
    }

    private void RefreshLanguage()
    {
        string _currentLang = LocalizationManager.getInstance().getLanguageLoaded();
        // The label text comes from the key "_" plus the upper-cased code; for example, "es" looks
        // up "_ES".
        _currentLang = RebornLocalization.Get(string.Format("_{0}", _currentLang.ToUpper()));
        languageLabel.text = _currentLang;

        RebornLocalizationExt.ArabicFix(languageLabel);
    }
}
