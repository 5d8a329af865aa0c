/*
 * Scales its own transform by a given factor and slows the fighter's animator as that factor
 * grows. For factors of 1.5 or more it also shakes the combat camera downward on every step event
 * from the fighter's FloorMarksAndShadows. Initialize must run first, since it stores the fighter,
 * sets the big-enemy flag and subscribes to the step event that OnDisable later detaches.
 */
using UnityEngine;

public class FighterScaleHelper : MonoBehaviour
{
    private const float MIN_ANIMATOR_SPEED = 0.7f;

    private const float MAX_ANIMATOR_SPEED = 1f;

    private const float MIN_SCALE = 1f;

    private const float MAX_SCALE = 2f;

    private const float SCALE_FOR_BIG_ENEMIES = 1.5f;

    #region Variables

    private AbstractFighter fighter;

    private FloorMarksAndShadows floorAndMarks;

    private bool bigEnemy;

    public float defaultScale = 1;

    #endregion Variables

    #region Public functions

    public void Initialize(AbstractFighter _fighter)
    {
        Initialize(_fighter, defaultScale);
    }

    public void Initialize(AbstractFighter _fighter, float _scale)
    {
        fighter = _fighter;
        transform.localScale = Vector3.one * _scale;
        bigEnemy = _scale >= SCALE_FOR_BIG_ENEMIES;

        // Speed falls as scale rises: scale 1 gives speed 1.0, 1.5 gives 0.85, and 2 or more gives
        // 0.7, while scales below 1 clamp to 1.0.
        float normalizedScale = Mathf.InverseLerp(MIN_SCALE, MAX_SCALE, _scale);
        fighter.MyAnimator.speed = Mathf.Lerp(MAX_ANIMATOR_SPEED, MIN_ANIMATOR_SPEED, normalizedScale);

        floorAndMarks = fighter.GetComponent<FloorMarksAndShadows>();
        floorAndMarks.OnStep += FloorAndMarks_OnStep;
    }

    #endregion Public functions

    #region Private functions

    private void OnDisable()
    {
        if (floorAndMarks != null)
        {
            floorAndMarks.OnStep -= FloorAndMarks_OnStep;
        }
    }

    private void FloorAndMarks_OnStep()
    {
        if (bigEnemy)
        {
            CameraNoiseAndShake cameraShaker = CombatManager.Instance.CombatCamera.noiseAndShake;
            cameraShaker.Shake(0.2f, 1.5f, Vector3.down); ;
        }
    }

    #endregion Private functions
}
