/*
 * Drives tutorial presentation: dialog panels, a combat text panel, UI and world-space arrows, and
 * locking of scene buttons while a step waits for the player. Panels and the shared arrow are
 * loaded from Resources on first use and then reused. Each Show method records the stage to
 * resume. EndTutorialDialog or EndArrowAndResume later hides what was shown, re-enables the
 * buttons this class disabled and resumes that stage. Button state lives in cachedBtns, which the
 * block methods fill and RestoreButtons empties.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Reborn;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class TutorialHelper
{
    /// <summary>
    /// Buttons with this tag are left untouched by BlockUIButtons.
    /// </summary>
    private readonly static string SUPPORT_BUTTON_TAG = "FeedbackButton";
    /// <summary>
    /// Set true by the block methods and false by RestoreButtons.
    /// </summary>
    public bool blockingButtons = false;
    /// <summary>
    /// Building the 3D arrow points at. ShowArrow3D and ShowArrow3DDrag take it from their target
    /// when they block buttons.
    /// </summary>
    public Building exception;

    private TutorialArrow arrow;
    private TutorialPanel[] panels;
    private TutorialPanel textPanel;
    /// <summary>
    /// Stage resumed when the current dialog or arrow ends; each Show call overwrites it, null
    /// included.
    /// </summary>
    private TutorialConsumableStage stageCaller;

    /// <summary>
    /// Buttons this class switched off and must switch back on; only buttons that were interactable
    /// are added.
    /// </summary>
    private List<RebornButton> cachedBtns;
    /// <summary>
    /// Size of the panels array; indices come from the PanelTypes enum value.
    /// </summary>
    private int numberOfTutorialDialogPanels = 2; //aqui aspectos generales y un texto
    private int lastLoadedPanelIndex = 0;

    /// <summary>
    /// Muestra una caja de dialogo en el tutorial
    /// </summary>
    /// <param name="_key"></param>
    public void ShowTutorialDialog(string _key, Sprite _sprite, TutorialConsumableStage _stageToResume, TutorialPanel.PanelTypes _tutorialPanel = TutorialPanel.PanelTypes.CHARACTER_GENERAL)
    {
        if (Tutorial.Instance != null)
        {
            // Runs through Tutorial's coroutine runner, since this class is not a MonoBehaviour;
            // nothing is shown when no Tutorial instance exists.
            Tutorial.StartCoroutineTutorial(ShowDialog(_key, _sprite, _stageToResume, _tutorialPanel));
        }
    }

    private IEnumerator ShowDialog(string _key, Sprite _sprite, TutorialConsumableStage _stageToResume, TutorialPanel.PanelTypes _tutorialPanelType = TutorialPanel.PanelTypes.CHARACTER_GENERAL)
    {
        //Mostramos los paneles cuando se carga la escena mega
        yield return new WaitForEndOfFrame();

        TutorialPanel panel = LoadPanel(_tutorialPanelType);
        stageCaller = _stageToResume;

        if (panel != null)
        {
            panel.gameObject.SetActive(true);
            panel.Init(_key, _sprite);
            // Only the panel's next button stays clickable while the dialog is up.
            BlockAllButtons(panel.nextButton);
        }
    }

    public void ShowTutorialText(string _key)
    {
        if (textPanel == null)
        {
            // This is a separate instance from the COMBAT_TEXT entry in panels, even though it is
            // built from the same prefab.
            textPanel = UnityEngine.Object.Instantiate(Resources.Load<TutorialPanel>("Tutorial/TutorialCombatPanel"));
        }

        textPanel.gameObject.SetActive(true);
        textPanel.Init(_key, null);
    }

    /// <summary>
    /// Muestra el tutorial cuando se clica encima de un icono que representa una ventana 
    /// </summary>
    /// <param name="_window"></param>
    public void ShowTutorialWindow(GFFWindow _window, Sprite _sprite, TutorialConsumableStage _stage)
    {
        TutorialPanel panel = LoadPanel(TutorialPanel.PanelTypes.CHARACTER_GENERAL);
        stageCaller = _stage;

        panel.gameObject.SetActive(true);
        panel.Init(null, _sprite);

        if (MapHud.Instance != null)
        {
            // The window is created on the map HUD's window layer, and closing it ends the dialog,
            // which restores buttons and resumes the stage.
            GFFWindow window = MapHud.Instance.CreateChild(_window, ResourceHud.CanvasLayer.WINDOWS, true);
            window.Open();
            window.OnClose += () =>
            {
                GameFSM.tutorialHelper.EndTutorialDialog();
            };
        }
    }

    private TutorialPanel LoadPanel(TutorialPanel.PanelTypes _tutorialPanel)
    {
        // The enum value is used directly as the array index, so each panel type needs a value
        // below numberOfTutorialDialogPanels. An unhandled type leaves the slot null and returns
        // null.
        int index = (int)_tutorialPanel;

        if (panels == null)
        {
            panels = new TutorialPanel[numberOfTutorialDialogPanels];
        }
        if (panels[index] == null)
        {
            switch (_tutorialPanel)
            {
                case TutorialPanel.PanelTypes.CHARACTER_GENERAL:
                    panels[index] = UnityEngine.Object.Instantiate(Resources.Load<TutorialPanel>("Tutorial/TutorialPanel"));
                    break;
                case TutorialPanel.PanelTypes.COMBAT_TEXT:
                    panels[index] = UnityEngine.Object.Instantiate(Resources.Load<TutorialPanel>("Tutorial/TutorialCombatPanel"));
                    break;
                default:
                    break;
            }
        }

        // Remembered so that EndTutorialDialog hides the panel shown last.
        lastLoadedPanelIndex = index;

        return panels[index];
    }

    public void CleanText()
    {
        if (textPanel != null)
        {
            textPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Finaliza el tutorial cuando el usuario clica sobre el botón de continuar
    /// </summary>
    public void EndTutorialDialog()
    {
        // Hides the text panel once it exists, and the last loaded dialog panel.
        if (textPanel != null)
        {
            textPanel.gameObject.SetActive(false);
        }
        if (panels != null)
        {
            panels[lastLoadedPanelIndex].gameObject.SetActive(false);
        }

        RestoreButtons();
        if (stageCaller != null)
        {
            stageCaller.Resume();
        }
    }

    public void CleanTutorialDialog()
    {
        foreach (TutorialPanel t_panel in panels)
        {
            if (t_panel != null)
            {
                UnityEngine.Object.Destroy(t_panel.gameObject);
            }
        }
    }

    public void ShowArrowUI(GameObject _target, RebornButton _button, TutorialConsumableStage _stageToResume = null, float _yOffset = 0)
    {
        if (arrow == null)
        {
            arrow = UnityEngine.Object.Instantiate(Resources.Load<TutorialArrow>("Tutorial/Arrow"));
        }
        stageCaller = _stageToResume;

        arrow.gameObject.SetActive(true);

        // Buttons from any earlier block are restored first, so the new block starts from an empty
        // cache.
        RestoreButtons();
        BlockAllButtons(_button);

        arrow.SetupArrow(_target, _button, _yOffset);
    }

    public void ShowArrowUI(RebornButton _target, TutorialConsumableStage _stageToResume = null, float _yOffset = 0)
    {
        ShowArrowUI(_target.gameObject, _target, _stageToResume, _yOffset);
    }

    public TutorialArrow ShowArrow3D(GameObject _target, TutorialConsumableStage _stageToResume = null, float _yOffset = 0, bool _blockButtons = true, bool _forceCreateNewArrow = false)
    {
        TutorialArrow newArrow = null;
        // With _forceCreateNewArrow, a new instance is made on each call and is not stored, so
        // EndArrowAndResume will not stop it; the caller keeps the returned arrow.
        if (arrow == null || _forceCreateNewArrow)
        {
            TutorialArrow n_arrow = UnityEngine.Object.Instantiate(Resources.Load<TutorialArrow>("Tutorial/Arrow"));
            if (!_forceCreateNewArrow)
            {
                arrow = n_arrow;
            }

            newArrow = n_arrow;
        }
        else if(arrow != null)
        {
            newArrow = arrow;
        }

        stageCaller = _stageToResume;
        newArrow.gameObject.SetActive(true);

        if (_blockButtons)
        {
            exception = _target.GetComponent<Building>();
            BlockAllButtons();
        }

        newArrow.StartArrow3D(_target, _yOffset);
        return newArrow;
    }

    public TutorialArrow ShowArrow3DDrag(GameObject _source, GameObject _target, TutorialConsumableStage _stageToResume = null, float _yOffset = 0, bool _blockButtons = true)
    {
        if (arrow == null)
        {
            arrow = UnityEngine.Object.Instantiate(Resources.Load<TutorialArrow>("Tutorial/Arrow"));
        }

        stageCaller = _stageToResume;
        arrow.gameObject.SetActive(true);

        if (_blockButtons)
        {
            exception = _source.GetComponent<Building>();
            BlockAllButtons();
        }

        arrow.StartArrow3D(_source, _target, _yOffset);
        return arrow;
    }

    /// <summary>
    /// Does nothing unless the stored arrow is active. When it is, this stops its tracking
    /// coroutines, completes and kills its tweens, hides it and restores buttons. If resume is
    /// true, the recorded stage is resumed, or _stage when none was recorded.
    /// </summary>
    public void EndArrowAndResume(TutorialConsumableStage _stage = null, bool resume = true)
    {
        if (arrow != null && arrow.isActiveAndEnabled)
        {
            arrow.StopAllCoroutines();
            arrow.arrow.rectTransform.DOKill(true);
            arrow.gameObject.SetActive(false);

            RestoreButtons();
            if (resume)
            {
                if (stageCaller != null)
                {
                    stageCaller.Resume();
                }
                else if (stageCaller == null && _stage != null)
                {
                    _stage.Resume();
                }
            }
        }
    }

    /// <summary>
    /// Unlike BlockAllButtons, this re-enables the listed exceptions, skips tagged support buttons
    /// and leaves blockingButtons unchanged.
    /// </summary>
    public void BlockUIButtons(params RebornButton[] _exceptions)
    {
        RebornButton[] allButtons = UnityEngine.Object.FindObjectsOfType<RebornButton>();
        List<RebornButton> exceptions = new List<RebornButton>();

        exceptions.AddRange(_exceptions);

        if (cachedBtns == null)
        {
            cachedBtns = new List<RebornButton>();
        }

        foreach (RebornButton btn in allButtons)
        {
            if (btn.CompareTag(SUPPORT_BUTTON_TAG))
            {
                continue;
            }

            if (!exceptions.Contains(btn))
            {
                if (btn.interactable)
                {
                    btn.interactable = false;
                    // Only buttons switched off here are cached, so RestoreButtons re-enables just
                    // those.
                    cachedBtns.Add(btn);
                }
            }
            else
            {
                btn.interactable = true;
            }
        }
    }

    //just a placeholder for now
    public void Block3DButtons(params RebornButton[] _exceptions)
    {
        blockingButtons = true;
    }

    public void BlockAllButtons(params RebornButton[] _exceptions)
    {
        RebornButton[] allButtons = UnityEngine.Object.FindObjectsOfType<RebornButton>();
        List<RebornButton> exceptions = new List<RebornButton>();
        exceptions.AddRange(_exceptions);

        blockingButtons = true;

        if (cachedBtns == null)
        {
            cachedBtns = new List<RebornButton>();
        }

        foreach (RebornButton btn in allButtons)
        {
            // Exceptions, buttons that are already disabled and buttons tagged
            // IgnoreButtonForTutorial keep their current state.
            if (!exceptions.Contains(btn) && btn.interactable && !btn.CompareTag("IgnoreButtonForTutorial"))
            {
                btn.interactable = false;
                cachedBtns.Add(btn);
            }
        }
    }

    public void RestoreButtons()
    {
        blockingButtons = false;

        // Buttons destroyed since caching compare equal to null and are skipped.
        if (cachedBtns != null && cachedBtns.Count > 0)
        {
            foreach (RebornButton btn in cachedBtns)
            {
                if (btn != null)
                {
                    btn.interactable = true;
                }
            }

            cachedBtns.Clear();
        }
    }

    /// <summary>
    /// Hides and disables the combat auto button and its toggle, but only when the combat HUD, its
    /// combat state and the auto button all exist.
    /// </summary>
    public void DisableAutoButton()
    {
        NewCombatHud newCombatHud = CombatManager.Instance.GetCombatHud();

        if (newCombatHud != null && newCombatHud.combatState != null && newCombatHud.autoButton != null)
        {
            newCombatHud.autoButton.enabled = false;
            newCombatHud.combatState.combatToggleForAutoButton.enabled = false;
            newCombatHud.autoButton.gameObject.SetActive(false);
            newCombatHud.combatState.combatToggleForAutoButton.gameObject.SetActive(false);
        }
    }
}
