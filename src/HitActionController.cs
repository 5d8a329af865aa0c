/*
 * Plays a basic attack and ends the action on the hit animation event. Start plays a
 * memorable-death animation if one is set. Otherwise it picks an attack animation from the
 * target's state and position, adding a random variant for Ground attacks. A static run flag, set
 * through SetRunAttackFlag, selects the Run animation and lunges the executer toward the target
 * until EndAction clears the flag. EndAction also resets the memorable death, restores snapping
 * and removes the dummy-hit listener.
 */
using UnityEngine;

public class HitActionController : ActionController {

	public string memorableDeathExecuterParamater = "memorableDeathExecutioner";
    public string randomAnimationSelectorParameter = "randomAnimation";
	public int forcedAnimationSelection = -1;

    public static readonly string seedID = "AnimatorRandomAnimSelector";

    private static readonly int NUMBER_RANDOM_ANIMATIONS = 3;
    private static readonly float ATTACK_WITH_JUMP_DISTANCE = 1.2f;

    /// <summary>
    /// Shared by every instance; it stays set until some instance's EndAction clears it.
    /// </summary>
    private static bool runAttackFlag = false;

    Vector3 targetPositionWhenAttackWithRun = Vector3.zero;

    public override void StartExecutingAction (System.Action _endCallback)
    {
        if (Executer.MemorableDeathExecuter != AbstractFighter.MEMORABLE_DEATHS.None)
        {
            Executer.MyAnimator.SetInteger(animationSelectorParameter, (int)Executer.MemorableDeathExecuter);
            Executer.MyAnimator.SetTrigger(memorableDeathExecuterParamater);
        }
        else
        {
            animationSelectionIndex = GetAttackAnimation();
            PlayActionAnim();

            if (runAttackFlag)
            {
                var dirToTarget = (Target.MyTransform.position - Executer.MyTransform.position);
                // The lunge target is 1.2 units from the executer's cell centre toward the target;
                // with the target due east, it is 1.2 units east of that centre.
                targetPositionWhenAttackWithRun = Executer.GetPoint().Position3D() + dirToTarget.normalized * ATTACK_WITH_JUMP_DISTANCE;
                // Snapping is turned off so Update's lerp can move the executer.
                Executer.ToggleSnapToDesiredPosition(false, Vector3.zero);
            }
        }

        Executer.Fx.OnFighterAttack();

		Executer.AnimationNotifier.OnDummyHit += HandleOnDummyHit;
        // The hit animation event is what ends the action.
        Executer.GetComponent<AnimationNotifier>().RegistreHitCallback(() => {
            if (this == null)
                return;

            EndAction();
        });

        base.StartExecutingAction(_endCallback);
    }

    protected override void PlayActionAnim(bool _playDefault = false)
    {
        if (animationSelectionIndex == (int)AbstractFighter.ATTACK_ANIMATIONS.Ground) //The "Ground" attack is animated to start from the floor and explode
        {
            // The variant index is drawn through CombatRandom under seedID rather than
            // UnityEngine.Random.
            var random = CombatRandom.Range(seedID, 0, NUMBER_RANDOM_ANIMATIONS, "[RandomAnimSelector]");
            Executer.MyAnimator.SetInteger(randomAnimationSelectorParameter, random);
        }
        
        base.PlayActionAnim(_playDefault);
    }

    float Executer_OnAttackReceived (AbstractFighter _other, AttackTypes _attackType, float _totalDamage)
    {
        EndAction();
        return _totalDamage;
    }

    protected override void Update ()
    {
        base.Update ();

        if (HasFinished())
            return;

        if (runAttackFlag)
        {
            // The lerp factor 10 × deltaTime closes about a sixth of the remaining distance per
            // frame at 60 fps.
            Executer.MyTransform.position = Vector3.Lerp(Executer.MyTransform.position, targetPositionWhenAttackWithRun, Time.deltaTime * 10f);
        }
    }

	private void HandleOnDummyHit(){
		if (this == null) return;

        Executer.Fx.OnDummyHit();

	}

	protected override void EndAction ()
    {
        if (!HasFinished()) 
        {
            if (Executer.MemorableDeathExecuter != AbstractFighter.MEMORABLE_DEATHS.None)
            {
                Executer.MemorableDeathExecuter = AbstractFighter.MEMORABLE_DEATHS.None;
            }

            if (runAttackFlag)
            {
                Executer.ToggleSnapToDesiredPosition(true, Executer.GetPoint().Position3D());
                runAttackFlag = false;
            }

            Executer.AnimationNotifier.OnDummyHit -= HandleOnDummyHit;
        }

        base.EndAction();
    }

    protected override void Interrupt()
    {
		// Hit callbacks are removed before the base interrupt, so the end callback registered in
		// Start is dropped.
		Executer.GetComponent<AnimationNotifier>().RemoveHitCallbacks();
		base.Interrupt();
    }

	int GetAttackAnimation()
	{
		// Order of precedence: forced index, grounded target (Ground), run flag (Run), distance 2
		// (FrontRange2), behind the target (Back), else FrontRange1; a target 2 hexes away with
		// its back turned still gets FrontRange2.
		if (forcedAnimationSelection != -1) return forcedAnimationSelection;

		AbstractFighter.ATTACK_ANIMATIONS atAn = AbstractFighter.ATTACK_ANIMATIONS.FrontRange1;

		if (Target.IsGrounded())
		{
			atAn = AbstractFighter.ATTACK_ANIMATIONS.Ground;
		}
        else if (runAttackFlag)
        {
            atAn = AbstractFighter.ATTACK_ANIMATIONS.Run;
        }
		else
		{
			bool impactBack = Target.IsBack(Executer);
			int distance = Zalrinix.Hexagons.HexCoord.Distance(Executer.GetPoint(), Target.GetPoint());

			if (distance == 2)
			{
				atAn = AbstractFighter.ATTACK_ANIMATIONS.FrontRange2;
			}
			else if (impactBack)
			{
				atAn = AbstractFighter.ATTACK_ANIMATIONS.Back;
			}
		}
		
		return (int)atAn;
	}

    public static void SetRunAttackFlag() {
        runAttackFlag = true;
    }

}
