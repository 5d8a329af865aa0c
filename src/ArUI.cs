/*
 * Base AR overlay: it shows the panel for each ArFsm stage, displays localised tracking errors and
 * stops AR from the back button. ArFsm calls the stage methods as it changes state; subclasses can
 * extend the virtual ones.
 */
using ElmeNex;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.iOS;

public class ArUi : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Localisation keys looked up in ShowError.
    /// </summary>
    static readonly string EXCESSIVE_MOTION_ERROR_KEY = "AR_EXCESSIVE_MOTION_ERROR";
    static readonly string INSUFFICIENT_FEATURES_KEY = "AR_INSUFFICIENT_FEATURES";
    #endregion

    #region Fields

    public RebornButton backButton;
    public GameObject creatingPlanesParent;
    public GameObject initializingParent;
    public Text errorLabel;

    protected ArFsm arFsm;

    #endregion

    #region MonoBehaviour

    protected virtual void Awake()
    {
        // Starts hidden; ArFsm.StartAr shows it and StopAr hides it.
        ToggleUI(false);
    }

    protected virtual void OnEnable()
    {
        // Subscribed only while enabled, so the back button stops AR only while this UI is active.
        backButton.OnClickEvent += BackButton_OnClickEvent;
    }

    protected virtual void OnDisable()
    {
        backButton.OnClickEvent -= BackButton_OnClickEvent;
    }
    #endregion

    public void Initialize(ArFsm _arFsm)
    {
        arFsm = _arFsm;
    }

    protected virtual void BackButton_OnClickEvent(GameObject _source)
    {
        arFsm.StopAr();
    }

    public void ToggleUI(bool _toggle)
    {
        gameObject.SetActive(_toggle);
    }

    public void ShowError(ARTrackingStateReason _reason)
    {
        bool showError = false;
        string errorKey = null;
        // Only excessive motion and insufficient features produce a message; any other reason
        // leaves the label unchanged.
        switch (_reason)
        {
            case ARTrackingStateReason.ARTrackingStateReasonExcessiveMotion:
                showError = true;
                errorKey = EXCESSIVE_MOTION_ERROR_KEY;
                break;
            case ARTrackingStateReason.ARTrackingStateReasonInsufficientFeatures:
                showError = true;
                errorKey = INSUFFICIENT_FEATURES_KEY;
                break;
        }

        if(showError)
        {
            string translated = RebornLocalization.Get(errorKey); 

            errorLabel.gameObject.SetActive(true);
            errorLabel.text = translated;

            errorLabel.ArabicFix();
        }
    }

    public void HideError()
    {
        errorLabel.gameObject.SetActive(false);
    }

    public virtual void InitState()
    {
        // Each stage method shows the back button, picks at most one of the two panels and clears
        // any error; the running stage hides both panels.
        backButton.gameObject.SetActive(true);
        creatingPlanesParent.SetActive(false);
        initializingParent.SetActive(true);
        HideError();
    }

    public virtual void CreatingPlanesState()
    {
        backButton.gameObject.SetActive(true);
        creatingPlanesParent.gameObject.SetActive(true);
        initializingParent.SetActive(false);
        HideError();
    }

    public virtual void RunningState()
    {
        backButton.gameObject.SetActive(true);
        creatingPlanesParent.gameObject.SetActive(false);
        initializingParent.SetActive(false);
        HideError();
    }

    /// <summary>
    /// Empty by default; scene hooks call it when the running state exits.
    /// </summary>
    public virtual void RunningStateExit()
    {

    }
}
