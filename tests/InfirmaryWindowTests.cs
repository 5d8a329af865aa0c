using System.Linq;
using Reborn.TaskManaging;
using UnityEngine;
using Xunit;

/// <summary>
/// The infirmary's window in the booted city: opened on a wounded gladiator, its row's action button starts the
/// healing, which the game's task manager then holds for that gladiator; the rows' order, the infirmary's room and
/// the end of the healing.
/// </summary>
public class InfirmaryWindowTests : GameTest
{
	[Fact]
	public void TheRowsActionButtonStartsHealingAWoundedGladiator()
	{
		Building infirmary = CityWithInfirmary();
		CityFighter gladiator = HireGladiator("Wounded", 0.25f);
		EngineLoop.Step();
		int gold = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD);

		GFFInfirmaryWindow window = OpenInfirmaryWindow(infirmary);
		GFFInfirmaryGladiatorInfo row = window.FindGladiator(gladiator);
		row.actionButton.Button.onClick.Invoke();

		// A quarter of its health left: three quarters of the 100 gold and of the 1200 seconds the first level asks.
		Task<TaskTypes> healing = TaskManager<TaskTypes>.Instance.GetActiveTasks(gladiator, TaskTypes.HEALING).Single();
		Assert.Contains(gladiator.Data, GameFSM.gameData.fighters);
		Assert.Same(infirmary, healing.GetSource());
		Assert.Equal(900f, healing.GetLength());
		Assert.Equal(TaskTypes.HEALING, gladiator.GetCurrentAction());
		Assert.Equal(gold - 75, GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
		Assert.True(row.taskBar.gameObject.activeSelf);
	}

	[Fact]
	public void TheMostWoundedComeFirstOneHealsAtATimeAtLevelOneAndHealingEndsAtFullHealth()
	{
		Building infirmary = CityWithInfirmary();
		CityFighter bruised = HireGladiator("Bruised", 0.75f);
		CityFighter wounded = HireGladiator("Wounded", 0.1f);
		EngineLoop.Step();
		int gold = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD);
		GFFInfirmaryWindow window = OpenInfirmaryWindow(infirmary);
		Assert.Equal(new[] { wounded, bruised }, window.gladiatorListInfo.Select(_row => _row.gladiator));

		window.FindGladiator(bruised).actionButton.Button.onClick.Invoke();
		window.FindGladiator(wounded).actionButton.Button.onClick.Invoke();
		Assert.Equal(TaskTypes.HEALING, bruised.GetCurrentAction());
		Assert.Equal(TaskTypes.NONE, wounded.GetCurrentAction());
		Assert.Equal(gold - 25, GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD));

		// The server's clock says the bruised gladiator's five minutes have passed.
		GameFSM.liveData.serverTimeSet = true;
		GameFSM.liveData.authenticateUTC = TimeManager.Instance.GetServerTime().AddMinutes(6);
		TimeManager.Instance.Initialize();
		TaskManager<TaskTypes>.Instance._EvaluateTasks();
		Assert.Equal(1f, bruised.Data.normalizedHealth);
		Assert.Equal(TaskTypes.NONE, bruised.GetCurrentAction());
		Assert.Equal(0.1f, wounded.Data.normalizedHealth);
	}

	/// <summary>Boots to the city and builds a first-level infirmary in it, with gold to pay for healing.</summary>
	static Building CityWithInfirmary()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		Building infirmary = CityManager.Instance.InstantiateBuilding(Resources.Load<Building>("Buildings/Logic/Infirmary"), Vector3.zero);
		infirmary.ManuallyInitializeBuilding("Infirmary");
		CityManager.Instance.AddBuilding(infirmary, false);
		FighterManager.Instance.gladiatorTypesArray = new[] { SwordAndShieldClass() };
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.GOLD, 1000);
		return infirmary;
	}

	/// <summary>Hires a sword-and-shield gladiator with the given health through the city.</summary>
	static CityFighter HireGladiator(string _name, float _health)
	{
		FighterData data = new FighterData { name = _name, type = FighterTypes.SWORD_SHIELD, cityPrefab = "Gladiator", normalizedHealth = _health };
		return CityManager.Instance.AddGladiator(data);
	}

	/// <summary>The sword-and-shield class of the fighter manager's prefab, with its stats prefab.</summary>
	static FighterManager.GladiatorClass SwordAndShieldClass()
	{
		FighterManager.GladiatorClass swordAndShield = new FighterManager.GladiatorClass { gladiatorType = FighterTypes.SWORD_SHIELD };
		swordAndShield.statsWrapper = EngineLoop.NewPrefab("SwordShieldStats").AddComponent<FighterStatsMonobehaviourWrapper>();
		StatType[] types = { StatType.ATTACK, StatType.DEFENSE, StatType.ARMOR, StatType.HEALTH, StatType.DAMAGE };
		swordAndShield.statsWrapper.fighterStats.baseStats = types.Select(type =>
		{
			FighterStatSO stat = ScriptableObject.CreateInstance<FighterStatSO>();
			stat.statType = type;
			return new FighterStatSO.SerializableFighterStat { stat = stat, defaultValue = 10f };
		}).ToArray();
		return swordAndShield;
	}

	/// <summary>Opens the HUD's infirmary window as the building's special button does.</summary>
	static GFFInfirmaryWindow OpenInfirmaryWindow(Building _infirmary)
	{
		CityHud.Instance.OpenSpecialBuildingWindow(_infirmary, null, "Building");
		Assert.True(CityHud.Instance.infirmaryWindow.IsOpened);
		return CityHud.Instance.infirmaryWindow;
	}
}
