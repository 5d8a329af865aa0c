/*
 * Runs a trap on one grid cell that switches on and off by counting turn steps. Each TurnsManager
 * pre-start step advances a counter; after the start delay the trap turns on, then stays on for
 * timeOn steps and off for timeOff steps, and it does not switch on while a fighter stands in the
 * cell. Toggle plays effects, sets the animator and reconfigures the cell as the trap type or as
 * normal. Trigger colliders block toggling while a player or enemy is inside, and a fighter killed
 * on the cell stops the cycle.
 */
using Zalrinix.Hexagons;
using UnityEngine;

public class TrapController : MonoBehaviour {

    public GameObject particleOnEnable;
    public AudioClip trapEnabledSound;
    public AudioClip trapDisableSound;

    /// <summary>
    /// Cell type the hex takes while the trap is on.
    /// </summary>
    public GFFGridCell.CellTypes trapType = GFFGridCell.CellTypes.TRAP_STAY;

    public int timeOn = 15;
    public int timeOff = 10;

    public bool alwaysEnabled;
    public int startDelay;

    [Tooltip("Modifier aply to the base damage calc")]
    [SerializeField]
    private float damageModifier = 0.4f;
    public DamageCondition.DamageConditionSerializable damageCondition;
    public bool cacheRotationInTrapPresets;
    public bool canBeCombinedForOptimization;
    public bool useEndInBorderForPositioning;

    private bool trapEnabled;
    private GFFGridCell cell;
    int turnCounter;
    int turnStartDelay;

    private bool canBeEnabled = true;
    private bool firstTime =  true;
    private bool whantEnable = true;

	void Awake () 
    {
        if (canBeCombinedForOptimization && GetComponent<Animator>() != null)
        {
          
        }

	}
	
    void Start()
    {
        // Start also runs the step handler once, so that call counts toward the start delay.
        cell = CombatManager.Instance.Grid.GetCell(this.transform);

        ConfigureMyHex(alwaysEnabled);
        trapEnabled = alwaysEnabled;
        this.turnStartDelay = this.startDelay;
        this.HandleOnTurnStepPreStart(null);
    }

    void OnEnable()
    {
        TurnsManager.OnTurnStepPreStarts += HandleOnTurnStepPreStart;
        AbstractFighter.OnKilled += HandleOnKilled;
    }

    void OnDisable()
    {
        TurnsManager.OnTurnStepPreStarts -= HandleOnTurnStepPreStart;
        AbstractFighter.OnKilled -= HandleOnKilled;
    }

    void HandleOnKilled(AbstractFighter _fighter)
    {
        GFFGridCell _cell = CombatManager.Instance.Grid.GetCell(_fighter.transform);
        if (_cell == cell)
        {
            this.StopAndHideTrap(false);
        }
    }

    void HandleOnTurnStepPreStart(ITurnTarget _target)
    {
        this.turnCounter++;

        // With startDelay 2, the calls with counter 1 and 2 return here, and the trap first turns
        // on at counter 3.
        if (this.firstTime && this.turnStartDelay - this.turnCounter >= 0)
        {
            return;
        }

        AbstractFighter tmpPlayer = this.cell.GetFighterIfAny(true,null,false);
        AbstractFighter tmpEnemy = this.cell.GetFighterIfAny(false, null, false);

        // While the trap waits to turn on, an occupied cell postpones it; the counter keeps
        // growing, so the trap turns on at the first free step after timeOff.
        if(this.whantEnable)
        {
            if(tmpPlayer != null || tmpEnemy != null)
            {
                return;
            }
        }

        // The first activation ignores timeOff; resetting the counter makes the following checks
        // count the on time from zero.
        if(this.firstTime)
        {
            this.Toggle(true);
            this.firstTime = false;
            this.turnCounter = 0;
            this.whantEnable = false;
        }

        // The counter must exceed the limit, so a trap with timeOn 15 switches off on the 16th
        // step after turning on, and a timeOff of 0 keeps it on once enabled. The counter and flag
        // flip even when Toggle returns early.
        if(this.whantEnable && this.turnCounter  > this.timeOff)
        {
            this.Toggle(true);
            this.turnCounter = 0;
            this.whantEnable = false;
        }
        else if (!this.whantEnable && this.turnCounter > this.timeOn && this.timeOff > 0 )
        {
            this.turnCounter = 0;
            this.Toggle(false);
            this.whantEnable = true;
        }
    }

    public void Toggle(bool _option)
    {
        // Always-enabled traps never change state here, and a trap with a fighter inside its
        // trigger cannot switch either way.
        if (alwaysEnabled || !canBeEnabled)
        {  return; }

        if (_option)
        {
            ParticleSystemManager.Instance.Emit(particleOnEnable, transform.position, true);
            SoundManager.Instance.Play3DSound(trapEnabledSound, transform.position);
        }
        else
        {
            SoundManager.Instance.Play3DSound(trapDisableSound, transform.position);
        }

        this.GetComponent<Animator>().SetBool("Enabled", _option);
        trapEnabled = _option;
        this.ConfigureMyHex(_option);
    }

    public void FighterOnTrap(AbstractFighter _fighter)
    {
        if (trapEnabled && alwaysEnabled)
        {
            Toggle(true);
        }
    }

    public void StopAndHideTrap(bool _hide)
    {
        // Only unsubscribes from turn steps, so without _hide the trap freezes in its current
        // state.
        TurnsManager.OnTurnStepPreStarts -= this.HandleOnTurnStepPreStart;
        if (_hide)
        {
            GetComponent<Collider>().enabled = false;
            Toggle(false);
        }
    }
    public float GetDamage()
    {

        float dmg = 0;
        int lootLevel = CombatManager.Instance.MatchSnapshot.lootMetaLevel;
        // Damage is the lowest health value for the match's loot level times the modifier, so 100
        // × 0.4 gives 40.
        dmg = CombatManager.Instance.healthStat.levels[lootLevel].minValue * this.damageModifier;
        return dmg;
    }

    private void GladiatorEnteredTrap()
    {
        this.GetComponent<Animator>().SetTrigger("Toggle");
        ParticleSystemManager.Instance.Emit(particleOnEnable, transform.position, true);
        SoundManager.Instance.Play3DSound(trapEnabledSound, transform.position);
    }

    private void ConfigureMyHex(bool _enabled)
    {
        if (_enabled)
        {
            // Passes this controller so the cell can reach it.
            this.cell.ConfigureCellAsType(this.trapType, this);
        }
        else
        {
            this.cell.ConfigureCellAsType(GFFGridCell.CellTypes.NORMAL);
        }

    }

    void OnTriggerEnter(Collider _collider)
    {
        if (_collider.CompareTag("Player") || _collider.CompareTag("Enemy"))
        {
            if (alwaysEnabled)
            {
                GladiatorEnteredTrap();
            }
            else
            {

                if (trapEnabled)
                {
                    GetComponent<Animator>().SetTrigger("Hit");
                }
                // Stays false until a player or enemy leaves the trigger.
                canBeEnabled = false;
              
            }
        }
    }

    void OnTriggerExit(Collider _collider)
    {
        if (_collider.CompareTag("Player") || _collider.CompareTag("Enemy"))
        {
            if(!alwaysEnabled)
            canBeEnabled = true;
        }
    }



}
