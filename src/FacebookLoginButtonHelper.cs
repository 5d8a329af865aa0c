/*
 * Keeps a login button's interactability and label in step with the Facebook SDK state. On enable
 * and on resume, CheckStatus sets the status from scratch. Each frame, Update polls the SDK to
 * move between not initialized, not logged and logged. CheckStatus sets the disabled state when
 * GameFSM turns Facebook login off, and Update never leaves it. ChangeStatus applies the label and
 * interactability for a status and ignores repeats.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;

public class FacebookLoginButtonHelper : MonoBehaviour
{
    private enum Status
    {
        NOT_INITIALIZED,
        NOT_LOGGED,
        LOGGED,
        DISABLED
    }
    
    public RebornButton loginButton;
    public Text loginButtonText;

    /// <summary>
    /// Defaults to NOT_INITIALIZED. A first change to that value is therefore skipped by
    /// ChangeStatus, and the button keeps its inspector state.
    /// </summary>
    private Status status;

    private static readonly string FACEBOOK_BUTTON_DISABLED_KEY = "FACEBOOK_BUTTON_DISABLED";
    private static readonly string SETTINGS_LOGIN_KEY = "SETTINGS_LOGIN";

    void OnEnable()
    {
        this.CheckStatus();
        // The handler is added here and removed in OnDisable, so a disabled helper receives no
        // language events.
        LocalizationManager.getInstance().onLanguageChanged += OnLanguageChanged;
    }

    void OnDisable()
    {
        LocalizationManager.getInstance().onLanguageChanged -= OnLanguageChanged;
    }

    void OnApplicationPause(bool _paused)
    {
        if (_paused == false)
        {
            this.CheckStatus();
        }
    }

    void Update()
    {
        // Only one transition happens per frame. An SDK that becomes initialized and logged in at
        // once moves to NOT_LOGGED this frame and to LOGGED on the next.
        if (this.status == Status.NOT_INITIALIZED && FB.IsInitialized == true)
        {
            this.ChangeStatus(Status.NOT_LOGGED);
        }
        else if (this.status == Status.NOT_LOGGED && FB.IsLoggedIn == true)
        {
            this.ChangeStatus(Status.LOGGED);
        }
        else if (this.status == Status.LOGGED && FB.IsLoggedIn == false)
        {
            this.ChangeStatus(Status.NOT_LOGGED);
        }
    }

    private void CheckStatus()
    {
        if (GameFSM.Instance.enableFacebookLogin == false)
        {
            this.ChangeStatus(Status.DISABLED);
        }
        else if (FB.IsInitialized == false)
        {
            this.ChangeStatus(Status.NOT_INITIALIZED);
        }
        else if (FB.IsInitialized == true && FB.IsLoggedIn == false)
        {
            this.ChangeStatus(Status.NOT_LOGGED);
        }
        else if (FB.IsInitialized == true && FB.IsLoggedIn == true)
        {
            this.ChangeStatus(Status.LOGGED);
        }
    }

    private void ChangeStatus(Status _newStatus)
    {
        if(this.status == _newStatus)
        {
            return;
        }

        switch (_newStatus)
        {
            case Status.NOT_INITIALIZED:
                this.loginButton.interactable = false;
                this.loginButtonText.text = RebornLocalization.Get(SETTINGS_LOGIN_KEY);
				this.loginButtonText.ArabicFix();
                break;
            case Status.NOT_LOGGED:
                this.loginButton.interactable = true;
                this.loginButtonText.text = RebornLocalization.Get(SETTINGS_LOGIN_KEY);
				this.loginButtonText.ArabicFix();
                break;
            case Status.LOGGED:
                // While logged in, the button is not interactable and shows the
                // FACEBOOK_BUTTON_DISABLED text instead of the login label.
                this.loginButton.interactable = false;
                this.loginButtonText.text = RebornLocalization.Get(FACEBOOK_BUTTON_DISABLED_KEY);
				this.loginButtonText.ArabicFix();
				break;
            case Status.DISABLED:
                this.loginButton.interactable = false;
                this.loginButtonText.text = RebornLocalization.Get(SETTINGS_LOGIN_KEY);
				this.loginButtonText.ArabicFix();
                break;
        }

        this.status = _newStatus;
    }

    private void OnLanguageChanged()
    {
        Status previousStatus = this.status;
        // Switching away and back gets past the repeat check, so the label is fetched again in the
        // new language. If the status already was NOT_INITIALIZED, both calls are skipped.
        this.ChangeStatus(Status.NOT_INITIALIZED);
        this.ChangeStatus(previousStatus);
    }
}
