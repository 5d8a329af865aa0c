/*
 * Estimates the outcome of a combat without playing it. GenerateSimulationData takes a snapshot of
 * each side's power, health fraction and max life from the CombatManager, and SimulateMatch turns
 * that snapshot into a winner and each fighter's remaining health. SimulateMatch first scales
 * power in place by health, and scales the attackers' power by the ratio of attackers to
 * defenders. It then averages the pairwise power differences for each fighter. The sum of the
 * attacker averages decides the winner, and at or below 1 the defenders win. The losing side drops
 * to zero health, while the winners' loss is split by inverse weights and redistributed
 * recursively whenever a share exceeds a fighter's life.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatSimulatorWithDefender : MonoBehaviour {

    // To change the sensibility of the algorithm, increase or decrease this value
    private static readonly float POWER_RELATION = 3.5f;

    [System.Serializable]
    public class FighterSimulatorData{
        /// <summary>
        /// SimulateMatch overwrites this in place with health and headcount scaling, so running it
        /// a second time on the same data scales the power again.
        /// </summary>
        public float power;

        /// <summary>
        /// This is current life as a fraction of totalLife, and the damage split multiplies the two
        /// to get absolute current life.
        /// </summary>
        [Range (0.0f, 1.0f)]
        public float healthRemaining;
        public float totalLife;
        public string fighterID;
    }

    public class CombatSimulatorData{
        public FighterSimulatorData[] attackers;
        public FighterSimulatorData[] defenders;
    }

    public class CombatSimulationResult{
        /// <summary>
        /// This is the sum over attackers of each one's mean relation against all defenders. Above
        /// 1 the attackers win, and at 100 or beyond (or -100 or below) the winning side keeps full
        /// health.
        /// </summary>
        public float attackerDefenderRelation;
        public bool attackerWon;

        public FighterSimulatorResult[] attackerFighterResults;
        public FighterSimulatorResult[] defenderFighterResults;

        public class FighterSimulatorResult{
            public string fighter;

            public float healthRemaining;
        } // FighterSimulatorResult
    }

	// Use this for initialization
	void Awake () {
        // Singleton reference, which OnDestroy clears.
        Instance = this;

    }

    public static CombatSimulatorWithDefender Instance {
        get;
        private set;
    }

    private void OnDestroy(){
        Instance = null;
    }

    public CombatSimulatorData GenerateSimulationData ( CombatManager _combatManager ) {
        CombatSimulatorData data = new CombatSimulatorData();

        // true fills the attackers field and false fills the defenders field.
        AbstractFighter[] attackers = _combatManager.GetFighters (true);
        data.attackers = GenerateFighterSimulationData (attackers);

        AbstractFighter[] defenders = _combatManager.GetFighters (false);
        data.defenders = GenerateFighterSimulationData (defenders);

        return data;
    }

    public CombatSimulationResult SimulateMatch(CombatSimulatorData _combatSimulatorData ) {
        CombatSimulationResult result = new CombatSimulationResult();

        // NULL COMPARISON
        if ( _combatSimulatorData == null) {
            return null;
        }
        if ( _combatSimulatorData.attackers == null) {
            return null;
        }
        if ( _combatSimulatorData.defenders == null) {
            return null;
        }

        // Power becomes power × health fraction, so 10 at 0.5 health becomes 5. These calls mutate
        // the arrays held by the passed data.
        ReducePowerByHealth ( _combatSimulatorData.attackers );
        ReducePowerByHealth ( _combatSimulatorData.defenders );

        // Only attackers are scaled: three attackers against two defenders multiplies each
        // attacker's power by 1.5.
        ModifyPowerByNumberOFFighters( _combatSimulatorData.attackers, _combatSimulatorData.defenders );

        float attackRelation = 0.0f;
        List<float> powerMeanByAttacker = new List<float>();
        List<float> powerMeanByDefender = new List<float>();

        // Each attacker's mean relation over all defenders. For example, an attacker with power 10
        // against defenders with 3 and 10 gives (2 + 0) / 2 = 1.
        foreach ( FighterSimulatorData attackerData in _combatSimulatorData.attackers) {
            float fighterRelation = 0.0f;

            int elno = 0;
            for (elno = 0; elno < _combatSimulatorData.defenders.Length; elno++) {
                FighterSimulatorData defenderData = _combatSimulatorData.defenders[elno];

                fighterRelation += GetPowerRelation(attackerData, defenderData);
            }

            fighterRelation = fighterRelation / elno;

            powerMeanByAttacker.Add(fighterRelation);
            attackRelation += fighterRelation;
        }

        // Defender means use the reversed difference and only drive the defenders' damage split;
        // they never add to attackRelation.
        foreach ( FighterSimulatorData defenderData in _combatSimulatorData.defenders) {
            float fighterRelation = 0.0f;

            int elno = 0;
            for (elno = 0; elno < _combatSimulatorData.attackers.Length; elno++) {
                FighterSimulatorData attackerData = _combatSimulatorData.attackers[elno];

                fighterRelation += GetPowerRelation(defenderData, attackerData);
            }

            fighterRelation = fighterRelation / elno;

            powerMeanByDefender.Add(fighterRelation);
        }

        FillAttackerAndDefenderResult (attackRelation, result, powerMeanByAttacker, powerMeanByDefender, _combatSimulatorData.attackers, _combatSimulatorData.defenders);

        return result;
    }

    /***************************************** PRIVATE METHODS ******************************************/

    private void ReducePowerByHealth ( FighterSimulatorData[] _fighters ) {
        foreach ( FighterSimulatorData data in _fighters) {
            data.power *= data.healthRemaining;
        }
    }

    private void ModifyPowerByNumberOFFighters( FighterSimulatorData[] _attackers, FighterSimulatorData[] _defenders ) {
        float relation = (float)_attackers.Length / (float)_defenders.Length;

        foreach ( FighterSimulatorData attackerData in _attackers ) {
            attackerData.power = attackerData.power * relation;
        }
    }

    private float GetPowerRelation ( FighterSimulatorData _attacker, FighterSimulatorData _defender ) {
        
        return (_attacker.power - _defender.power) / POWER_RELATION;
    }

    private void FillAttackerAndDefenderResult( float _combatResult, CombatSimulationResult _simulationResult,
        List<float> _powerMeanByAttacker, List<float> _powerMeanByDefender,
        FighterSimulatorData[] _attackers, FighterSimulatorData[] _defenders) {

        // Defender wins
        if (_combatResult <= 1.0f) {
            // The threshold is 1, not 0, so a small positive sum up to and including 1 still
            // counts as a defender win and every attacker gets health 0.
            _simulationResult.attackerFighterResults = FillFightersCombatResult(_attackers,0.0f);
            _simulationResult.attackerWon = false;

            // At -100 or below every defender keeps health 1; otherwise the defenders' loss is
            // distributed by FightersResultSimulationAux.
            if (_combatResult <= -100) {
                _simulationResult.defenderFighterResults = FillFightersCombatResult(_defenders, 1.0f);
            }
            else {
                _simulationResult.defenderFighterResults = FightersResultSimulationAux(_combatResult,_defenders, _powerMeanByDefender);
            }
        }
        // Attacker wins
        else{

            // This mirrors the defender branch: every defender drops to 0, and the attackers
            // either keep full health or share the loss.
            _simulationResult.defenderFighterResults = FillFightersCombatResult(_defenders,0.0f);
            _simulationResult.attackerWon = true;

            if (_combatResult >= 100) {
                _simulationResult.attackerFighterResults = FillFightersCombatResult(_attackers, 1.0f);
            }
            else {
                _simulationResult.attackerFighterResults = FightersResultSimulationAux(_combatResult,_attackers, _powerMeanByAttacker);
            }
        }

        _simulationResult.attackerDefenderRelation = _combatResult;
    }

    private CombatSimulationResult.FighterSimulatorResult[] FightersResultSimulationAux( float _combatResult, FighterSimulatorData[] _fightersSimulationData, List<float> _fightersPowerMean ) {
        // Only the magnitude matters here because the sign already chose the winner. A relation of
        // 20 gives healthValueToRemove 0.8, and 100 gives 0.
        _combatResult = Mathf.Abs(_combatResult);

        // We get total number of health that has to be reduced
        float healthValueToRemove = 1.0f - (_combatResult / 100.0f);

        // This shift is added to every weight. It is twice the summed magnitude of the negative
        // means, which lifts each negative mean above zero: with means 2 and -1 the shift is 2,
        // giving 4 and 1.
        float smallestPowerDif = 0.0f;

        bool hasZeroPower = false;
        foreach ( float powerMean in _fightersPowerMean) {
            if (powerMean < 0) {
                smallestPowerDif += 2 * Mathf.Abs(powerMean);
            }
            else if (powerMean == 0) {
                hasZeroPower = true;
            }
        }

        // When any mean is exactly 0, the magnitudes of all means are added as well, so that
        // fighter starts from that sum instead of from zero.
        float totalPower = 0.0f;
        if (hasZeroPower) {
            foreach ( float powerMean in _fightersPowerMean) {
                totalPower += Mathf.Abs(powerMean);
            }
        }

        List<float> inverseWeight = new List<float>();
        float totalInverseWeight = 0.0f;
        foreach ( float powerMean in _fightersPowerMean) {

            float inverse = powerMean + smallestPowerDif + totalPower;
            inverseWeight.Add(inverse);
            totalInverseWeight += inverse;
        }

        // Se invierte para aquellos que tienen un combat number igual a 0. Me refiero a aquellos que tienen la misma
        // fuerza ofensiva que el oponente
        if (inverseWeight.Count > 1) {
            // Each entry becomes the total minus itself, so stronger fighters take less damage:
            // means 3 and 1 become 1 and 3, giving weights 0.25 and 0.75. With a single fighter
            // the inversion is skipped and its weight is 1.
            for ( int index = 0; index < inverseWeight.Count; index++ ) {
                float newConfusion = 0.0f;

                newConfusion = totalInverseWeight - inverseWeight[index];
                inverseWeight[index] = newConfusion;
            }
        }

        List<float> weight = new List<float>();
        foreach ( float unit in inverseWeight) {
            // This divides by the total taken before inversion, so with n fighters the weights sum
            // to n − 1; RecursiveLossHealth normalizes them again.
            float number = unit / totalInverseWeight;
            weight.Add(number);
        }

        // The amount to take depends on the life of each fighter (weighted by life)
        float totalFighterLifeToTake = 0.0f;
        foreach ( FighterSimulatorData fighter in _fightersSimulationData) {
            // Absolute current life of the winning side; a fighter with 100 max life at 0.4 adds
            // 40.
            totalFighterLifeToTake += fighter.totalLife * fighter.healthRemaining;
        }

        float totalHealthToLose = totalFighterLifeToTake * healthValueToRemove;

        // Total damage we have to share into attackers
        float[] attackerHealthToLose = new float[_fightersSimulationData.Length];

        // Index i of weight, the output array and the fighter array all refer to the same fighter,
        // because the means were added in array order.
        RecursiveLossHealth(totalHealthToLose, weight, _fightersSimulationData,ref attackerHealthToLose);

        // Transform into percentages
        System.Collections.Generic.List<float> percentagesLeft = new System.Collections.Generic.List<float>();

        for ( int index = 0; index < weight.Count; index++ ) {
            // Remaining life as a fraction of max life: with 100 max, 0.4 current and 30 lost, the
            // result is 0.1.
            float percentageFinal = (_fightersSimulationData[index].totalLife * _fightersSimulationData[index].healthRemaining - attackerHealthToLose[index]) / _fightersSimulationData[index].totalLife;
            percentagesLeft.Add(percentageFinal);
        }

        CombatSimulationResult.FighterSimulatorResult[] defensiveResults = new CombatSimulationResult.FighterSimulatorResult[_fightersSimulationData.Length];
        for ( int index = 0; index < defensiveResults.Length; index++ ) {
            defensiveResults[index] = new CombatSimulationResult.FighterSimulatorResult();
            defensiveResults[index].fighter = _fightersSimulationData[index].fighterID;
            defensiveResults[index].healthRemaining = percentagesLeft[index];
        }

        return defensiveResults;

    }

    /// <summary>
    /// Gives each fighter its weight's share of the damage, and caps any share larger than the life
    /// that fighter has left. The excess is pooled and split again among the uncapped fighters by a
    /// recursive call. For example, with lives 10 and 100, damage 50 and equal weights, the shares
    /// are 25 and 25; the first is capped at 10, the excess of 15 goes to the second, and the
    /// losses end at 10 and 40.
    /// </summary>
    private void RecursiveLossHealth( float _totalHealthToLose, List<float> _weight, FighterSimulatorData[] _attackers, ref float[] _fightersHealthToLose ) {

        // Normalize the weights so they sum 1
        float totalWeight = 0.0f;
        foreach ( float weight in _weight) {
            totalWeight += weight;
        }

        for ( int index = 0; index < _weight.Count; index++ ) {
            // This normalizes in place, so the caller's list changes as well.
            _weight[index] = _weight[index] / totalWeight;
        }

        List<float> attackerDamages = new List<float>();
        for ( int index = 0; index < _weight.Count; index++ ) {
            attackerDamages.Add(_weight[index] * _totalHealthToLose);
        }

        List<float> newWeight = new List<float>();
        float totalExtraDamage = 0.0f;

        bool canBeReduced = false;
        for ( int index = 0; index < attackerDamages.Count; index++ ) {

            // Life still unassigned is current life minus the loss gathered in earlier calls,
            // which is why the array is passed by ref and only ever added to.
            float totalFighterLife = _attackers[index].totalLife * _attackers[index].healthRemaining - _fightersHealthToLose[index];
            if ( attackerDamages[index] > totalFighterLife ) {
                totalExtraDamage += attackerDamages[index] - totalFighterLife;
                // A capped fighter gets weight 0, so the next call spreads the excess among the
                // others only.
                newWeight.Add(0.0f);
                _fightersHealthToLose[index] += totalFighterLife;

                canBeReduced = true;
            }
            else {
                _fightersHealthToLose[index] += attackerDamages[index];
                newWeight.Add(_weight[index]);
            }
        }

        if ( canBeReduced ) {
            RecursiveLossHealth(totalExtraDamage,newWeight,_attackers,ref _fightersHealthToLose);
        }
    }

    private CombatSimulationResult.FighterSimulatorResult[] FillFightersCombatResult( FighterSimulatorData[] _attackers, float _healthRemaining ) {
        CombatSimulationResult.FighterSimulatorResult[] results = new CombatSimulationResult.FighterSimulatorResult[_attackers.Length];

        for ( int index = 0; index < _attackers.Length; index++ ) {
            results[index] = new CombatSimulationResult.FighterSimulatorResult();
            // These results carry generated labels built from the index, not the fighterID copied
            // by the damage split.
            results[index].fighter = "Name" + index;
            results[index].healthRemaining = _healthRemaining;
        }

        return results;
    }

    private FighterSimulatorData[] GenerateFighterSimulationData ( AbstractFighter[] _fighters ) {
        FighterSimulatorData[] data = new FighterSimulatorData[_fighters.Length];

        for ( int index = 0; index < _fighters.Length; index++ ) {
            data[index] = new FighterSimulatorData();

            // Uses the id from the fighter's data when it has data, otherwise the GameObject name.
            string fighterID = _fighters[index].HasData() ? _fighters[index].Data.id : _fighters[index].name;
            data[index].fighterID = fighterID;

            data[index].healthRemaining = _fighters[index].MyLifeModule.GetPercentage();
            data[index].totalLife = _fighters[index].MyLifeModule.maxLife;
            data[index].power = _fighters[index].MyStats.GetPower(false);
        }

        return data;
    }

    private void PrintCombatSimulationResult( CombatSimulationResult _combatResult ) {
        string relationText = "WIN   (" + _combatResult.attackerDefenderRelation + ")";
        if (_combatResult.attackerDefenderRelation <= 0) {
            relationText = "LOSE   (" + _combatResult.attackerDefenderRelation + ")";
        }

        foreach ( CombatSimulationResult.FighterSimulatorResult fighterResult in _combatResult.attackerFighterResults ) {
        }

        foreach ( CombatSimulationResult.FighterSimulatorResult fighterResult in _combatResult.defenderFighterResults) {
        }
    }

    void Update () {

        // Pressing S builds a fresh snapshot from CombatManager.Instance every time, so the
        // in-place power scaling done by SimulateMatch never compounds between runs.
        if ( Input.GetKeyDown(KeyCode.S)) {
            CombatSimulatorData data = GenerateSimulationData( CombatManager.Instance );
            CombatSimulationResult result = SimulateMatch(data);
            PrintCombatSimulationResult(result);

        }
    }
}
