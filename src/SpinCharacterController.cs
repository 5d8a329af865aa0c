/*
 * Drives the host character of the spin minigame: SpinMinigameFsm events set animator triggers and
 * open localized speech bubbles through a DialogManager. Init must run first, because it enables
 * advice and assigns the animator that the handlers use. One bubble is tracked at a time; each new
 * advice removes the previous one, and a tap or a ten-second timer closes it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class SpinCharacterController : MonoBehaviour
{
      /// <summary>
      /// Raised by ClickAwningButton after its sound plays, and only when something is subscribed.
      /// </summary>
      public static Action OnButtonPressed;

      public Dialog     dialogPrefab;
      public Transform  dialogPivot;
      public AudioClip  buttonClip;

      private Animator CharacterAnimator;
      private DialogManager dialogManager;

      private Dialog currentDialog;
      /// <summary>
      /// Gate for GenerateAdvice; no bubble is shown until ActiveCharacter(true) or Init runs.
      /// </summary>
      private bool isEnable = false;

      /// <summary>
      /// Seconds before GenerateAdvice's Invoke closes a bubble.
      /// </summary>
      private float autoCloseTime = 10;

      #region Events

      private void OnEnable()
      {
            SpinMinigameFsm.OnDeadCollected += SpinMinigameFsm_OnDeadCollected;
            SpinMinigameFsm.OnSpinStartRunning += SpinMinigameFsm_OnSpinStartRunning;
            SpinMinigameFsm.OnRewardCollected += SpinMinigameFsm_OnRewardCollected;
            SpinMinigameFsm.OnNewRoundGenerated += SpinMinigameFsm_OnNewRoundGenerated;
            SpinMinigameFsm.OnGeneratingRound += SpinMinigameFsm_OnGeneratingRound;
            SpinMinigameFsm.OnMiniGameFinished += SpinMinigameFsm_OnMiniGameFinished;
      }

      private void OnDisable()
      {
            SpinMinigameFsm.OnDeadCollected -= SpinMinigameFsm_OnDeadCollected;
            SpinMinigameFsm.OnSpinStartRunning -= SpinMinigameFsm_OnSpinStartRunning;
            SpinMinigameFsm.OnRewardCollected -= SpinMinigameFsm_OnRewardCollected;
            SpinMinigameFsm.OnNewRoundGenerated -= SpinMinigameFsm_OnNewRoundGenerated;
            SpinMinigameFsm.OnGeneratingRound -= SpinMinigameFsm_OnGeneratingRound;
            SpinMinigameFsm.OnMiniGameFinished -= SpinMinigameFsm_OnMiniGameFinished;
      }

      void Update()
      {
            // Any left click or touch anywhere on screen closes the current bubble.
            if (Input.GetMouseButtonDown(0))
            {
                  ClearDialog();
            }
      }

      private void SpinMinigameFsm_OnMiniGameFinished()
      {
            GenerateAdvice(SpinCharaceterAdvice.END_MINIGAME);
      }

      private void SpinMinigameFsm_OnGeneratingRound()
      {
            CharacterAnimator.SetTrigger("PressButton");
      }

      private void SpinMinigameFsm_OnNewRoundGenerated(int round)
      {
            // Round 0 gets no advice here; the opening advice comes from Init.
            if(round > 0)
                GenerateAdvice(SpinCharaceterAdvice.SPIN_AGAIN);
      }

      private void SpinMinigameFsm_OnRewardCollected(SpinPiece obj)
      {
            CharacterAnimator.SetTrigger("Win");
      }

      private void SpinMinigameFsm_OnSpinStartRunning()
      {
            // Clears the bubble first, so no advice stays on screen while the wheel turns.
            ClearDialog();
            CharacterAnimator.SetTrigger("SpinRunning");
      }

      private void SpinMinigameFsm_OnDeadCollected()
      {
            GenerateAdvice(SpinCharaceterAdvice.TRY_AGAIN);
            CharacterAnimator.SetTrigger("Lose");
      }

      #endregion

      /// <summary>
      /// The animator must be assigned before GenerateAdvice, which sets the Talk trigger for
      /// START_PLAY.
      /// </summary>
      public void Init()
      {
            ActiveCharacter(true);
            dialogManager = new DialogManager();
            CharacterAnimator = GetComponent<Animator>();
            CharacterAnimator.SetTrigger("Idle");

            GenerateAdvice(SpinCharaceterAdvice.START_PLAY);
      }

      public void GenerateAdvice (SpinCharaceterAdvice _id)
      {
            // Runs before the enabled check, so a call while disabled still removes the current
            // bubble.
            ClearDialog();

            if (isEnable)
            {
                  currentDialog  = dialogManager.ShowDialog(dialogPivot, dialogPrefab, 0, true, Dialog.DialogPosition.UPPER_LEFT);
                  Text text = currentDialog.backgroundParent.GetComponent<CombatDialogContainer>().text;

                  // START_PLAY, SWIPE_TUTO and END_MINIGAME also set the Talk trigger, while
                  // TRY_AGAIN and SPIN_AGAIN only change the text; every text goes through
                  // ArabicFix after it is set.
                  switch (_id)
                  {
                        case SpinCharaceterAdvice.START_PLAY:
                              CharacterAnimator.SetTrigger("Talk");
                              text.text = RebornLocalization.Get("SPIN_TUTORIAL_INTRO");
                              RebornLocalizationExt.ArabicFix(text);

                              break;
                        case SpinCharaceterAdvice.TRY_AGAIN:
                              text.text = RebornLocalization.Get("SPIN_TUTORIAL_TRY_AGAIN");
                              RebornLocalizationExt.ArabicFix(text);
                              break;
                        case SpinCharaceterAdvice.SPIN_AGAIN:
                              text.text = RebornLocalization.Get("SPIN_TUTORIAL_NEXT_SPIN");
                              RebornLocalizationExt.ArabicFix(text);
                              break;
                        case SpinCharaceterAdvice.SWIPE_TUTO:
                              CharacterAnimator.SetTrigger("Talk");
                              text.text = RebornLocalization.Get("SPIN_TUTORIAL_SWIPE");
                              RebornLocalizationExt.ArabicFix(text);
                              break;
                        case SpinCharaceterAdvice.END_MINIGAME:
                              CharacterAnimator.SetTrigger("Talk");
                              text.text = RebornLocalization.Get("SPIN_END_COLLECT_PRIZES");
                              RebornLocalizationExt.ArabicFix(text);
                              break;
                  }

                  // Invoked by method name, so renaming ClearDialog would stop the timer without a
                  // compile error.
                  Invoke("ClearDialog", autoCloseTime);
            }
      }

      /// <summary>
      /// Does nothing when no bubble has been shown.
      /// </summary>
      public void ClearDialog()
      {
            if (currentDialog != null)
            {
                  Destroy(currentDialog.gameObject);
            }
      }

      public void ActiveCharacter (bool _active)
      {
            isEnable = _active;
      }

      public void ClickAwningButton()
      {
            if (buttonClip != null)
                  SoundManager.Instance.Play2DSound(buttonClip, SoundManager.SoundMangerAudiomixers.INTERFACE_SFX);

            if (OnButtonPressed != null)
            {
                  OnButtonPressed();
            }
      }
}
