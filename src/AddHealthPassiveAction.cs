/*
 * Heals the target by a fraction of the executer's maximum life when the passive starts, then ends
 * the action at once; a target already at full life gets no label, particles or healing.
 */
using UnityEngine;

public class AddHealthPassiveAction : PassiveActionController
{
    public GameObject specialParticleSystem;

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        float healthQuantity = GetHealthQuantity();
        if (Target.MyLifeModule.GetPercentage() < 1f)
        {
            GFFLabelManager.Instance.SetNextImageForLabel(Target.transform, PassiveSkillSO.spriteIcon, GFFLabelManager.NextLabelImageType.LIFE);
            if (specialParticleSystem != null)
            {
                ParticleSystemManager.Instance.Emit(specialParticleSystem, Executer.transform.position, true);
            }

            Target.MyLifeModule.AddLife(healthQuantity);
        }

        EndAction();
    }

    public override string GetReadableEffect(bool _positive)
    {
        string effect = string.Empty;

        //los pasivos negativos no cuentan como pasivos en la villa
        if (!_positive)
            effect = "SKIP_LABEL";

        return effect;
    }

    /// <summary>
    /// Scales by the executer's maxLife, not the target's: a value of 0.1 with maxLife 200 gives
    /// 20.
    /// </summary>
    private float GetHealthQuantity()
    {
        return Action.value * Executer.MyLifeModule.maxLife;
    }
}
