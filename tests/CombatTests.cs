using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zalrinix.Hexagons;

/// <summary>
/// Combat, fighters and skills. The battle scene is built in code as the scene holds it (grid, turns manager,
/// combat manager, fighters with their modules and stats); the fighters are initialised as CombatManager does with
/// the fighters it finds in the scene, and the fighters array is the roster StartCombat freezes.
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
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		Camera cameraComponent = camera.AddComponent<Camera>();
		GameObject hud = new GameObject("CombatHud");
		hud.SetActive(false);
		Canvas canvas = hud.AddComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceCamera;
		canvas.worldCamera = cameraComponent;
		FloatingLabelManager labels = hud.AddComponent<FloatingLabelManager>();
		labels.canvas = canvas;
		GameObject label = EngineLoop.NewPrefab("FloatingLabel");
		label.AddComponent<RectTransform>();
		labels.floatingLabel = label.AddComponent<FloatingLabel>();
		labels.floatingLabel.myLabel = label.AddComponent<UnityEngine.UI.Text>();
		hud.SetActive(true);
		hud.AddComponent<GFFLabelManager>();
		new GameObject("QualitySettings").AddComponent<QualitySettingsConfigurator>();
		grid = new GameObject("Grid").AddComponent<GFFGrid>();
		turns = new GameObject("TurnsManager").AddComponent<TurnsManager>();
		GameObject combatObject = new GameObject("CombatManager");
		combatObject.SetActive(false);
		combatObject.AddComponent<CombatTimeController>();
		combatObject.AddComponent<ReplayManager>();
		combat = combatObject.AddComponent<CombatManager>();
		GameObject resolutionChanger = EngineLoop.NewPrefab("ScreenResolutionChanger");
		resolutionChanger.AddComponent<Camera>();
		combat.screenResolutionChanger = resolutionChanger.AddComponent<ScreenResolutionChanger>();
		combat.placeFighterState.placeFighterFeedback = EngineLoop.NewPrefab("PlaceFighterFeedback");
		combatObject.SetActive(true);
	}

	/// <summary>A fighter as its prefab is made (a two-hand gladiator with its modules), standing at a world
	/// position, with the plain stats changed by the given ones; initialised on the grid.</summary>
	AbstractFighter Fighter(string name, bool player, Vector3 position, params KeyValuePair<StatType, float>[] stats)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.tag = player ? combat.playerTag : combat.enemyTag;
		go.transform.position = position;
		go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
		go.AddComponent<BoxCollider>();
		go.AddComponent<LifeModule>();
		go.AddComponent<NewFighterAI>();
		go.AddComponent<FighterIK>();
		go.AddComponent<AnimationNotifier>();
		go.AddComponent<FighterRotationMovement>();
		go.AddComponent<FighterEquipment>();
		FXHitContainerCombat fx = go.AddComponent<FXHitContainerCombat>();
		fx.particleHitFlesh = EngineLoop.NewPrefab("HitFlesh");
		fx.particleDead = EngineLoop.NewPrefab("Dead");
		fx.soundFxFlesh = fx.soundFxDamage = fx.soundFxDeath = new[] { new AudioClip() };
		go.AddComponent<AbstractFighterFXAndSound>().fxContainer = fx;
		Dictionary<StatType, float> values = new Dictionary<StatType, float>(PlainStats);
		foreach (KeyValuePair<StatType, float> stat in stats)
		{
			values[stat.Key] = stat.Value;
		}
		go.AddComponent<FighterStatsMonobehaviourWrapper>().fighterStats.baseStats = values.Select(v =>
		{
			FighterStatSO so = ScriptableObject.CreateInstance<FighterStatSO>();
			so.statType = v.Key;
			return new FighterStatSO.SerializableFighterStat { stat = so, defaultValue = v.Value };
		}).ToArray();
		AbstractFighter fighter = go.AddComponent<TwoHandFighter>();
		fighter.pushCurve = ScriptableObject.CreateInstance<CurveScriptableObject>();
		fighter.pushCurve.curve = AnimationCurve.Linear(0, 0, 1, 1);
		go.SetActive(true);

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
		CombatSimulator simulator = new GameObject("CombatSimulator").AddComponent<CombatSimulator>();
		AbstractFighter a1 = Fighter("A1", true, new HexCoord(0, 0), Stat(StatType.ATTACK, 135));
		AbstractFighter a2 = Fighter("A2", true, new HexCoord(0, 1), Stat(StatType.ATTACK, 135));
		AbstractFighter d1 = Fighter("D1", false, new HexCoord(3, 0));
		Fighter("D2", false, new HexCoord(3, 1));
		Assert.Equal(135, a1.MyStats.GetPower());
		Assert.Equal(100, d1.MyStats.GetPower());

		CombatSimulator.CombatSimulationResult result = simulator.SimulateMatch(simulator.GenerateSimulationData(combat));
		Assert.True(result.attackerWon);
		Assert.Equal(20f, result.attackerDefenderRelation, 3);
		Assert.Equal(new[] { "A1", "A2" }, result.attackerFighterResults.Select(r => r.fighter));
		Assert.All(result.attackerFighterResults, r => Assert.Equal(0.2f, r.healthRemaining, 3));

		a2.ApplyDamage(d1, AttackTypes.NORMAL, 250);
		result = simulator.SimulateMatch(simulator.GenerateSimulationData(combat));
		Assert.False(result.attackerWon);
		Assert.Equal((35f - 32.5f) / 3.5f, result.attackerDefenderRelation, 3);
		Assert.All(result.attackerFighterResults, r => Assert.Equal(0f, r.healthRemaining));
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
	/// overwrite replaces the additive part, OnStatChanged reports the old total, a stat the fighter lacks is left
	/// alone, and the fighter's power follows its stats.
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

		fighter.MyStats.ModifyStat(StatType.PUSH_MULTIPLIER, 2, false);
		Assert.Null(fighter.MyStats.GetStat(StatType.PUSH_MULTIPLIER));
		fighter.MyStats.UnregisterAllStatModifiers();
		Assert.Equal(100f, fighter.GetStatValue(StatType.DAMAGE));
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

		turns.autoStepsIncrease = true;
		turns.Initialize(combat.fighters);
		Assert.Equal(new ITurnTarget[] { b, d, a, c }, turns.GetListOfTurnTargets());

		turns.StartNextStep();
		Assert.Same(b, turns.StepTarget);
		turns.EndStep(b);
		Assert.Same(d, turns.StepTarget);

		d.ApplyDamage(b, AttackTypes.NORMAL, 1000);
		Assert.Equal(new ITurnTarget[] { b, a, c }, turns.GetListOfTurnTargets());
		Assert.Same(a, turns.StepTarget);
		b.ApplyDamage(a, AttackTypes.NORMAL, 1000);
		turns.EndStep(a);
		Assert.Same(c, turns.StepTarget);
	}
}
