/*
 * Forces successes while active: the handler subscribed at initialization returns exactly 1 for
 * each of the first Action.value success calculations, then passes the original count through and
 * sets attackDone. For example, with a value of 2, the third calculation sets attackDone; the
 * handler is removed on the first end.
 */
using UnityEngine;

public class ExtraAttackActiveController : ModifyConsumablePointsAction
{
	private int attacksCounter = 0;

	public override void InitializeAction (ActionController.SerializableAction _action, int level, AbstractFighter _executer, AbstractFighter _target, Vector3 _targetPosition = default(Vector3))
	{
		base.InitializeAction (_action, level, _executer, _target, _targetPosition);

		Executer.OnSuccesesCalculated += Executer_OnSuccesesCalculated;

	}

    protected override void EndAction() {
        if (!HasFinished()) {
            Executer.OnSuccesesCalculated -= Executer_OnSuccesesCalculated;
        }

        base.EndAction();
    }

	private int Executer_OnSuccesesCalculated (int _currentSuccess, AbstractFighter _target)
	{
		if (attacksCounter < Action.value)
		{
			attacksCounter++;
			return 1;
		}

		if (attacksCounter >= Action.value)
		{
			attackDone = true;
		}

		return _currentSuccess;

	}
}
