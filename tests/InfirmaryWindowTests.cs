using System.Linq;
using Reborn.TaskManaging;
using UnityEngine;
using Xunit;

/// <summary>
/// The infirmary's window in the booted city, on the shipped window and infirmary: its rows come most wounded first,
/// and a healing ends, once the server's clock says its time has passed, with the gladiator at full health.
/// </summary>
public class InfirmaryWindowTests : GameTest
{
	[Fact]
	public void TheMostWoundedComeFirstAndHealingEndsAtFullHealth()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		Building infirmary = CityManager.Instance.InstantiateBuilding(Resources.Load<Building>("Buildings/Logic/Infirmary"), Vector3.zero);
		infirmary.ManuallyInitializeBuilding("Infirmary");
		CityManager.Instance.AddBuilding(infirmary, false);
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.GOLD, 1000);
		CityFighter bruised = HireGladiator(0.75f);
		CityFighter wounded = HireGladiator(0.1f);
		EngineLoop.Step();

		CityHud.Instance.OpenSpecialBuildingWindow(infirmary, null, "Building");
		GFFInfirmaryWindow window = CityHud.Instance.infirmaryWindow;
		Assert.Equal(new[] { wounded, bruised }, window.gladiatorListInfo.Select(_row => _row.gladiator));
		// Each row shows its gladiator's picture, sized by the HUD's camera.
		EngineLoop.RunUntil(() => window.gladiatorListInfo.All(_row => _row.iconGladiator.isSetted), 30);
		Assert.All(window.gladiatorListInfo, _row => Assert.True(_row.iconGladiator.isSetted));
		window.FindGladiator(bruised).actionButton.Button.onClick.Invoke();
		Assert.Equal(TaskTypes.HEALING, bruised.GetCurrentAction());

		// The server's clock says the bruised gladiator's five minutes have passed.
		GameFSM.liveData.serverTimeSet = true;
		GameFSM.liveData.authenticateUTC = TimeManager.Instance.GetServerTime().AddMinutes(6);
		TimeManager.Instance.Initialize();
		TaskManager<TaskTypes>.Instance._EvaluateTasks();
		Assert.Equal(1f, bruised.Data.normalizedHealth);
		Assert.Equal(TaskTypes.NONE, bruised.GetCurrentAction());
		Assert.Equal(0.1f, wounded.Data.normalizedHealth);
	}

	/// <summary>Hires a gladiator from the bronze statue with the given health.</summary>
	static CityFighter HireGladiator(float _health)
	{
		FighterData data = FighterManager.Instance.GetRandomStatueFighter(Resources.Load<StatueSO>("Statues/Fighter_Statue_Wood"), 0);
		data.normalizedHealth = _health;
		return CityManager.Instance.AddGladiator(data);
	}
}
