/*
 * Shows one fighter as a row in a building's action window and keeps that row in step with task
 * events. Initialize stores the fighter, building and window, subscribes to four task-manager
 * events and to the thumbnail's onShow, and sets the background, class icon and level. It then
 * calls the subclass's InitializeData before the first UpdateStatus. When a task that is neither
 * production nor invalid is added or completed, the row refreshes; if the task targets this row's
 * fighter, it also plays the window's start or end particles and sound and calls the window's
 * TaskStatusChanged. Remove drops the task and thumbnail subscriptions, cancels the pending
 * thumbnail request and destroys the thumbnail, and the window calls it before destroying the row.
 */
using DG.Tweening;
using Reborn.TaskManaging;
using UnityEngine.UI;
using UnityEngine;

public abstract class GFFGladiatorActionInfo : GFFSlotUI {

    public Image bgImg;
    public Image classImg;
    public Image infoImage;
    public Thumbnail iconGladiator;
    public GameObject levelUpBadge;
    public Text gladiatorNameTxt;
    public Text disabledTxt;
    [Tooltip("OPTIONAL")]
    public Text gladiatorLevelTxt;
    public Material disabledMat;
    public Material disabledMatForThumbnails;
    public RebornButton actionButton;
    public RebornButton infoButton;
    protected Building myBuilding;
    public CityFighter gladiator;
    public GameObject timeAndMoneyBackground;
    public MaskableGraphic[] imagesToDisable;
    public Sprite gladiatorBg;
    public Sprite heroBg;
    private static readonly string THUMBNAIL_CONFIG_ID = "TRAINING_AND_INFIRMARY";

    private GFFGladiatorsActionWindow myWindow;
    protected Material originalThumbnailImageMaterial;

    /// <summary>
    /// Called from Initialize after the background, class icon and level text are set and before
    /// the first UpdateStatus, so subclass data is ready when UpdateStatus first runs.
    /// </summary>
    protected abstract void InitializeData();
    /// <summary>
    /// Override this method to customize the behaviour when the action button is clicked 
    /// </summary>
    protected abstract void DoAction();

    /// <summary>
    /// Each call adds another handler to every event below, so it is meant to run once per row
    /// instance; returning this lets creation and setup be chained.
    /// </summary>
    public GFFGladiatorActionInfo Initialize(CityFighter _gladiator, Building _building, GFFGladiatorsActionWindow _window) {
        myWindow = _window;
        gladiator = _gladiator;
        myBuilding = _building;

        // Save the original material so that it can be restored later on when recycling the element
        originalThumbnailImageMaterial = iconGladiator.rawImg.material;

        TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += HandleOnTaskComplete;
        TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
        TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnManual;
        TaskManager<TaskTypes>.Instance.OnTaskAdded += HandleOnTaskAdded;

        // The background is swapped only when gladiatorBg is assigned: heroes get heroBg and every
        // other fighter type gets gladiatorBg.
        if (gladiatorBg != null)
        {
            if (_gladiator.Data.type != FighterTypes.HERO)
                bgImg.sprite = gladiatorBg;
            else
                bgImg.sprite = heroBg;
        }

        if (classImg != null)
            classImg.sprite = FighterManager.Instance.GetClassSprite(_gladiator.Data.type);

        SetLevelText();

        InitializeData();
        // UpdateStatus runs after InitializeData so that overrides can rely on subclass data.
        UpdateStatus();

        actionButton.OnClickEvent += OnClickHandler;

        iconGladiator.GetComponent<ScrollAutoHideElement>().ForceRefresh();

        // The thumbnail is drawn now only if the component is already enabled; otherwise the
        // onShow subscription below draws it when it is shown.
        if (iconGladiator.enabled)
            ShowIcon();

        iconGladiator.onShow += ShowIcon;

        // The lambda reads the gladiator field at click time, so it opens the fighter window for
        // whichever fighter the row holds then.
        infoButton.OnClickEvent += ( (go) => { CityHud.Instance.FighterWindow.OpenWithOwnedFighter(gladiator); } );

        return this;
    }

    private void ShowIcon()
    {
        // The async id ties this draw request to the fighter, so Remove and OnDisable can cancel
        // it with the same id.
        FighterThumbnailsDrawerHelper.DrawThumbnail(iconGladiator, gladiator.Data, GetAsyncId(gladiator.Data));
    }

    public void Remove() {
        // The task manager instance is null-checked before unsubscribing, so Remove still cleans
        // up the thumbnail when the manager no longer exists.
        if (TaskManager<TaskTypes>.Instance != null) {
            TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
            TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnManual;
            TaskManager<TaskTypes>.Instance.OnTaskAdded -= HandleOnTaskAdded;
            TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= HandleOnTaskComplete;
        }
        if (iconGladiator != null)
        {
            iconGladiator.onShow -= ShowIcon;
        }

        FighterManager.Instance.RemoveAsyncRequest(GetAsyncId(gladiator.Data));

        iconGladiator.DestroyThumbnail();
    }

    private string GetAsyncId(FighterData _fighter)
    {
        // A fighter with id "abc" gets "abc_ACTION_INFO", which keeps this row's requests apart
        // from other requests made for the same fighter.
        return _fighter.id + "_ACTION_INFO";
    }

    private void HandleOnTaskComplete(Task<TaskTypes> _task) {

        // Production and invalid tasks never affect these rows.
        if (_task.type != TaskTypes.PRODUCTION && _task.type != TaskTypes.INVALID) {
            if (_task.GetTarget() == null)//city hero
                return;

            CityFighter fighter = _task.GetTarget().GetComponent<CityFighter>();
            if (fighter != null) {
                // UpdateStatus runs for a task on any fighter, not only this row's fighter;
                // particles, sound and the window notification are kept for this row's own
                // fighter.
                UpdateStatus();
                if (fighter == gladiator) {
                    if (myWindow.endParticles != null) {
                        ParticleSystemManager.Instance.Emit(myWindow.endParticles, transform.position, true);
                    }
                    if (myWindow.endSound != null) {
                        SoundManager.Instance.Play2DSound(myWindow.endSound, SoundManager.SoundMangerAudiomixers.ui);
                    }

                    myWindow.TaskStatusChanged();
                }
            }
        }
    }

    private void HandleOnManual(Task<TaskTypes> _task)
    {
        // A manual task on this row's fighter is marked completed here, which may in turn raise
        // the completion handlers.
        if (_task.type != TaskTypes.PRODUCTION && _task.type != TaskTypes.INVALID && _task.GetTarget() == gladiator)
        {
            _task.ChangeStatus(Status.COMPLETED);
        }
    }

    private void HandleOnTaskAdded(Task<TaskTypes> _task) {
        if (_task.type != TaskTypes.PRODUCTION && _task.type != TaskTypes.INVALID && _task.GetTarget() != null) {
            CityFighter fighter = _task.GetTarget().GetComponent<CityFighter>();
            if (fighter != null) {
                UpdateStatus();
                if (fighter == gladiator) {
                    if (myWindow.startParticles != null) {
                        ParticleSystemManager.Instance.Emit(myWindow.startParticles, transform.position, true);
                    }
                    if (myWindow.startSound != null) {
                        SoundManager.Instance.Play2DSound(myWindow.startSound, SoundManager.SoundMangerAudiomixers.ui);
                    }

                    myWindow.TaskStatusChanged();
                }
            }
        }
    }

    private void OnClickHandler(GameObject _obj) {
        // UpdateStatus follows DoAction so the row shows the action's result at once.
        DoAction();
        UpdateStatus();
    }

    private void OnDisable() {
        // The gladiator check covers rows disabled before Initialize ever ran.
        if (gladiator != null)
            FighterManager.Instance.RemoveAsyncRequest(GetAsyncId(gladiator.Data));
    }

    protected void SetLevelText()
    {
        if(gladiatorLevelTxt != null)
            gladiatorLevelTxt.text = FighterManager.Instance.GetReadableRankAndMetaLevel(gladiator.Data.GetMetaLevel());
    }
    protected void ToggleImagesToDisable(bool _toggle) {

        foreach (MaskableGraphic graphic in imagesToDisable) {
            // true clears the material back to the default (null); false applies disabledMat to
            // every listed graphic.
            graphic.material = _toggle ? null : disabledMat;
        }
    }

    public virtual void UpdateStatus()
    {
        gladiatorNameTxt.text = gladiator.GetGladiatorName();
        // ArabicFix is applied after the text is assigned, and again each time the name is
        // refreshed.
        gladiatorNameTxt.ArabicFix();

    }
}
