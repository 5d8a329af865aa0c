/*
 * Animates the spin wheel's pointer arrow as it passes pegs. Every trigger contact plays a tick
 * sound, but the arrow animation plays only between a spin starting and its reward or dead slice
 * being collected, as signalled by three SpinMinigameFsm events.
 */
using UnityEngine;

public class SpinArrowController : MonoBehaviour {

      [SerializeField] public AudioClip arrowSound;
      /// <summary>
      /// True only while a spin is running: set by OnSpinStartRunning and cleared on either
      /// outcome.
      /// </summary>
      bool detectCollision;
      Animation arrowAnimation;

      private void Start()
      {
            arrowAnimation = GetComponent<Animation>();
      }

      private void OnEnable()
      {
            SpinMinigameFsm.OnSpinStartRunning += SpinMinigameFsm_OnSpinStartRunning;
            SpinMinigameFsm.OnRewardCollected += SpinMinigameFsm_OnRewardCollected;
            SpinMinigameFsm.OnDeadCollected += SpinMinigameFsm_OnDeadCollected;
      }

      private void OnDisable()
      {
            SpinMinigameFsm.OnSpinStartRunning -= SpinMinigameFsm_OnSpinStartRunning;
            SpinMinigameFsm.OnRewardCollected -= SpinMinigameFsm_OnRewardCollected;
            SpinMinigameFsm.OnDeadCollected -= SpinMinigameFsm_OnDeadCollected;
      }

      void SpinMinigameFsm_OnDeadCollected()
      {
            detectCollision = false;
      }

      void SpinMinigameFsm_OnRewardCollected(SpinPiece obj)
      {
            detectCollision = false;
      }

      private void SpinMinigameFsm_OnSpinStartRunning()
      {
            detectCollision = true;
      }

      void OnTriggerEnter()
      {
            if (arrowSound != null)
                  SoundManager.Instance.Play2DSound(arrowSound, SoundManager.SoundMangerAudiomixers.INTERFACE_SFX);

            if (detectCollision && arrowAnimation != null)
            {
                  arrowAnimation.Play();
            }
      }

      public void ChangeAnimationSpeed (float _speed)
      {
            // Both directional clips get the same speed, so switching direction keeps the pace.
            arrowAnimation["Spin_Arrow_Move"].speed = _speed;
            arrowAnimation["Spin_Arrow_Move_Left"].speed = _speed;
      }


      /// <summary>
      /// Only exactly -1 selects the left clip; any other value, including other negatives, selects
      /// the default clip.
      /// </summary>
      public void ChangeAnimationDirection (float direction)
      {
            arrowAnimation.clip = arrowAnimation.GetClip("Spin_Arrow_Move");

            if (direction == -1)
            {
                  arrowAnimation.clip = arrowAnimation.GetClip("Spin_Arrow_Move_Left");
            }
      }
}
