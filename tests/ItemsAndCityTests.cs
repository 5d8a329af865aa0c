/*
 * Boots the game to its city through ToCity, then drives the singleton managers it leaves behind:
 * the chest reward generator and its registry, GFFResourcesManager's add, subtract and capacity
 * rules, the gold achievement mission fed by resource gains, and TaskManager's status changes for
 * a building's tasks. Every test starts with ToCity so GameFSM, GFFResourcesManager,
 * AchievementsManager and TaskManager instances exist before they are read. Several tests
 * overwrite the gold capacity first, so the amounts they check are set by the test rather than by
 * the starting warehouse.
 */
using System.Collections.Generic;
using System.Linq;
using Reborn.TaskManaging;
using UnityEngine;
using Xunit;

/// <summary>
/// Items, loot, rewards, city, buildings, tasks and resources, through the managers the game's boot
/// (Program.Run) creates: a chest drawn from a loot table, the resource wallet with its capacity, achievements
/// counted from resource gains, and a building upgrade task.
/// </summary>
public class ItemsAndCityTests : GameTest
{
	/// <summary>
	/// Path of the loot table the chest rolls; its last segment, GoldPouchTable, is the key the
	/// popped-count lookups read.
	/// </summary>
	private const string GOLD_TABLE = "LootTables/Resources/GoldPouchTable";

	/// <summary>
	/// Fails the test unless Program.Run reports success within the default frame limit; the frame
	/// count it returns is ignored.
	/// </summary>
	private static GameFSM ToCity()
	{
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		return GameFSM.Instance;
	}

	[Fact]
	public void ChestRewardsAreDrawnFromItsLootTableAndClaimedIntoTheWallet()
	{
		GameFSM game = ToCity();
		// A new game's warehouse is full of the starting gold; this is about what the chest gives.
		GFFResourcesManager.Instance.OverwriteCapacities(new Dictionary<string, int> { { "GOLD", 100000 } });
		ChestReward.ChestRewardInfo chest = new ChestReward.ChestRewardInfo();
		// One random entry rolled three times: each roll pops one pouch, so the small and big
		// pouch counts must add up to three.
		chest.ramdomContent.Add(new ChestReward.ItemOrLootTable { itemOrPath = GOLD_TABLE, quantityOrRolls = 3 });

		RewardsRegistry registry = game.prefabs.chestRewardGenerator.GenerateReward(chest, 1, "Chests/Wooden", false, true);

		// Single() fails unless every pouch drawn is merged into one gold resource reward.
		KeyValuePair<ResourceReward, RewardCollection> gold = registry.GetRegisteredRewardIfExist<ResourceReward>().Single();
		int small = GameFSM.gameData.FindItemPoppedCount("GoldPouchTable", "LootTables/Resources/SmallPouch");
		int big = GameFSM.gameData.FindItemPoppedCount("GoldPouchTable", "LootTables/Resources/BigPouch");
		Assert.True(registry.rewardExist);
		Assert.Equal(ResourceTypes.GOLD, gold.Key.resourceType);
		Assert.Equal(3, small + big);
		Assert.Equal(3, registry.GetRegisteredRewardCountIfExist<ResourceReward>()[gold.Key]);
		// Worked example: two small pouches and one big give 2 * 50 + 200 = 300 gold.
		Assert.Equal(50 * small + 200 * big, gold.Value.quantity);

		// Claiming adds the whole quantity, since the capacity was raised to 100000 above.
		int before = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD);
		registry.TryToClaimAllRewards("Chest");
		Assert.Equal(before + gold.Value.quantity, GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
	}

	[Fact]
	public void ResourcesAreAddedUpToCapacityAndSpentOnlyWhenOwned()
	{
		ToCity();
		GFFResourcesManager resources = GFFResourcesManager.Instance;
		int start = resources.GetResource(ResourceTypes.GOLD);
		// Room for exactly 500 more gold: 200 fits, leaving 300, so of the next 400 only 300 are
		// added, and TryAdd returns what it really added.
		resources.OverwriteCapacities(new Dictionary<string, int> { { "GOLD", start + 500 } });
		List<int> shortfalls = new List<int>();
		// The shortfall reaches the handler as a negative number: asking for 600 with 500 owned
		// reports -100.
		resources.NoResourcesEvent += (ResourceTypes _type, int _needed) => shortfalls.Add(_needed);

		Assert.Equal(200, resources.TryAdd(ResourceTypes.GOLD, 200));
		Assert.Equal(300, resources.TryAdd(ResourceTypes.GOLD, 400));
		Assert.Equal(start + 500, resources.GetResource(ResourceTypes.GOLD));

		// A refused payment returns owned minus asked (-100), leaves the gold as it was and
		// records no last payment.
		ResourcesCollection<ResourceTypes> refused = resources.TrySubstract(new GFFResourcesCollection(ResourceTypes.GOLD, start + 600));
		Assert.Equal(-100, refused.quantity);
		Assert.Equal(new[] { -100 }, shortfalls);
		Assert.Equal(start + 500, resources.GetResource(ResourceTypes.GOLD));
		Assert.Empty(resources.GetLastPayment());

		// A payment that fits returns the remaining balance, start + 380, and GetLastPayment holds
		// the 120 spent.
		ResourcesCollection<ResourceTypes> paid = resources.TrySubstract(new GFFResourcesCollection(ResourceTypes.GOLD, 120));
		Assert.Equal(start + 380, paid.quantity);
		Assert.Equal(start + 380, resources.GetResource(ResourceTypes.GOLD));
		Assert.Equal(120, resources.GetLastPayment().Single().quantity);
	}

	[Fact]
	public void GoldGainsCountTowardTheGoldAchievementUntilItUnlocksAndWaitsForItsReward()
	{
		ToCity();
		// A new game's first tutorial pauses the achievements while it runs, and its warehouse limits the gold; this
		// is about gains the wallet has room for, after the tutorial.
		AchievementsManager.Instance.ToggleAchievementsSystem(true);
		GFFResourcesManager resources = GFFResourcesManager.Instance;
		resources.OverwriteCapacities(new Dictionary<string, int> { { "GOLD", 100000 } });
		AchievementMission mission = AchievementsManager.Instance.missions.Single(m => m.achievementUniqueId == "GOLD_ACHIEVEMENT");
		AchievementsDataModel saved = AchievementsManager.Instance.SavedData;

		// The new game's starting gold has reached the first step: its reward waits, and the mission counts nothing more.
		Assert.Equal(300f, mission.GetAccumulatedQuantity());
		// The value 0 marks the first step's reward as waiting; it becomes 1 once the second
		// step's does.
		Assert.Equal(0, saved.pendingRewards["GOLD_ACHIEVEMENT"]);
		resources.TryAdd(ResourceTypes.GOLD, 100);
		// While a reward waits, gains are not counted: the 100 added leaves the total at 300.
		Assert.Equal(300f, mission.GetAccumulatedQuantity());

		int gold = resources.GetResource(ResourceTypes.GOLD);
		// Paying the reward adds 50 gold and removes the pending entry, so the next 100 counts:
		// 300 + 100 = 400, at difficulty 1.
		mission.ApplyReward();
		Assert.Equal(gold + 50, resources.GetResource(ResourceTypes.GOLD));
		Assert.False(saved.pendingRewards.ContainsKey("GOLD_ACHIEVEMENT"));
		resources.TryAdd(ResourceTypes.GOLD, 100);
		Assert.Equal(400f, mission.GetAccumulatedQuantity());
		Assert.Equal(1, mission.GetCurrentDifficulty());

		// The second and last step, 1000 more, counts on from the first's 300: its reward waits, is paid once, and the
		// mission stays completed.
		resources.TryAdd(ResourceTypes.GOLD, 900);
		// 400 + 900 = 1300 reaches the second step's 300 + 1000, so its reward now waits.
		Assert.Equal(1, saved.pendingRewards["GOLD_ACHIEVEMENT"]);
		Assert.Equal(1300f, mission.GetAccumulatedQuantity());
		gold = resources.GetResource(ResourceTypes.GOLD);
		mission.ApplyReward();
		Assert.Equal(gold + 200, resources.GetResource(ResourceTypes.GOLD));
		Assert.True(mission.IsCompleted());
		// Once completed, further gains add no pending reward.
		resources.TryAdd(ResourceTypes.GOLD, 1000);
		Assert.False(saved.pendingRewards.ContainsKey("GOLD_ACHIEVEMENT"));
	}

	[Fact]
	public void AddingToAResourceAlreadyAboveItsCapacityKeepsWhatIsOwned()
	{
		ToCity();
		GFFResourcesManager resources = GFFResourcesManager.Instance;
		resources.TryAdd(ResourceTypes.GOLD, 500);
		int owned = resources.GetResource(ResourceTypes.GOLD);
		// Capacity set 200 below what is owned, so the wallet starts over its limit.
		resources.OverwriteCapacities(new Dictionary<string, int> { { "GOLD", owned - 200 } });

		// Nothing is added, and the 200 above capacity is kept rather than cut down.
		Assert.Equal(0, resources.TryAdd(ResourceTypes.GOLD, 10));
		Assert.Equal(owned, resources.GetResource(ResourceTypes.GOLD));
		Assert.Equal(owned, resources.GetAllResources()["GOLD"]);
	}

	[Fact]
	public void ABuildingTaskWaitsUntilItsTimeHasPassedThenWaitsForThePlayerOrIsQuickCompleted()
	{
		ToCity();
		TaskManager<TaskTypes> tasks = TaskManager<TaskTypes>.Instance;
		Building infirmary = Object.Instantiate(Resources.Load<Building>("Buildings/Logic/Infirmary"));
		List<Task<TaskTypes>> manual = new List<Task<TaskTypes>>();
		List<Task<TaskTypes>> completed = new List<Task<TaskTypes>>();
		tasks.OnManualTask += manual.Add;
		tasks.OnTaskComplete += completed.Add;

		// Two 600-second upgrade tasks on the same infirmary; a single evaluation moves both to
		// PROGRESS.
		Task<TaskTypes> upgrade = tasks.CreateTask(infirmary, 600, TaskTypes.UPGRADE, false);
		Task<TaskTypes> quick = tasks.CreateTask(infirmary, 600, TaskTypes.UPGRADE, false);
		tasks._EvaluateTasks();
		Assert.Equal(Status.PROGRESS, upgrade.status);
		Assert.Equal(2, tasks.GetActiveTasks(infirmary, TaskTypes.UPGRADE).Count);

		// Quick completion fires OnTaskComplete at once, sets progress to 1 and removes the task
		// from the id lookup.
		quick.ChangeStatus(Status.QUICK_COMPLETED);
		Assert.Equal(new[] { quick }, completed);
		Assert.Equal(1f, quick.GetProgress());
		Assert.Null(tasks.GetTask(quick.GetId()));

		// The server's clock says eleven minutes have passed.
		GameFSM.liveData.serverTimeSet = true;
		// Eleven minutes is 660 seconds, past the task's 600; Initialize makes TimeManager take up
		// the moved server time.
		GameFSM.liveData.authenticateUTC = TimeManager.Instance.GetServerTime().AddMinutes(11);
		TimeManager.Instance.Initialize();
		tasks._EvaluateTasks();
		tasks._EvaluateTasks();
		// After both evaluations the finished task waits for the player instead of completing:
		// OnManualTask fires once for it and it stays retrievable by id.
		Assert.Equal(Status.WAITING_MANUAL_COMPLETE, upgrade.status);
		Assert.Equal(new[] { upgrade }, manual);
		Assert.Same(upgrade, tasks.GetTask(upgrade.GetId()));

		// The manual completion fires OnTaskComplete after the quick one's and leaves the
		// infirmary with no active tasks.
		upgrade.ChangeStatus(Status.COMPLETED);
		Assert.Equal(new[] { quick, upgrade }, completed);
		Assert.Empty(tasks.GetActiveTasks(infirmary));
	}
}
