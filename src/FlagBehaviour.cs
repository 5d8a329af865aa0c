/*
 * Drives a collapsible flag menu. The X button toggles it, rotating the button and tweening the
 * flag's size between a closed and an opened size. While the menu is open, the settings, log,
 * ranking, online results and messages buttons are subscribed to open their windows; closing
 * removes those handlers and shows the feedback button again. For spectators the menu group is
 * hidden, and Update polls until spectating ends, then runs the normal enable setup.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FlagBehaviour : MonoBehaviour
{
    public RectTransform flagTr;
    public RectTransform buttonsGrpTr;

    public RebornButton xBtn;

    public RebornButton settingsBtn;
    public RebornButton logBtn;
    public RebornButton rankingBtn;
    public RebornButton onlineResultsBtn;

    public RebornButton messagesAndSocailBtn;
    public OnlineMessagesNotificationBadge messagesNotificationBadge;

    public GameObject giveFeedBackButton;
    public Image xButtonImage;

    public RectTransform groupObj;

    /// <summary>
    /// Both sizes are captured once, on the first non-spectator enable, from the layout at that
    /// moment.
    /// </summary>
    private Vector2 closedSize;
    private Vector2 openedSize;
    public float offsetFlagSize;

    public float tweenTime = 0.5f;
    private bool shown;
    private bool checkSpectator;
    private bool m_isSetup = false;
  
    void OnEnable ()
    {
        if (GameFSM.Instance.isSpectator)
        {
            groupObj.gameObject.SetActive(false);
            checkSpectator = true;
        }
        else
        {
            // This handler is subscribed on every enable and removed in OnDisable, so each
            // enable/disable cycle leaves one subscription; Update's call does not add a second.
            xBtn.OnClickEvent -= OnFlagToggleTouch;
            xBtn.OnClickEvent += OnFlagToggleTouch;

            if (!m_isSetup)
            {
                m_isSetup = true;

                shown = false;

                closedSize = flagTr.sizeDelta;
                // The opened height adds the buttons group's height and subtracts offsetFlagSize;
                // for example, a closed 200x80 flag with a 300-high group and an offset of 20
                // opens to 200x360.
                openedSize = (closedSize + new Vector2(0, buttonsGrpTr.sizeDelta.y)) - new Vector2(0, offsetFlagSize);
            }
        }
    }

    void OnDisable()
    {
        xBtn.OnClickEvent -= OnFlagToggleTouch;
    }

    private void Update()
    {
        if (checkSpectator)
        {
            if (!GameFSM.Instance.isSpectator)
            {
                groupObj.gameObject.SetActive(true);
                checkSpectator = false;
                // Called directly because the component stays enabled, so Unity will not run
                // OnEnable again on its own.
                OnEnable();
            }
        }
    }

    private void OnFlagToggleTouch(GameObject _target)
    {
        // The state flips at once, and the button subscriptions below follow it: each open adds
        // one subscription per button and each close removes it.
        shown = !shown;
        Vector3 btnRot;
        Vector2 clippingSize;
        Ease easing;

        if (shown)
        {
            settingsBtn.OnClickEvent += OnClickSetting;
            logBtn.OnClickEvent += OnClickLog;
            rankingBtn.OnClickEvent += OnClickRanking;
            onlineResultsBtn.OnClickEvent += OnOnlineResultsClick;
            messagesAndSocailBtn.OnClickEvent += OnClickMessages;

            giveFeedBackButton.SetActive(false);


            btnRot = new Vector3(0.0f, 0.0f, -45);
            clippingSize = openedSize;
            easing = Ease.OutBack;
        }
        else
        {
            settingsBtn.OnClickEvent -= OnClickSetting;
            logBtn.OnClickEvent -= OnClickLog;
            rankingBtn.OnClickEvent -= OnClickRanking;
            onlineResultsBtn.OnClickEvent -= OnOnlineResultsClick;
            messagesAndSocailBtn.OnClickEvent -= OnClickMessages;

            giveFeedBackButton.SetActive(true);

            btnRot = Vector3.zero;
            clippingSize = closedSize;
            easing = Ease.InBack;
        }

        StartCoroutine(TweenFlag(btnRot, clippingSize, easing));
    }

    private IEnumerator TweenFlag(Vector3 btnRot, Vector2 clippingSize, Ease easing)
    {
        // The tweens wait until scene loading ends, so a toggle made during loading animates
        // afterwards.
        while (SceneLoader.LoadingScene)
        {
            yield return null;
        }

        xButtonImage.transform.DOLocalRotate(btnRot, tweenTime);

        flagTr.DOSizeDelta(clippingSize, tweenTime).SetEase(easing);
    }

    private void OnClickSetting(GameObject _source)
    {
        CityHud.Instance.optionWindow.Open();
    }

    private void OnClickLog(GameObject _source)
    {
        CityHud.Instance.achievementWindow.Open();
        // The log button also closes the flag after opening its window; the other buttons leave it
        // open.
        OnFlagToggleTouch(this.gameObject);
    }

    private void OnClickRanking(GameObject _source)
    {
        CityHud.Instance.rankingWindow.Open();
    }

    /// <summary>
    /// Opens the online results window.
    /// </summary>
    private void OnOnlineResultsClick(GameObject _source)
    {
        CityHud.Instance.OpenMultiplayerResultsWindow(false);
    }

    private void OnClickMessages(GameObject _source)
    {
        CityHud.Instance.onlineMessageAndSocialWindow.Open();
    }

    public void ShowIfClosed()
    {
        // Does nothing while the component is inactive, because the sizes and the X handler are
        // set up in OnEnable.
        if (!isActiveAndEnabled)
        {
            return;
        }

        if (!shown)
        {
            OnFlagToggleTouch(null);
        }
    }
}
