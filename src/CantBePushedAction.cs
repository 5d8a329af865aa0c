/*
 * A stat boost that also runs a composed condition-resistance action. It forwards initialization
 * and start to that action and ends it before ending itself. Its AI weight adds checks for being
 * surrounded and for hazardous cells within two hexes.
 */
using Zalrinix.Hexagons;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CantBePushedAction : StatsBoostAction
{
    private static readonly int RADIUS = 2;
    public SkillAIDirectorAddon surroundedAddonHelper;

    public DamageConditionResistancePassiveAction conditionsResistanceAction;

    public override void InitializeAction(SerializableAction _action, int level, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3))
    {
        base.InitializeAction(_action, level, _executer, _target, _targetPosition);

        conditionsResistanceAction.InitializeAction(_action, level, _executer, _target, _targetPosition);
    }

    public override void StartExecutingAction(System.Action _callback)
    {
        base.StartExecutingAction(_callback);

        // The same end callback is handed to both actions.
        conditionsResistanceAction.StartExecutingAction(_callback);
    }

    protected override void EndAction()
    {
        conditionsResistanceAction.End();

        base.EndAction();
    }

    public override int EvaluateWeightForAI(AbstractFighter _executer, AbstractFighter _target, AbstractFighter _triggerTarget, Vector3 _position, ActiveSkillSO _activeSkill, SkillAIEvaluationTrigger _trigger)
    {
        // The base weight acts only as a gate, because every later branch replaces it instead of
        // adding to it.
        int weigth = base.EvaluateWeightForAI(_executer, _target, _triggerTarget, _position, _activeSkill, _trigger);

        //if the weight is negative, dont evaluate the addons
        if (weigth < 0)
            return weigth;


        // An addon result of 0 rules the skill out.
        int evaluationValue = surroundedAddonHelper.EvaluateAddon(_executer, _target, _position);

        //if were running away, dont use the skill
        if (evaluationValue == 0)
            weigth = -int.MaxValue;
        else
        {
            GFFGrid grid = CombatManager.Instance.Grid;
            System.Collections.Generic.IEnumerable<HexCoord> withinRange = HexKit.WithinRange(_executer.GetPoint(), RADIUS, false);


            int dangerValue = 0;

            foreach (HexCoord cell in withinRange)
            {
                // Any cell in the range that lies outside the grid makes the whole evaluation
                // return 0.
                if (!grid.IsInsideGrid(cell))
                    return 0;

                GFFGridCell gridCell = grid.GetCell(cell);
                if (gridCell == null)
                    continue;

                //charcos de veneno, hielo, spikes, agujeros
                if (gridCell.IsATrap() || !gridCell.CanStay)
                {
                    int distance = HexCoord.Distance(cell, _executer.GetPoint());

                    // Integer division applies here: a hazard one hex away adds 2 and a hazard two
                    // hexes away adds 1. So one adjacent hazard plus one farther hazard gives 3,
                    // which scores 1, while a total of 4 or more scores 2.
                    dangerValue += (RADIUS / distance);
                }
            }

            if (dangerValue == 0)
                weigth = -int.MaxValue;
            else if (dangerValue <= 3) //1 peligro, 3 = 1 + 1/2 + 1/2, falla 1 cell y un item por el medio
                weigth = +1;
            else if (dangerValue > 3)
                weigth = +2;
        }

        return weigth;
    }
}
