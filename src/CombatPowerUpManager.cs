/*
 * Offers combat power ups, prices them per round, and applies a chosen one to the fighters from
 * GetFighters( true ). GetPowerUps returns every fixed definition plus one random pick.
 * CanApplyPowerUp screens a choice, and ApplyPowerUp sends it by type to healing, skill points or
 * a passive skill. ApplyPowerUp also writes a per-round log, and IsPowerUpFree and GetPowerUpPrice
 * read that log, so a price depends on what was applied before.
 */
using I2.Loc;
using UnityEngine;
using System.Collections.Generic;

public class CombatPowerUpManager : MonoBehaviour
{
    #region Const/Readonly/Static
    /// <summary>
    /// Number of random slots appended after the fixed power ups; GetPowerUps fills only the last
    /// slot with its single random pick.
    /// </summary>
    static readonly int RANDOM_POWER_UPS = 1;
    /// <summary>
    /// Error code passed back through CanApplyPowerUp's out parameter when a health power up is
    /// refused.
    /// </summary>
    static readonly string ALL_FIGHTERS_MAX_HEALTH_ERROR = "ALL_FIGHTERS_MAX_HEALTH_ERROR";
    #endregion

    #region Enums
    public enum PowerUpTypes
    {
        None,
        Health,
        SkillPoints,
        StatArmor,
        StatDefense,
        StatAttack,
        StatDamage,
        StatMovementPoints
    }
    #endregion

    /// <summary>
    /// Inspector-edited power up; Health and SkillPoints take their amount from value, while the
    /// stat types take it from the passive skill.
    /// </summary>
    [System.Serializable]
    public class PowerUpDefinition
    {
        public string titleKey;
        public string descriptionKey;

        public PowerUpTypes powerUpType;

        public Sprite sprite;
        public Sprite statIcon;
        public Color backgroundColor;

        /// <summary>
        /// Read only for Health, as a fraction of max life such as 0.25, and for SkillPoints, as a
        /// point count.
        /// </summary>
        public float value;

        public PassiveSkillSO passiveSkillForStatsPowerUps;
        public AudioClip powerUpSound;

        #region Public methods
        /// <summary>
        /// Gets the value of the modifier
        /// </summary>
        /// <returns></returns>
        public float GetValue()
        {
            if( powerUpType == PowerUpTypes.Health ||
                powerUpType == PowerUpTypes.SkillPoints )
            {
                return( value );
            }

            // Stat types, and None, read the baseValue of the first modifier returned by
            // GetStatsModifiers( 0 ), so they need the passive skill set.
            return( passiveSkillForStatsPowerUps.GetStatsModifiers( 0 )[ 0 ].baseValue );
        }

        /// <summary>
        /// Gets the formatted version of the value of the modifier
        /// </summary>
        /// <returns></returns>
        public string GetFormattedValue()
        {
            string formatted = null;

            if( powerUpType == PowerUpTypes.Health )
            {
                // Health holds a fraction, so 0.25 shows as "25%".
                formatted = string.Format( "{0}%", Mathf.RoundToInt( GetValue() * 100 ) );
            }
            else if( powerUpType == PowerUpTypes.SkillPoints )
            {
                formatted = string.Format( "+{0}", GetValue().ToString() );
            }
            else if( powerUpType == PowerUpTypes.StatMovementPoints )
            {
                // Movement points are a flat amount, rounded: 1 shows as "+1".
                formatted = string.Format( "+{0}", Mathf.RoundToInt( GetValue() ) );
            }
            else
            {
                // Other stats hold a multiplier, shown as the bonus over 1: 1.15 shows as "+15%".
                formatted = string.Format( "+{0}%", Mathf.RoundToInt( ( GetValue() - 1 ) * 100 ) );
            }

            return( formatted );
        }

        /// <summary>
        /// Gets the localized and formatted description of the powerup
        /// </summary>
        /// <returns></returns>
        public string GetLocalizedDescription()
        {
            string formattedValue = GetFormattedValue();
            // The formatted value is the single argument inserted into the localized text.
            string localized = RebornLocalization.Get( descriptionKey, new string[] { formattedValue } );

            return( localized );
        }
        #endregion
    }

    #region Fields
    public GFFResourcesCollection powerUpPriceWhenBuying;

    public PowerUpDefinition[] fixedPowerUps;
    /// <summary>
    /// Pool for the random slot; Random.Range with int bounds excludes the upper bound, so every
    /// entry can be picked.
    /// </summary>
    public PowerUpDefinition[] randomPowerUps;

    /// <summary>
    /// One list per round at index roundIndex - 1, holding each type applied in that round once;
    /// its Count is what IsPowerUpFree compares.
    /// </summary>
    List<List<PowerUpTypes>> powerUpsBuyLog = new List<List<PowerUpTypes>>();
    #endregion

    #region Public methods
    /// <summary>
    /// Gets the power ups to show at combat
    /// </summary>
    /// <returns></returns>
    public PowerUpDefinition[] GetPowerUps()
    {
        // With 3 fixed power ups this makes 4 slots, and the random pick lands at index 3.
        int totalPowerUps = fixedPowerUps.Length + RANDOM_POWER_UPS;
        PowerUpDefinition[] powerUps = new PowerUpDefinition[ totalPowerUps ];

        for( int i = 0; i < fixedPowerUps.Length; ++i )
        {
            powerUps[ i ] = fixedPowerUps[ i ];
        }

        int randomIndex = UnityEngine.Random.Range( 0, randomPowerUps.Length );
        powerUps[ totalPowerUps - RANDOM_POWER_UPS ] = randomPowerUps[ randomIndex ];

        return( powerUps );
    }

    /// <summary>
    /// Is the power up free?
    /// </summary>
    /// <param name="_roundIndex"></param>
    /// <param name="_powerUpType"></param>
    /// <returns></returns>
    public bool IsPowerUpFree( int _roundIndex, PowerUpTypes _powerUpType )
    {
        bool isFree = false;

        // Free while the log has fewer entries than the round number. For example, round 2 with
        // only round 1 logged (Count 1) is free. Once ApplyPowerUp runs in round 2, Count becomes
        // 2 and the next one is priced.
        if( powerUpsBuyLog.Count < _roundIndex )
        {
            isFree = true;
        }

        return( isFree );
    }

    /// <summary>
    /// Gets the price of the power up
    /// </summary>
    /// <returns>The null means is free</returns>
    public GFFResourcesCollection GetPowerUpPrice( int _roundIndex, PowerUpTypes _powerUpType )
    {
        if( IsPowerUpFree( _roundIndex, _powerUpType ) )
        {
            // Null stands for free, so callers must check it before reading a price.
            return( null );
        }

        // Each call returns a new collection built from the configured type and quantity.
        GFFResourcesCollection price = new GFFResourcesCollection( powerUpPriceWhenBuying.type, powerUpPriceWhenBuying.quantity );

        return( price );
    }

    /// <summary>
    /// Can apply a power up?
    /// </summary>
    /// <param name="_powerUpDefinition"></param>
    /// <returns></returns>
    public bool CanApplyPowerUp( PowerUpDefinition _powerUpDefinition, out string _errorCode )
    {
        bool canApply = true;
        _errorCode = null;

        // Only health power ups can be refused; any other type returns true with a null error
        // code.
        if( _powerUpDefinition.powerUpType == PowerUpTypes.Health )
        {
            canApply = CanApplyHealthPowerUp( _powerUpDefinition );

            if( !canApply )
            {
                _errorCode = ALL_FIGHTERS_MAX_HEALTH_ERROR;
            }
        }

        return( canApply );
    }

    /// <summary>
    /// Applies the power up on all the fighters of the player
    /// </summary>
    /// <param name="_powerUpDefinition"></param>
    public void ApplyPowerUp( int _roundIndex, PowerUpDefinition _powerUpDefinition )
    {
        bool applied = true;

        switch( _powerUpDefinition.powerUpType )
        {
            case PowerUpTypes.Health:
                ApplyHealthPowerUp( _powerUpDefinition );
                break;

            case PowerUpTypes.SkillPoints:
                ApplySkillPointsPowerUp( _powerUpDefinition );
                break;

            case PowerUpTypes.StatArmor:
            case PowerUpTypes.StatDefense:
            case PowerUpTypes.StatAttack:
            case PowerUpTypes.StatDamage:
            case PowerUpTypes.StatMovementPoints:
                ApplySKillPowerUp( _powerUpDefinition );
                break;

            default:
                // None lands here, so it plays no sound and writes no log entry, and it does not
                // use up the round's free power up.
                applied = false;
                break;
        }

        if( applied )
        {
            SoundManager.Instance.Play2DSound( _powerUpDefinition.powerUpSound, SoundManager.SoundMangerAudiomixers.INTERFACE );

            // Rounds are 1-based: round 1 maps to log index 0.
            int roundArrayIndex = _roundIndex - 1;

            if( powerUpsBuyLog.Count <= roundArrayIndex )
            {
                // Pads the log with empty lists so earlier rounds still take a slot. For example,
                // round 3 on an empty log adds three lists and records the type at index 2.
                for( int i = powerUpsBuyLog.Count; i <= roundArrayIndex; ++i )
                {
                    powerUpsBuyLog.Add( new List<PowerUpTypes>() );
                }
            }

            // A type is recorded once per round, however often it is applied.
            if( !powerUpsBuyLog[ roundArrayIndex ].Contains( _powerUpDefinition.powerUpType ) )
            {
                powerUpsBuyLog[ roundArrayIndex ].Add( _powerUpDefinition.powerUpType );
            }
        }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Can apply the health power up?
    /// </summary>
    /// <param name="_powerUpDefinition"></param>
    /// <returns></returns>
    bool CanApplyHealthPowerUp( PowerUpDefinition _powerUpDefinition )
    {
        AbstractFighter[] players = CombatManager.Instance.GetFighters( true );
        bool allHaveMaxHealth = true;

        for( int i = 0; i < players.Length; ++i )
        {
            AbstractFighter player = players[ i ];

            if( !player.MyLifeModule.LifeIsMax() )
            {
                allHaveMaxHealth = false;
                break;
            }
        }

        // True as soon as one fighter is below max life; with no fighters the flag stays true and
        // the health power up is refused.
        return( !allHaveMaxHealth );
    }

    /// <summary>
    /// Applies the health power up
    /// </summary>
    /// <param name="_powerUpDefinition"></param>
    void ApplyHealthPowerUp( PowerUpDefinition _powerUpDefinition )
    {
        AbstractFighter[] players = CombatManager.Instance.GetFighters( true );

        //Heal each player based on its own max life
        for( int i = 0; i < players.Length; ++i )
        {
            AbstractFighter player = players[ i ];
            float maxLife = players[ i ].MyLifeModule.GetMaxLife();
            // Each fighter heals by its own max life: 200 max life with a value of 0.25 heals 50.
            float healAmount = maxLife * _powerUpDefinition.GetValue();

            player.MyLifeModule.AddLife( healAmount );
        }
    }

    /// <summary>
    /// Applies the skill points power up for the player
    /// </summary>
    /// <param name="_powerUpDefinition"></param>
    void ApplySkillPointsPowerUp( PowerUpDefinition _powerUpDefinition )
    {
        // The cast truncates, so 2.9 adds 2 points.
        CombatManager.Instance.skillPointsManagerPlayer.AddSkillPoints( (int)_powerUpDefinition.GetValue(), false );
    }

    /// <summary>
    /// Applies a stats power up on all player fighters
    /// </summary>
    /// <param name="_powerUpDefinition"></param>
    void ApplySKillPowerUp( PowerUpDefinition _powerUpDefinition )
    {
        AbstractFighter[] players = CombatManager.Instance.GetFighters( true );

        for( int i = 0; i < players.Length; ++i )
        {
            AbstractFighter player = players[ i ];

            CombatManager.Instance.SkillsManager.ApplyPassiveSkill(
                _powerUpDefinition.passiveSkillForStatsPowerUps,
                player, null, true, false
            );
        }
    }
    #endregion
}
