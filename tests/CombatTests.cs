using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Zalrinix.Hexagons;

/// <summary>
/// Combat, fighters and skills, in the arena as the start builds it: the game boots to the city and enters the map's
/// first campaign battle (its grid, turns manager and combat manager), whose own enemies leave it; each test brings
/// the fighters it needs, made by the fighter manager as the combat manager makes a match's fighters, with plain
/// stats, placed on the grid; the fighters array is the roster StartCombat freezes.
/// </summary>
public class CombatTests : GameTest
{
	/// <summary>Stat values of a plain fighter: at these references its power is 100.</summary>
	static readonly Dictionary<StatType, float> PlainStats = new Dictionary<StatType, float>
	{
		{ StatType.HEALTH, 500 }, { StatType.ATTACK, 100 }, { StatType.DEFENSE, 100 }, { StatType.ARMOR, 50 },
		{ StatType.DAMAGE, 100 }, { StatType.INITIATIVE, 1 }, { StatType.MOVEMENT_POINTS, 3 },
		{ StatType.ATTACK_POINTS, 1 }, { StatType.ATTACK_RANGE, 1 }, { StatType.NEAR_ENEMY_MOVEMENT_COST, 2 },
	};

	readonly GFFGrid grid;
	readonly TurnsManager turns;
	readonly CombatManager combat;
	readonly List<AbstractFighter> fighters = new List<AbstractFighter>();

	public CombatTests()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		CampaignMatch match = Resources.Load<CampaignMatch>("Matches/CampaignMatches/Campaign_Mission_0_0/Campaign_Mission_0_0");
		GameFSM.Instance.GoToCombatScene(MatchsFactory.Instance.GenerateMatchSnapshot(match, MatchDifficulties.NORMAL), false);
		EngineLoop.RunUntil(() => CombatManager.Instance != null && CombatManager.Instance.Fsm.GetCurrentState() == CombatManager.Instance.idleState, 300);
		combat = CombatManager.Instance;
		grid = combat.Grid;
		turns = combat.TurnsManager;
		foreach (AbstractFighter enemy in combat.GetFighters(false))
		{
			Object.Destroy(enemy.gameObject);
		}
		EngineLoop.Step();
	}

	/// <summary>A two-hand fighter made by the fighter manager (its combat and visual prefabs), standing at a world
	/// position, initialised on the grid as the combat manager initialises a match's fighters, its stats the plain
	/// ones changed by the given ones.</summary>
	AbstractFighter Fighter(string name, bool player, Vector3 position, params KeyValuePair<StatType, float>[] stats)
	{
		FighterData data = FighterManager.Instance.GenerateAIFighterData(FighterTypes.TWO_HANDED, 0, 0, true, 1, null);
		GameObject made = null;
		FighterManager.Instance.InstantiateAsyncFighter(data.id, data, true, true, (GameObject _fighter, FighterData _data) => made = _fighter, null, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.STATS, FIGHTER_PREFABS.COMBAT);
		EngineLoop.RunUntil(() => made != null, 60);
		made.name = name;
		made.tag = player ? combat.playerTag : combat.enemyTag;
		made.transform.position = position;
		AbstractFighter fighter = made.GetComponent<AbstractFighter>();
		Dictionary<StatType, float> values = new Dictionary<StatType, float>(PlainStats);
		foreach (KeyValuePair<StatType, float> stat in stats)
		{
			values[stat.Key] = stat.Value;
		}
		FighterStats fighterStats = made.GetComponent<FighterStatsMonobehaviourWrapper>().fighterStats;
		foreach (KeyValuePair<StatType, float> value in values)
		{
			fighterStats.GetStat(value.Key).HackBaseValue(value.Value);
		}
		fighter.Initialize(grid, 1, false);
		fighters.Add(fighter);
		combat.fighters = fighters.ToArray();
		return fighter;
	}

	AbstractFighter Fighter(string name, bool player, HexCoord cell, params KeyValuePair<StatType, float>[] stats)
	{
		return Fighter(name, player, cell.Position3D(), stats);
	}

	static KeyValuePair<StatType, float> Stat(StatType type, float value)
	{
		return new KeyValuePair<StatType, float>(type, value);
	}

	static AbstractFighter[] Sorted(IEnumerable<AbstractFighter> fighters)
	{
		return fighters.OrderBy(f => f.name).ToArray();
	}

	/// <summary>
	/// The simulator judges the combat manager's two teams by power and health, as the match is simulated for the
	/// server: two attackers of power 135 against two defenders of 100 win and each keeps a fifth of its life; once
	/// one attacker is at half life (its power halved) the team loses, every attacker reported at zero.
	/// </summary>
	[Fact]
	public void SimulatorJudgesTheTwoTeamsOfTheCombatManager()
	{
		CombatSimulator simulator = CombatSimulator.Instance;
		AbstractFighter a1 = Fighter("A1", true, new HexCoord(0, 0), Stat(StatType.ATTACK, 135));
		AbstractFighter a2 = Fighter("A2", true, new HexCoord(0, 1), Stat(StatType.ATTACK, 135));
		AbstractFighter d1 = Fighter("D1", false, new HexCoord(3, 0));
		Fighter("D2", false, new HexCoord(3, 1));
		Assert.Equal(135, a1.MyStats.GetPower());
		Assert.Equal(100, d1.MyStats.GetPower());

		CombatSimulator.CombatSimulationResult result = simulator.SimulateMatch(simulator.GenerateSimulationData(combat));
		Assert.True(result.attackerWon);
		Assert.Equal(20f, result.attackerDefenderRelation, 3);
		Assert.Equal(new[] { a1.Data.id, a2.Data.id }, result.attackerFighterResults.Select(r => r.fighter));
		Assert.All(result.attackerFighterResults, r => Assert.Equal(0.2f, r.healthRemaining, 3));

		a2.ApplyDamage(d1, AttackTypes.NORMAL, 250);
		result = simulator.SimulateMatch(simulator.GenerateSimulationData(combat));
		Assert.False(result.attackerWon);
		Assert.Equal((35f - 32.5f) / 3.5f, result.attackerDefenderRelation, 3);
		Assert.All(result.attackerFighterResults, r => Assert.Equal(0f, r.healthRemaining));
	}

	/// <summary>
	/// A partial win shares the team's loss out of the health each attacker brought: three attackers of power 200 at
	/// full life and 150 and 250 at half life (of 500) beat three defenders of 100 at a relation of 200/7, so the team
	/// loses 5/7 of its 1000 life; the two half-life attackers' shares go past the 250 each has left and they end at
	/// zero, the rest falling on the first, which keeps 4/7 of its life; none ends above its life before or below 0.
	/// </summary>
	[Fact]
	public void SimulatorTakesAPartialWinsLossFromTheHealthTheAttackersBrought()
	{
		CombatSimulator.CombatSimulatorData data = new CombatSimulator.CombatSimulatorData
		{
			attackers = new[] { SimulatedFighter("A1", 200, 1f), SimulatedFighter("A2", 150, 0.5f), SimulatedFighter("A3", 250, 0.5f) },
			defenders = new[] { SimulatedFighter("D1", 100, 1f), SimulatedFighter("D2", 100, 1f), SimulatedFighter("D3", 100, 1f) },
		};
		CombatSimulator.CombatSimulationResult result = CombatSimulator.Instance.SimulateMatch(data);
		Assert.True(result.attackerWon);
		Assert.Equal(200f / 7f, result.attackerDefenderRelation, 3);
		Assert.Equal(4f / 7f, result.attackerFighterResults[0].healthRemaining, 3);
		Assert.Equal(0f, result.attackerFighterResults[1].healthRemaining, 3);
		Assert.Equal(0f, result.attackerFighterResults[2].healthRemaining, 3);
	}

	static CombatSimulator.FighterSimulatorData SimulatedFighter(string id, float power, float health)
	{
		return new CombatSimulator.FighterSimulatorData { fighterID = id, power = power, healthRemaining = health, totalLife = 500 };
	}

	/// <summary>
	/// Pausing the combat after the tactic view was left (a drag gives an order: the time goes to the tactic view and
	/// back) and resuming it brings the battle back to normal speed, not a time scale frozen at 0.
	/// </summary>
	[Fact]
	public void ResumingAPauseAfterTheTacticViewRunsTheBattleAtNormalSpeed()
	{
		combat.CombatTimeController.ChangeToState(CombatTimeController.CombatTimeControllerStates.TACTIC_VIEW);
		combat.CombatTimeController.Restore();
		Assert.Equal(1f, Time.timeScale);
		combat.TogglePause(true);
		Assert.Equal(0f, Time.timeScale);
		combat.TogglePause(false);
		Assert.Equal(CombatTimeController.CombatTimeControllerStates.NORMAL, combat.CombatTimeController.CurrentState);
		Assert.Equal(1f, Time.timeScale);
	}

	/// <summary>
	/// The grid the fighters stand on: a grid built in code holds every hex within its radius; a fighter placed off
	/// a cell's centre is snapped onto the hex under it (hex (2,-1) lies at x = 2 * 1.5 * 3.5 / sqrt 3, z = 0); the
	/// A* path to the hex behind an enemy goes round the enemy in three steps, or through it in two when enemies may
	/// be crossed; with 2 movement points, where a cell beside an enemy costs 2, the fighter reaches the 5 free
	/// hexes around it and the 7 beyond its three cells away from the enemy (12), not the hexes past the enemy.
	/// </summary>
	[Fact]
	public void FightersStandOnHexesAndPathsGoRoundEnemies()
	{
		Assert.Equal(61, grid.listOfCells.Count);
		Assert.Equal(4f, grid.GetMaxDistance());

		AbstractFighter walker = Fighter("Walker", true, new Vector3(6.5f, 0, 0.8f));
		Assert.Equal(new HexCoord(2, -1), walker.GetPoint());
		Assert.Equal(6.062f, walker.transform.position.x, 3);
		Assert.Equal(0f, walker.transform.position.z, 3);

		walker.transform.position = new HexCoord(0, 0).Position3D();
		Fighter("Blocker", false, new HexCoord(1, 0));
		HexPathNode[] path = grid.GetAStarPath(walker, new HexCoord(2, 0), Color.clear);
		Assert.Equal(4, path.Length);
		Assert.Equal(new HexCoord(0, 0), path[0].Location);
		Assert.Equal(new HexCoord(2, 0), path[3].Location);
		Assert.DoesNotContain(path, n => n.Location == new HexCoord(1, 0));
		for (int i = 1; i < path.Length; i++)
		{
			Assert.Equal(1, HexCoord.Distance(path[i - 1].Location, path[i].Location));
		}

		path = grid.GetAStarPath(walker, walker.GetPoint(), new HexCoord(2, 0), true, Color.clear, 1, false, true);
		Assert.Equal(new[] { new HexCoord(0, 0), new HexCoord(1, 0), new HexCoord(2, 0) }, path.Select(n => n.Location));

		HexPathNode[] reach = grid.StartSelectingCell(walker, 2, Color.clear, 2, false);
		Assert.Equal(12, reach.Length);
		Assert.Equal(2, reach.Single(n => n.Location == new HexCoord(0, 1)).PathCost);
		Assert.Equal(2, reach.Single(n => n.Location == new HexCoord(-2, 2)).PathCost);
		Assert.DoesNotContain(reach, n => n.Location == new HexCoord(1, 1) || n.Location == new HexCoord(1, 0) || n.Location == new HexCoord(0, 0));
	}

	/// <summary>
	/// Who a fighter can strike: enemies within its attack range (not allies, not the dead), its nearest living
	/// enemy, and the enemies a sweep (radius 2) at the hex in front hits: that hex and the two beside it next to
	/// the fighter, not the hex behind.
	/// </summary>
	[Fact]
	public void FightersFindTheEnemiesTheyCanStrike()
	{
		AbstractFighter hero = Fighter("Hero", true, new HexCoord(0, 0));
		Fighter("Ally", true, new HexCoord(-1, 0));
		AbstractFighter front = Fighter("Front", false, new HexCoord(1, 0));
		AbstractFighter side = Fighter("Side", false, new HexCoord(0, 1));
		AbstractFighter behind = Fighter("Behind", false, new HexCoord(2, 0));
		AbstractFighter dead = Fighter("Dead", false, new HexCoord(-1, 1));
		dead.ApplyDamage(null, AttackTypes.TRAP, 1000);

		Assert.Equal(new[] { front, side }, Sorted(hero.GetEnemiesInRange()));
		Assert.Equal(new[] { behind, front, side }, Sorted(grid.InAttackRange(hero, 2, true)));
		Assert.Equal(new[] { front, side }, Sorted(grid.GetEnemiesInAttackArea(2, 1, new HexCoord(1, 0), hero)));
		Assert.Equal(new[] { front }, grid.GetEnemiesInAttackArea(1, 1, new HexCoord(1, 0), hero));

		front.ApplyDamage(hero, AttackTypes.NORMAL, 1000);
		side.ApplyDamage(hero, AttackTypes.NORMAL, 1000);
		Assert.Same(behind, grid.GetNearestEnemy(hero));
	}

	/// <summary>
	/// A fighter's life through combat: a hit lowers it and raises OnLifeChange; healing stops at the maximum; a
	/// fighter entering wounded (maximum clamped) heals only to its clamp; a lethal hit raises OnKill once, counts
	/// one kill for the attacker, puts the fighter in its death state and out of the turn order; the dead are not
	/// healed.
	/// </summary>
	[Fact]
	public void DamageHealingAndDeathGoThroughTheLifeModule()
	{
		AbstractFighter attacker = Fighter("Attacker", true, new HexCoord(0, 0));
		AbstractFighter target = Fighter("Target", false, new HexCoord(1, 0));
		turns.Initialize(combat.fighters);
		List<float> changes = new List<float>();
		int kills = 0;
		target.MyLifeModule.OnLifeChange += (LifeModule _who, float _life, float _previous, float _percentage) => changes.Add(_life);
		target.MyLifeModule.OnKill += (GameObject _who) => kills++;

		target.ApplyDamage(attacker, AttackTypes.NORMAL, 100);
		Assert.Equal(400f, target.MyLifeModule.GetCurrentLife());
		Assert.Equal(0.8f, target.MyLifeModule.GetPercentage(), 3);
		target.MyLifeModule.AddLife(300);
		Assert.Equal(500f, target.MyLifeModule.GetCurrentLife());
		target.MyLifeModule.ClampMaxLife(0.5f);
		Assert.Equal(250f, target.MyLifeModule.GetCurrentLife());
		target.ApplyDamage(attacker, AttackTypes.NORMAL, 100);
		target.MyLifeModule.AddLife(300);
		Assert.Equal(250f, target.MyLifeModule.GetCurrentLife());
		Assert.Equal(new[] { 400f, 500f, 250f, 150f, 250f }, changes);

		target.ApplyDamage(attacker, AttackTypes.NORMAL, 250);
		Assert.True(target.IsDead());
		Assert.Equal(1, kills);
		Assert.Equal(1, attacker.Kills);
		Assert.Same(target.deathState, target.Fsm.GetCurrentState());
		Assert.DoesNotContain(target, turns.GetListOfTurnTargets());
		target.MyLifeModule.AddLife(100);
		target.ApplyDamage(attacker, AttackTypes.NORMAL, 100);
		Assert.Equal(0f, target.MyLifeModule.GetCurrentLife());
		Assert.Equal(1, kills);
	}

	/// <summary>
	/// Stat modifiers as skills and conditions apply them: additive then multiplicative ((100 + 20) * 1.5), an
	/// overwrite replaces the additive part, OnStatChanged reports the old total, the fighter's power follows its
	/// stats, and dropping the modifiers gives the base value back.
	/// </summary>
	[Fact]
	public void StatModifiersChangeTheFighter()
	{
		AbstractFighter fighter = Fighter("Fighter", true, new HexCoord(0, 0));
		List<float> old = new List<float>();
		fighter.MyStats.OnStatChanged += (FighterStats.StatEntry _entry, float _old) => old.Add(_old);

		fighter.MyStats.ModifyStat(StatType.DAMAGE, 20, true);
		fighter.MyStats.ModifyStat(StatType.DAMAGE, 1.5f, false);
		Assert.Equal(180f, fighter.GetStatValue(StatType.DAMAGE));
		fighter.MyStats.ModifyStat(StatType.DAMAGE, 10, true, true);
		Assert.Equal(165f, fighter.GetStatValue(StatType.DAMAGE));
		Assert.Equal(new[] { 100f, 120f, 180f }, old);
		Assert.Equal(165, fighter.MyStats.GetPower());

		fighter.MyStats.UnregisterAllStatModifiers();
		Assert.Equal(100f, fighter.GetStatValue(StatType.DAMAGE));
	}

	/// <summary>
	/// A normal attack's dice: one to five successes for the attacker or for the defender (-1 to -5), ten outcomes and
	/// no other; and a crippled fighter gains half the movement given, while a reset takes all it holds.
	/// </summary>
	[Fact]
	public void TheDiceGiveTenOutcomesAndACrippledFightersResetLeavesNoMovement()
	{
		AbstractFighter attacker = Fighter("Attacker", true, new HexCoord(0, 0));
		AbstractFighter defender = Fighter("Defender", false, new HexCoord(1, 0));
		MethodInfo roll = attacker.fightingState.GetType().GetMethod("RollDiceForSucceses", BindingFlags.Instance | BindingFlags.NonPublic);
		HashSet<int> rolled = new HashSet<int>();
		for (int i = 0; i < 300; i++)
		{
			rolled.Add((int)roll.Invoke(attacker.fightingState, new object[] { attacker, defender, AttackTypes.NORMAL }));
		}
		Assert.Equal(new[] { -5, -4, -3, -2, -1, 1, 2, 3, 4, 5 }, rolled.OrderBy(r => r));

		attacker.ResetConsumableStatPoints(StatType.MOVEMENT_POINTS);
		attacker.ModifyConsumableStatPoints(StatType.MOVEMENT_POINTS, 5);
		DamageCondition cripple = new GameObject("Cripple").AddComponent<DamageCondition>();
		cripple.damageType = DamageTypes.CRIPPLE;
		ConditionController.NewCondition(defender, attacker, new DamageCondition.DamageConditionSerializable(cripple) { time = 2 });
		Assert.True(attacker.IsConditionActive(DamageTypes.CRIPPLE));
		Assert.Equal(7, attacker.ModifyConsumableStatPoints(StatType.MOVEMENT_POINTS, 4));
		attacker.ResetConsumableStatPoints(StatType.MOVEMENT_POINTS);
		Assert.Equal(0, attacker.GetConsumableStatPoints(StatType.MOVEMENT_POINTS));
	}

	/// <summary>
	/// Turn order: initiative is movement * attack - armor / 5 (3 * 120 - 10 = 350, 3 * 100 - 10 = 290,
	/// 2 * 100 - 10 = 190), highest first, equal initiatives in reverse name order; steps follow that order, and a
	/// fighter that dies (on its own step or before the one acting) leaves it without costing another its turn.
	/// </summary>
	[Fact]
	public void TurnsFollowInitiative()
	{
		AbstractFighter a = Fighter("A", true, new HexCoord(0, 0));
		AbstractFighter b = Fighter("B", true, new HexCoord(0, 1), Stat(StatType.ATTACK, 120));
		AbstractFighter c = Fighter("C", false, new HexCoord(2, 0), Stat(StatType.MOVEMENT_POINTS, 2));
		AbstractFighter d = Fighter("D", false, new HexCoord(2, 1));
		Assert.Equal(350f, b.GetInitiative());
		Assert.Equal(190f, c.GetInitiative());

		turns.Initialize(combat.fighters);
		Assert.Equal(new ITurnTarget[] { b, d, a, c }, turns.GetListOfTurnTargets());

		turns.StartNextStep();
		Assert.Same(b, turns.StepTarget);
		turns.EndStep(b);
		EngineLoop.RunUntil(() => turns.StepTarget != b, 30);
		Assert.Same(d, turns.StepTarget);

		d.ApplyDamage(b, AttackTypes.NORMAL, 1000);
		EngineLoop.RunUntil(() => turns.StepTarget != d, 30);
		Assert.Equal(new ITurnTarget[] { b, a, c }, turns.GetListOfTurnTargets());
		Assert.Same(a, turns.StepTarget);
		b.ApplyDamage(a, AttackTypes.NORMAL, 1000);
		turns.EndStep(a);
		EngineLoop.RunUntil(() => turns.StepTarget != a, 30);
		Assert.Same(c, turns.StepTarget);
	}

	/// <summary>
	/// The first fighter in the turn order dies on its own step and another's skill takes the step over before that
	/// step has ended: the turn order reads no slot outside its list, and once the skill's step ends the fighter that
	/// moved into the dead one's slot steps, then the next.
	/// </summary>
	[Fact]
	public void TheFirstFighterDyingOnItsStepWhileInterruptedLeavesItsSlotToTheNext()
	{
		AbstractFighter a = Fighter("A", true, new HexCoord(0, 0), Stat(StatType.ATTACK, 120));
		AbstractFighter b = Fighter("B", true, new HexCoord(0, 1));
		AbstractFighter c = Fighter("C", false, new HexCoord(2, 0), Stat(StatType.MOVEMENT_POINTS, 2));
		turns.Initialize(combat.fighters);
		Assert.Equal(new ITurnTarget[] { a, b, c }, turns.GetListOfTurnTargets());

		turns.StartNextStep();
		a.ApplyDamage(c, AttackTypes.NORMAL, 1000);
		turns.InterruptCurrentStep(c, "Skill execution");
		EngineLoop.RunUntil(() => false, 10);
		turns.EndStep(c);
		EngineLoop.RunUntil(() => turns.StepTarget != c, 30);
		Assert.Same(b, turns.StepTarget);
		turns.EndStep(b);
		EngineLoop.RunUntil(() => turns.StepTarget != b, 30);
		Assert.Same(c, turns.StepTarget);
	}

	/// <summary>
	/// A fighter asked of the fighter manager under an id, as the combat manager and the windows ask for theirs, is
	/// pending under that id; removed by it before it is made, it is no longer pending and never arrives.
	/// </summary>
	[Fact]
	public void AFighterRequestIsFoundAndRemovedByItsId()
	{
		FighterData data = FighterManager.Instance.GenerateAIFighterData(FighterTypes.TWO_HANDED, 0, 0, true, 1, null);
		GameObject made = null;
		FighterManager.Instance.InstantiateAsyncFighter(data.id, data, true, true, (GameObject _fighter, FighterData _data) => made = _fighter, null, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.STATS, FIGHTER_PREFABS.COMBAT);
		Assert.True(FighterManager.Instance.IsRequesting(data.id));
		FighterManager.Instance.RemoveAsyncRequest(data.id);
		Assert.False(FighterManager.Instance.IsRequesting(data.id));
		EngineLoop.RunUntil(() => made != null, 60);
		Assert.Null(made);
	}

	/// <summary>
	/// A death makes the skills AI director force the skills of one side and wipe that side's trigger countdowns, as
	/// the combat state initialises it: with the player attacking, an enemy's death wipes the enemy's countdowns and
	/// leaves the player's alone; with the player defending, an attacker's death wipes the player's.
	/// </summary>
	[Fact]
	public void ADeathWipesTheTriggerCountdownsOfTheSideWhoseSkillsItForces()
	{
		AbstractFighter ally = Fighter("Ally", true, new HexCoord(0, 0));
		AbstractFighter enemy = Fighter("Enemy", false, new HexCoord(2, 0));
		AbstractFighter attacker = Fighter("Attacker", false, new HexCoord(2, 1));
		SkillsAIDirector director = combat.skillsAIDirector;

		director.Initialize(combat.BaseMatch, combat, 1, 1, true);
		enemy.ApplyDamage(ally, AttackTypes.NORMAL, 1000);
		Assert.NotEmpty(director.GetTriggerDates(false));
		Assert.All(director.GetTriggerDates(false), _countdown => Assert.Equal(-1, _countdown.Value));
		Assert.Empty(director.GetTriggerDates(true));

		director.StopAllAndReset();
		director.Initialize(combat.BaseMatch, combat, 1, 1, false);
		attacker.ApplyDamage(ally, AttackTypes.NORMAL, 1000);
		Assert.NotEmpty(director.GetTriggerDates(true));
		Assert.All(director.GetTriggerDates(true), _countdown => Assert.Equal(-1, _countdown.Value));
		Assert.Empty(director.GetTriggerDates(false));
	}

	/// <summary>
	/// A damaging skill as shipped (the Javelin, a life change of -0.15), cast on a wounded enemy as the HUD's skill
	/// drag and the skills AI cast it, takes 15 % of the enemy's maximum life away (it healed it).
	/// </summary>
	[Fact]
	public void AJavelinCastOnAnEnemyTakesItsShareOfTheEnemysLife()
	{
		AbstractFighter thrower = Fighter("Thrower", true, new HexCoord(0, 0));
		AbstractFighter target = Fighter("Target", false, new HexCoord(2, 0));
		turns.Initialize(combat.fighters);
		turns.StartNextStep();
		target.ApplyDamage(thrower, AttackTypes.NORMAL, 100);

		ActiveSkillSO javelin = (ActiveSkillSO)FighterManager.Instance.LoadSkill("Javelin");
		Assert.True(combat.SkillsManager.ApplyActiveSkill(javelin, thrower, target, target.transform.position));
		EngineLoop.RunUntil(() => target.MyLifeModule.GetCurrentLife() != 400f, 60);
		Assert.Equal(325f, target.MyLifeModule.GetCurrentLife());
	}

	/// <summary>
	/// A fighter's marker from the combat HUD, initialised again with the Disabled scheme, shows the grey disabled
	/// colour at the default marker's half opacity, not its side's colour.
	/// </summary>
	[Fact]
	public void AMarkerInitialisedDisabledShowsItsGreyAtHalfOpacity()
	{
		AbstractFighter fighter = Fighter("Fighter", true, new HexCoord(0, 0));
		NewCombatHud hud = combat.GetCombatHud();
		FighterWorldMarker marker = hud.GetFighterMarker(fighter, true);
		marker.Initialize(hud, FighterWorldMarker.ColorScheme.Disabled, fighter);
		Color grey = marker.disabledColor;
		grey.a = 0.5f;
		Assert.Equal(grey, marker.GetCurrentColor());
	}
}
