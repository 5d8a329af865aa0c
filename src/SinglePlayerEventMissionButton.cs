/*
 * Drives a world-map button for a single-player live event through preview, live, unplayable and
 * finished states. Setup picks the state from the event's timing and prerequisites, then renames
 * the object and picks the flag material from the chained match's stages. Preview and live modes
 * start a once-a-second RefreshTime countdown to the event's start or end. When one second or less
 * remains, RefreshTime stops itself and reruns Setup, moving the button to its next state.
 * Finished mode shows the chest while a reward is pending and otherwise plays the removal
 * animation. Claiming rewards ties that animation to the rewards window closing.
 */
using GladiatorManager.Enums;
using System;
using System.Collections;
using Zenlevel;
using DG.Tweening;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Boton de lanzada de la mision para la aventura.
/// </summary>
public class SinglePlayerEventMissionButton : AbstractMissionButton
{
    #region Variables
    public EasyFontTextMesh timeLeftLabel;
    public MeshRenderer flagMeshRenderer;
    public Material rounds;
    public Material chained;
    public Material survival;
    public GameObject time;
    public GameObject removeSinglePlayerParticles;
    public AudioClip removeSound;
    public Animator chest;
    public GameObject chestLigth;
    public GameObject chestParticles;
    public GameObject chestGameObject;

    public Vector3 positionToSetTheBuilding;

    /// <summary>
    /// Target of the countdown: the start date in preview mode and the end date in live mode. A
    /// null value counts as zero seconds left.
    /// </summary>
    DateTime? eventDateForTimer;
    #endregion Variables

    #region Builders Methods
    /// <summary>
    /// Setups this instance. Put all the buttons back to use.
    /// </summary>
    public bool Setup(SerializableLiveEvent _event = null)
    {
        missionType = MatchTypes.SINGLE_PLAYER_EVENT;
        if (_event != null)
        {
            this.liveEvent = _event;

            // Random live matches hide the chest object.
            if (chestGameObject != null && _event.GetLiveMatchesType() == LiveMatchesType.RANDOM)
            {
                chestGameObject.SetActive(false);
            }

            // The checks run in the order finished, started, previewable. If none holds, no mode
            // method runs and the button keeps its current visuals.
            if (liveEvent.HasFinished())
            {
                this.FinishMode();
            }
            else if (liveEvent.HasStarted())
            {
                string errorKey;
                // A started event whose public prerequisites fail is shown as unplayable, with no
                // running timer.
                if (liveEvent.MeetPublicPreRequiremenets(out errorKey))
                {
                    this.LiveMode();
                }
                else
                {
                    this.CantBePlayedMode();
                }
            }
            else if (liveEvent.CanBePreviewed())
            {
                this.PreviewMode();
            }

            gameObject.name = RebornLocalization.Get(_event.GetTitleKey());

            var data = GameFSM.gameData.GetLiveEventData(liveEvent.id);

            if (flagMeshRenderer != null)
            {
                // More than one stage at the HQ level the player had when joining uses the chained
                // flag. Otherwise the first stage's mode picks rounds or survival, and any other
                // mode leaves the material unchanged.
                if (_event.GetChainedMatch().GetStagesCount(true, data.playerHqLevelWhenJoined) > 1)
                {
                    flagMeshRenderer.material = chained;
                }
                else
                {
                    if (_event.GetChainedMatch().stages[0].matchMode == MatchMode.ROUNDS) flagMeshRenderer.material = rounds;
                    else if (_event.GetChainedMatch().stages[0].matchMode == MatchMode.ROUNDS_SURVIVAL) flagMeshRenderer.material = survival;
                }
            }
        }
        else
        {
            // With no event, the button goes straight to finished handling, which either shows the
            // chest or removes the button.
            this.FinishMode();
        }
        return true;
    }
    public void OnDestroy()
    {
        // Removes the handler added in OnEventClaimRewards. The Instance check covers the case
        // where the HUD is gone first.
        if (MapHud.Instance)
            MapHud.Instance.worldMapRewardsWindow.OnClose -= this.EventDisappear;
    }

    /// <summary>
    /// The mission appears with the nex state (claim rewards done & animation completed)
    /// </summary>
    public void PreviewMode()
    {
        time.SetActive(true);
        if (chest != null)
        {
            chest.enabled = false;
            chestLigth.SetActive(false);
            chestParticles.SetActive(false);
        }

        eventDateForTimer = liveEvent.StartDateTime;
        // RefreshTime cancels this repeat before rerunning Setup, so a rerun does not stack a
        // second timer.
        InvokeRepeating(nameof(RefreshTime), 0.0f, 1.0f);
    }

    /// <summary>
    /// This mission starts to be available now. (showing the time to end)
    /// </summary>
    public void LiveMode()
    {
        time.SetActive(true);
        if (chest != null)
        {
            chest.enabled = false;
            chestLigth.SetActive(false);
            chestParticles.SetActive(false);
        }

        eventDateForTimer = liveEvent.EndDateTime;

        InvokeRepeating(nameof(RefreshTime), 0.0f, 1.0f);
    }

    /// <summary>
    /// This mission has finished, but the rewards was not claimed yet.
    /// </summary>
    public void FinishMode()
    {
        LiveEventData liveEventData = GameFSM.gameData.GetLiveEventData(null);
        // The pending-reward flag decides between showing the lit, animated chest and removing the
        // button.
        if (liveEventData.hasRewardToBeClaimed)
        {
            time.SetActive(false);
            if (chest != null)
            {
                chest.enabled = true;
                chestLigth.SetActive(true);
                chestParticles.SetActive(true);
            }
        }
        else
        {
            this.EventDisappear();
        }
    }

    /// <summary>
    /// The event can't be played by few variables
    /// </summary>
    public void CantBePlayedMode()
    {
        time.SetActive(false);

        if (chest != null)
        {
            chest.enabled = false;
            chestLigth.SetActive(false);
            chestParticles.SetActive(false);
        }

        // Sets the countdown target but starts no timer, so the label is not refreshed in this
        // mode.
        eventDateForTimer = this.liveEvent.StartDateTime;
    }
    #endregion Builders Methods

    #region Updating Methods
    /// <summary>
    /// Refreshs the time.
    /// </summary>
    private void RefreshTime()
    {
        time.SetActive(true);

        // Nullable subtraction: a null target gives a null span and zero seconds, which ends the
        // countdown at once.
        TimeSpan? timeFaltante = eventDateForTimer - TimeManager.Instance.GetServerTime();
        float segFaltantes = (timeFaltante == null) ? 0 : (float)timeFaltante.Value.TotalSeconds;

        // For example, once a preview's start time passes, Setup switches it to live mode and
        // restarts the timer toward the end date.
        if (segFaltantes <= 1)
        {
            time.SetActive(false);
            this.CancelInvoke(nameof(RefreshTime));
            this.Setup(liveEvent);
        }
        else
        {
            // This local string shadows the time field within this branch.
            string time = Task<TaskTypes>.GetFormatedDate(segFaltantes);
            this.timeLeftLabel.Text = time;
        }
    }
    #endregion Updating Methods

    #region Event Disappear
    public void EventDisappear()
    {
        // Unity cannot start coroutines on inactive objects, so an already hidden button is left
        // as it is.
        if (gameObject.activeSelf)
            StartCoroutine(nameof(RemoveAnimation));
    }

    public void OnEventClaimRewards()
    {
        // Marking the event claimed with no pending reward makes a later FinishMode remove the
        // button instead of showing the chest.
        MapHud.Instance.worldMapRewardsWindow.OnClose += this.EventDisappear;

        GameFSM.gameData.GetLiveEventData(null).isClaimed = true;
        GameFSM.gameData.GetLiveEventData(null).hasRewardToBeClaimed = false;
    }
    /// <summary>
    /// animacion extraida de 'AbstractMission', para bosses.
    /// </summary>
    public IEnumerator RemoveAnimation()
    {
        gameObject.SetActive(true);
        Sequence removeSequence = DOTween.Sequence();
        float animationDuration = 0.5f;

        Tween scaleTween = transform.DOScale(Vector3.zero, animationDuration).SetEase(Ease.InBack);

        if (chest != null)
        {
            // The chest's shrink is appended before the button's, so with a chest the two run one
            // after the other for one second in total.
            Tween chestScaleTween = chest.gameObject.transform.DOScale(Vector3.zero, animationDuration).SetEase(Ease.InBack);
            removeSequence.Append(chestScaleTween);
        }


        removeSequence.Append(scaleTween);

        removeSequence.Play();

        // Particles and sound fire when the sequence starts, not when it ends. The particles sit
        // at the button's local origin and are destroyed after their constant start lifetime.
        yield return removeSequence.WaitForStart();

        GameObject particles = removeSinglePlayerParticles;
        GameObject newParticles = Instantiate(particles);
        newParticles.transform.SetParent(transform);

        newParticles.transform.localPosition = new Vector3(0, 0, 0);
        float destroyTime = newParticles.GetComponent<ParticleSystem>().main.startLifetime.constant;
        Destroy(newParticles, destroyTime);

        if (chest != null)
        {
            chestParticles.SetActive(false);
            chestLigth.SetActive(false);
        }

        SoundManager.Instance.Play2DSound(removeSound, SoundManager.SoundMangerAudiomixers.BUBBLES);

        // The coroutine ends when the whole sequence completes. The object is neither deactivated
        // nor destroyed here.
        yield return removeSequence.WaitForCompletion();
    }

    #endregion
}
