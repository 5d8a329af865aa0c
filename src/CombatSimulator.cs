/*
 * Estimates a fight between GetFighters( true ) (attackers) and GetFighters( false ) (defenders)
 * without playing it. GenerateSimulationData snapshots each fighter's power, health and max life.
 * SimulateMatch scales power by health and headcount, averages each attacker's power gap against
 * all defenders, and sums those averages into one score. AttackerResult turns that score into a
 * win flag and a remaining health fraction per attacker. RecursiveLossHealth splits the lost
 * health so that no fighter loses more than it has.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatSimulator : MonoBehaviour
{
    #region Const/Readonly/Static
    /// <summary>
    /// Divisor for the power gap: an attacker at 10 power against a defender at 3 gives (10 - 3) /
    /// 3.5 = 2.
    /// </summary>
    static readonly float POWER_RELATION = 3.5f;
    #endregion

    #region Classes
    [System.Serializable]
    public class FighterSimulatorData
    {
        public float power;
        /// <summary>
        /// Fraction of totalLife the fighter has now; it scales power before the match and sets how
        /// much health can be lost.
        /// </summary>
        [Range( 0.0f, 1.0f )]
        public float healthRemaining;
        public float totalLife;
        public string fighterID;
    }

    public class CombatSimulatorData
    {
        public FighterSimulatorData[] attackers;
        public FighterSimulatorData[] defenders;
    }

    public class CombatSimulationResult
    {
        public class FighterSimulatorResult
        {
            public string fighter;
            public float healthRemaining;
        }
        public FighterSimulatorResult[] attackerFighterResults;
        /// <summary>
        /// Summed per-attacker mean relation that decided the outcome; a value above 1 is a win.
        /// </summary>
        public float attackerDefenderRelation;
        public bool attackerWon;
    }
    #endregion

    #region Properties
    public static CombatSimulator Instance
    {
        get;
        private set;
    }
    #endregion

    #region MonoBehaviour methods
    void Awake()
    {
        // The most recently awoken simulator becomes Instance, and OnDestroy sets it back to null.
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Generates a combat simulator data based on the current values of the CombatManager
    /// </summary>
    /// <param name="_combatManager"></param>
    /// <returns></returns>
    public CombatSimulatorData GenerateSimulationData( CombatManager _combatManager )
    {
        CombatSimulatorData combatSimulatorData = new CombatSimulatorData();

        {
            AbstractFighter[] attackers = _combatManager.GetFighters( true );
            combatSimulatorData.attackers = GenerateFighterSimulationData( attackers );
        }

        {
            AbstractFighter[] defenders = _combatManager.GetFighters( false );
            combatSimulatorData.defenders = GenerateFighterSimulationData( defenders );
        }

        return( combatSimulatorData );
    }

    /// <summary>
    /// Simulates a match
    /// </summary>
    /// <param name="_combatSimulatorData"></param>
    /// <returns></returns>
    public CombatSimulationResult SimulateMatch( CombatSimulatorData _combatSimulatorData )
    {
        CombatSimulationResult combatResult = new CombatSimulationResult();

        // A missing input of any of the three kinds returns null instead of a result.
        if( _combatSimulatorData == null ) { return( null ); }
        if( _combatSimulatorData.attackers == null ) { return( null ); }
        if( _combatSimulatorData.defenders == null ) { return( null ); }

        //Reduce power based on the health
        ReducePowerByHealth( _combatSimulatorData.attackers );
        // Both steps overwrite power in the given objects, so passing the same data to a second
        // call reduces it again.
        ReducePowerByHealth( _combatSimulatorData.defenders );
        
        //Reduce power based on the number of each side
        ModifyPowerByNumberOFFighters( _combatSimulatorData.attackers, _combatSimulatorData.defenders );

        // A sum of the attacker means, not their average, so more attackers push the score further
        // from zero.
        float combatWinProbability = 0;
        List<float> powerMeanByAttacker = new List<float>();
        foreach ( FighterSimulatorData attacker in _combatSimulatorData.attackers )
        {
            float relationWithDefenders = 0;
            int i = 0;
            for( i = 0; i < _combatSimulatorData.defenders.Length; ++i )
            {
                relationWithDefenders += GetPowerRelation( attacker, _combatSimulatorData.defenders[ i ] );
            }

            // After the loop i equals the defender count, so this is the mean relation against all
            // defenders.
            float relationPowerMean = relationWithDefenders / i;
            powerMeanByAttacker.Add( relationPowerMean );

            combatWinProbability = combatWinProbability + relationPowerMean;
        }

        AttackerResult( combatWinProbability, combatResult, powerMeanByAttacker, _combatSimulatorData.attackers );

        return( combatResult );
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Reduces the power of the fighter based on its health percentage
    /// </summary>
    /// <param name="_fighters"></param>
    void ReducePowerByHealth( FighterSimulatorData[] _fighters )
    {
        foreach( FighterSimulatorData fighter in _fighters )
        {
            // For example, power 12 at half health becomes 6.
            fighter.power *= fighter.healthRemaining;
        }
    }

    /// <summary>
    /// Modifies the power of a team if the number of fighters is different between teams
    /// </summary>
    /// <param name="_attackers"></param>
    /// <param name="_defenders"></param>
    void ModifyPowerByNumberOFFighters( FighterSimulatorData[] _attackers, FighterSimulatorData[] _defenders )
    {
        // Only attackers are scaled, by their count over the defenders' count: 3 against 2
        // multiplies power by 1.5, and 2 against 4 halves it.
        float mult = (float)_attackers.Length / (float)_defenders.Length;

        foreach( FighterSimulatorData attacker in _attackers )
        {
            attacker.power *= mult;
        }
    }

    float GetPowerRelation( FighterSimulatorData _attacker, FighterSimulatorData _defender )
    {
        float relation = ( _attacker.power - _defender.power ) / POWER_RELATION;

        return( relation );
    }

    void AttackerResult( float _combatResult, CombatSimulationResult _simulationResult, List<float> _powerMeanByAttacker, FighterSimulatorData[] _attackers )
    {
        // A score of 1 or less is a loss, with every attacker at zero health.
        if( _combatResult <= 1 )
        {
            _simulationResult.attackerFighterResults = FillFightersCombatResult( _attackers, 0 );
            _simulationResult.attackerWon = false;
        }

        else
        {
            _simulationResult.attackerWon = true;

            // A score of 100 or more is a win with no loss; every attacker is reported at full
            // health, whatever health it started with.
            if( _combatResult >= 100 )
            {
                _simulationResult.attackerFighterResults = FillFightersCombatResult( _attackers, 1 );
            }
            else
            {
                // Fraction of the attackers' current health that is lost: a score of 2.5 loses
                // 97.5%, and a score of 50 loses half.
                float relationCombatResult = 1 - ( _combatResult / 100f );

                //_powerMeanByAttacker values are going from -1 to 1
                //in order to take it to a positive scale change negative values
                float addPositive = 0;
                bool zeroDetected = false;
                foreach( float relationPowerMean in _powerMeanByAttacker )
                {
                    if( relationPowerMean < 0 )
                    {
                        // Each negative mean adds twice its size to a shift applied to every mean,
                        // which makes them all positive: [2, -0.5] is raised by 1 to [3, 0.5].
                        addPositive += ( 2 * Mathf.Abs( relationPowerMean ) );
                    }
                    else if( relationPowerMean == 0 )
                    {
                        zeroDetected = true;
                    }
                }

                float addZero = 0;
                if( zeroDetected )
                {
                    foreach( float relationPowerMean in _powerMeanByAttacker )
                    {
                        // When some mean is exactly zero, the sum of all absolute means is added
                        // as well, which lifts that entry above zero.
                        addZero += Mathf.Abs( relationPowerMean );
                    }
                }

                List<float> positiveRelationPowerMeanByAttacker = new List<float>();
                float totalRelationPowerMean = 0;
                foreach( float relationPowerMean in _powerMeanByAttacker )
                {
                    float positive = relationPowerMean + addPositive + addZero;
                    positiveRelationPowerMeanByAttacker.Add( positive );
                    totalRelationPowerMean += positive;
                }

                //more power more weight
                if( positiveRelationPowerMeanByAttacker.Count > 1 )
                {
                    for( int i = 0; i < positiveRelationPowerMeanByAttacker.Count; ++i )
                    {
                        // Each entry becomes the total minus itself, so the attacker with the
                        // larger mean gets the smaller weight and loses less: [3, 0.5] with total
                        // 3.5 becomes [0.5, 3]. A single attacker keeps its entry.
                        float weight = totalRelationPowerMean - positiveRelationPowerMeanByAttacker[ i ];
                        positiveRelationPowerMeanByAttacker[ i ] = weight;
                    }
                }

                List<float> percentagePowerMeanByAttacker = new List<float>();
                foreach( float positiveProb in positiveRelationPowerMeanByAttacker )
                {
                    // Divided by the total from before the swap, so with more than two attackers
                    // the fractions add up to more than 1; [1, 2, 3] gives [5/6, 4/6, 3/6].
                    // RecursiveLossHealth normalizes them again.
                    float percentage = positiveProb / totalRelationPowerMean;
                    percentagePowerMeanByAttacker.Add( percentage );
                }

                float totalHealth = 0;
                foreach( FighterSimulatorData attacker in _attackers )
                {
                    // Current health in life points: 100 max at 0.8 plus 100 max at 0.4 gives 120.
                    totalHealth += ( attacker.totalLife * attacker.healthRemaining );
                }

                float totalHealthToLose = totalHealth * relationCombatResult;
                
                //This method turns the values of healthLoss in the variable [Result]
                float[] healthLossByFighter = new float[ _attackers.Length ];
                // Fills healthLossByFighter with the life points each attacker loses, capped at
                // that attacker's current health.
                RecursiveLossHealth( totalHealthToLose, percentagePowerMeanByAttacker, _attackers, ref healthLossByFighter );

                List<float> healthByAttacker = new List<float>();
                for( int i = 0; i < percentagePowerMeanByAttacker.Count; ++i )
                {
                    // Remaining life as a fraction of max life: 80 current minus 30 lost, over 100
                    // max, gives 0.5.
                    float percentage = ( ( _attackers[ i ].totalLife * _attackers[ i ].healthRemaining ) - healthLossByFighter[ i ] ) / _attackers[ i ].totalLife;
                    healthByAttacker.Add( percentage );
                }

                _simulationResult.attackerFighterResults = new CombatSimulationResult.FighterSimulatorResult[ _attackers.Length ];

                for( int i = 0; i < _simulationResult.attackerFighterResults.Length; ++i )
                {
                    _simulationResult.attackerFighterResults[ i ] = new CombatSimulationResult.FighterSimulatorResult();
                    // This branch labels results with fighterID, unlike FillFightersCombatResult.
                    _simulationResult.attackerFighterResults[ i ].fighter = _attackers[ i ].fighterID;
                    _simulationResult.attackerFighterResults[ i ].healthRemaining = healthByAttacker[ i ];
                }
            }
        }

        // Stored in every branch, including the full-loss and no-loss ones.
        _simulationResult.attackerDefenderRelation = _combatResult;
    }

    /// <summary>
    /// Splits a health loss between attackers in proportion to their weights and adds each share to
    /// _fightersHealthToLose. A share above a fighter's remaining health is cut to that health, and
    /// the excess is split again among the others by recursion. Example: 100 to lose, weights [0.5,
    /// 0.5], health [30, 200]. The first loses 30 and its weight goes to zero, the second loses 50,
    /// and the 20 excess then goes to the second, which ends at 70.
    /// </summary>
    void RecursiveLossHealth( float _totalHealthToLose, List<float> _weight, FighterSimulatorData[] _attackers, ref float[] _fightersHealthToLose )
    {
        float sumOfWeight = 0;
        foreach( float weight in _weight )
        {
            sumOfWeight += weight;
        }

        for( int i = 0; i < _weight.Count; ++i )
        {
            // Normalizes the weights in place to sum to 1, which also rewrites the caller's list.
            _weight[ i ] = _weight[ i ] / sumOfWeight;
        }

        List<float> healthLossByAttackerWithoutMaxCheck = new List<float>();
        for( int i = 0; i < _weight.Count; ++i )
        {
            healthLossByAttackerWithoutMaxCheck.Add( _weight[ i ] * _totalHealthToLose );
        }

        //check if exceeds maxHealth
        List<float> newWeight = new List<float>();
        float sumWeight = 0;
        {
            bool check = false;

            for( int i = 0; i < healthLossByAttackerWithoutMaxCheck.Count; ++i )
            {
                // A fighter capped in an earlier pass still gets a zero share, and its current
                // health is reduced by what it already lost, so the total loss stays within
                // its health.
                float currentHealth = ( _attackers[ i ].totalLife * _attackers[ i ].healthRemaining ) - _fightersHealthToLose[ i ];

                //healthLossByAttackerWithoutMaxCheck > currentHealth
                if( healthLossByAttackerWithoutMaxCheck[ i ] > currentHealth )
                {
                    //Excess
                    sumWeight += ( healthLossByAttackerWithoutMaxCheck[ i ] - currentHealth );

                    newWeight.Add( 0 );

                    // A capped fighter loses all the health it has left, and its weight becomes
                    // zero for the next pass.
                    _fightersHealthToLose[ i ] += currentHealth;

                    check = true;
                }
                else
                {
                    _fightersHealthToLose[ i ] += healthLossByAttackerWithoutMaxCheck[ i ];

                    newWeight.Add( _weight[ i ] );
                }
            }

            if ( check )
            {
                // Runs only when a fighter was capped; each pass zeroes at least one weight that
                // was still positive.
                RecursiveLossHealth( sumWeight, newWeight, _attackers, ref _fightersHealthToLose );
            }
        }
    }

    CombatSimulationResult.FighterSimulatorResult[] FillFightersCombatResult( FighterSimulatorData[] _attackers, float _healthRemaining )
    {
        CombatSimulationResult.FighterSimulatorResult[] fighterSimulatorResults = new CombatSimulationResult.FighterSimulatorResult[ _attackers.Length ];
        for( int i = 0; i < _attackers.Length; ++i )
        {
            fighterSimulatorResults[ i ] = new CombatSimulationResult.FighterSimulatorResult();
            // These results are labelled "Name" plus the index, not with fighterID.
            fighterSimulatorResults[ i ].fighter = "Name" + i;
            fighterSimulatorResults[ i ].healthRemaining = _healthRemaining;
        }

        return ( fighterSimulatorResults );
    }

    FighterSimulatorData[] GenerateFighterSimulationData( AbstractFighter[] _fighters )
    {
        FighterSimulatorData[] fightersData = new FighterSimulatorData[ _fighters.Length ];

        for( int i = 0; i < _fighters.Length; ++i )
        {
            fightersData[ i ] = new FighterSimulatorData();

            // Fighters without data are identified by their object name.
            string id = !_fighters[ i ].HasData() ? _fighters[ i ].name : _fighters[ i ].Data.id;

            fightersData[ i ].fighterID = id;
            // Stored as healthRemaining, which the rest of this class treats as a fraction of
            // totalLife.
            fightersData[ i ].healthRemaining = _fighters[ i ].MyLifeModule.GetPercentage();
            fightersData[ i ].totalLife = _fighters[ i ].MyLifeModule.maxLife;
            fightersData[ i ].power = _fighters[ i ].MyStats.GetPower( false );
        }

        return ( fightersData );
    }

    void PrintCombatSimulationResult( CombatSimulationResult _combatResult )
    {
        string resultText = "WIN   (" + _combatResult.attackerDefenderRelation + ")";
        // A relation of 0 or below is labelled LOSE.
        if ( _combatResult.attackerDefenderRelation <= 0 )
        {
            resultText = "LOSE   (" + _combatResult.attackerDefenderRelation + ")";
        }

        foreach ( CombatSimulationResult.FighterSimulatorResult fighterResult in _combatResult.attackerFighterResults )
        {
        }
    }
    #endregion
}
