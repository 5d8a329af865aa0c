/*
 * Heals the executer by a fraction of its own maximum life when a fighter on the chosen side dies,
 * listening to every fighter death from the moment the passive starts. The allies flag picks the
 * side: true reacts to deaths on the executer's side, false to deaths on the opposing side. The
 * executer's own death, or any death seen once it is dead, ends the action. The death handler is
 * removed only when the component is destroyed.
 */
using UnityEngine;

public class AddHealthWhenFighterDies : PassiveActionController
{
    public bool allies;

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        AbstractFighter.OnKilled += AbstractFighter_OnKilled;
    }

    private void OnDestroy()
    {
        AbstractFighter.OnKilled -= AbstractFighter_OnKilled;
    }

    private void AbstractFighter_OnKilled(AbstractFighter _killedFighter)
    {
        if(_killedFighter == Executer)
        {
            EndAction();
            return;
        }
        else if(Executer.IsDead())
        {
            EndAction();
            return;
        }
        else if (_killedFighter.IsPlayer == Executer.IsPlayer && allies)
        {
            // The label only shows below full life, but AddLife is still called at full life.
            if (Executer.MyLifeModule.GetPercentage() < 1f)
            {
                GFFLabelManager.Instance.SetNextImageForLabel(Executer.transform, PassiveSkillSO.spriteIcon, GFFLabelManager.NextLabelImageType.LIFE);
            }

            float healthQuantity = GetHealthQuantity();
            Executer.MyLifeModule.AddLife(healthQuantity);
            Refresh(true);
        }
        else if (_killedFighter.IsPlayer != Executer.IsPlayer && !allies)
        {
            if (Executer.MyLifeModule.GetPercentage() < 1f)
            {
                GFFLabelManager.Instance.SetNextImageForLabel(Executer.transform, PassiveSkillSO.spriteIcon, GFFLabelManager.NextLabelImageType.LIFE);
            }

            float healthQuantity = GetHealthQuantity();
            Executer.MyLifeModule.AddLife(healthQuantity);
            Refresh(true);
        }
    }
    
    public override string GetReadableEffect(bool _positive)
    {
        string effect = string.Empty;

        //los pasivos negativos no cuentan como pasivos en la villa
        if (!_positive)
            effect = "SKIP_LABEL";

        return effect;
    }

    private float GetHealthQuantity()
    {
        // For example, a value of 0.05 with maxLife 300 heals 15 per qualifying death.
        return Action.value * Executer.MyLifeModule.maxLife;
    }
}
