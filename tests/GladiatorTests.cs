/*
 * Plays the gladiator features through as a player would. Each test boots the game with
 * ToCityWith, taps HUD buttons with Tap, and moves the clock with PassTime or the frame loop with
 * EngineLoop.Step and RunUntil. It then checks the outcome on shared singletons such as
 * GameFSM.gameData, GFFResourcesManager, TaskManager and CityManager. Hired gives the gladiator
 * the first tutorial put in the city, while Hire adds one straight to the city without the hiring
 * window. Reboot restarts the program on the same data, so a check made after it shows the change
 * was saved.
 */
using System;
using System.Linq;
using Reborn.TaskManaging;
using UnityEngine;
using Xunit;

/// <summary>
/// The gladiators' jobs in the booted city, each from the HUD's window or button a player taps, with two gladiators
/// hired: hire, retire, train, heal, promote, forge, equip, heroes, rename, class unlocks, statues, customisation.
/// </summary>
public class GladiatorTests : GameTest
{
	[Fact]
	public void AWeaponAShieldAndAConsumableEquippedFromTheDetailViewChangeTheGladiatorsStatsAndUnequippingReturnsTheItem()
	{
		Building infirmary = ToCityWith("Infirmary");
		CityFighter crixus = Hired();
		Hire();
		// The detail view is reached through the infirmary's row for the gladiator, which is why
		// the test raises an infirmary.
		FighterDetailView detail = OpenDetailView(infirmary, crixus);
		Assert.Same(crixus, detail.CurrentFighter);

		// The total is read before equipping, so the rise checked below comes from the gladius
		// alone, whatever the gladiator's base damage.
		float damage = crixus.GladiatorStats.GetStat(StatType.DAMAGE).GetTotalValue();
		EquipableItemData gladius = EquipFromTheArmory(detail, detail.rightItem, "EquipableItems/ONEHAND/Gladius");
		Assert.Same(gladius, crixus.Data.GetItem(SlotType.RightWeapon));
		Assert.Equal(damage + 10, crixus.GladiatorStats.GetStat(StatType.DAMAGE).GetTotalValue());
		// Equipping takes the item out of the armory's list, so the same object cannot be worn and
		// stored at once.
		Assert.DoesNotContain(gladius, GameFSM.gameData.armory.GetAllItems(true));

		// A sword-and-shield gladiator holds a shield in its other hand.
		Assert.Equal(FighterTypes.SWORD_SHIELD, crixus.Data.type);
		float defense = crixus.GladiatorStats.GetStat(StatType.DEFENSE).GetTotalValue();
		EquipableItemData shield = EquipFromTheArmory(detail, detail.leftItem, "EquipableItems/SHIELD/RoundShield");
		Assert.Same(shield, crixus.Data.GetItem(SlotType.LeftWeapon));
		Assert.Equal(defense + 8, crixus.GladiatorStats.GetStat(StatType.DEFENSE).GetTotalValue());

		// Back from a fight with a quarter of its health, it drinks a healing potion from the storehouse.
		crixus.Data.normalizedHealth = 0.25f;
		ConsumableItemData potion = new ConsumableItemData("ConsumableItems/HEALING/HealingPotion");
		GameFSM.gameData.AddConsumableItem(potion, true);
		Tap(detail.consumablesBtn);
		// Single needs the consumables overlay to list exactly one row, the potion just added.
		Tap(detail.consumableOverlay.itemsList.Single().btn);
		// The potion raises health from 0.25 to 0.75, half of full health. Both values are exact
		// in binary floating point, so plain equality holds.
		Assert.Equal(0.75f, crixus.Data.normalizedHealth);
		// The storehouse is empty afterwards, so drinking used up the one potion.
		Assert.Empty(GameFSM.gameData.inventoryConsumable.GetAllItems(true));

		// The sword taken off goes back to the armory.
		Tap(detail.rightItem.btn);
		// The list opened from the right slot also shows the worn gladius. Tapping its row takes
		// it off rather than equipping a second item.
		Tap(detail.itemsOverlay.itemsList.Single(_row => _row.Item == gladius).btn);
		Assert.Null(crixus.Data.GetItem(SlotType.RightWeapon));
		// Damage is back to the value read before the gladius was worn.
		Assert.Equal(damage, crixus.GladiatorStats.GetStat(StatType.DAMAGE).GetTotalValue());
		Assert.Contains(gladius, GameFSM.gameData.armory.GetAllItems(true));
	}

	[Fact]
	public void TheInfirmaryHealsByMissingHealthOneAtATimeAtLevelOneAndHardCoinsFinishItAtOnce()
	{
		Building infirmary = ToCityWith("Infirmary");
		CityFighter crixus = Hire();
		CityFighter spartacus = Hire();
		crixus.Data.normalizedHealth = 0.25f;
		spartacus.Data.normalizedHealth = 0.5f;
		// Gold is read after ToCityWith added its 1000, so the charge below is measured from this
		// value only.
		int gold = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD);
		OpenSpecialWindow(infirmary);
		GFFInfirmaryWindow window = CityHud.Instance.infirmaryWindow;

		// Three quarters of its health missing: three quarters of the 100 gold and of the 1200 seconds level 1 asks.
		Tap(window.FindGladiator(crixus).actionButton);
		Task<TaskTypes> healing = TaskManager<TaskTypes>.Instance.GetActiveTasks(crixus, TaskTypes.HEALING).Single();
		// Worked out: 0.75 × 1200 seconds = 900 seconds.
		Assert.Equal(900f, healing.GetLength());
		// Worked out: 0.75 × 100 gold = 75 gold taken.
		Assert.Equal(gold - 75, GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
		Tap(window.FindGladiator(spartacus).actionButton);
		// A level-1 infirmary heals one gladiator at a time. While crixus heals, spartacus's tap
		// starts nothing and its action stays NONE.
		Assert.Equal(TaskTypes.NONE, spartacus.GetCurrentAction());

		// Back in the city, the infirmary's buttons offer to finish the healing now for hard coins.
		window.Close();
		// Selecting the infirmary in the city brings up its building buttons, among them the
		// button that pays hard coins to finish the running task.
		CityManager.Instance.SelectBuildingManually(infirmary);
		GFFBuyHardButton finishNow = CityHud.Instance.buildingSelectedButtons.hardCoinButton;
		int hardCoins = GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);
		Tap(finishNow.buyHardButton);
		// No time passes before this check, so full health and the NONE action come only from
		// paying.
		Assert.Equal(1f, crixus.Data.normalizedHealth);
		Assert.Equal(TaskTypes.NONE, crixus.GetCurrentAction());
		// The price is taken from the button's own TotalHardCost, so the check holds whatever the
		// remaining time costs.
		Assert.Equal(hardCoins - finishNow.TotalHardCost, GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN));
	}

	[Fact]
	public void AGladiatorAttachedInTheTrainingWindowGainsItsTrainingWhenTheTaskEndsAndABusyOneIsRefused()
	{
		// ToCityWith returns the first building named, here the training school; the infirmary is
		// raised only to make crixus busy.
		Building training = ToCityWith("SwordShieldTraining", "Infirmary");
		CityFighter crixus = Hired();
		Hire();
		crixus.Data.normalizedHealth = 0.5f;
		OpenSpecialWindow(CityManager.Instance.FindBuilding(UniqueBuildingTypes.INFIRMARY));
		// Healing starts here so the training window has a busy gladiator to refuse.
		Tap(CityHud.Instance.infirmaryWindow.FindGladiator(crixus).actionButton);
		CityHud.Instance.infirmaryWindow.Close();

		// Healing, it is refused; healed, it trains.
		OpenSpecialWindow(training);
		Tap(CityHud.Instance.trainingWindow.FindGladiator(crixus).actionButton);
		Assert.Equal(TaskTypes.HEALING, crixus.GetCurrentAction());
		Assert.Equal(RebornLocalization.Get("GLADIATOR_BUSY"), CityHud.Instance.errorInfoWindow.msgLabel.text);
		Tap(CityHud.Instance.errorInfoWindow.closeButton);
		CityHud.Instance.trainingWindow.Close();
		// Half health missing needs 0.5 × 1200 = 600 seconds at level 1, so an hour is enough to
		// finish the healing.
		PassTime(System.TimeSpan.FromHours(1));
		Assert.Equal(TaskTypes.NONE, crixus.GetCurrentAction());

		OpenSpecialWindow(training);
		Tap(CityHud.Instance.trainingWindow.FindGladiator(crixus).actionButton);
		Task<TaskTypes> task = TaskManager<TaskTypes>.Instance.GetActiveTasks(crixus, TaskTypes.TRAINING).Single();
		// The training task records the building it came from as its source.
		Assert.Same(training, task.GetSource());
		Assert.Equal(0, crixus.Data.training);
		// One second past the task's length makes sure it has ended before the check.
		PassTime(System.TimeSpan.FromSeconds(task.GetLength() + 1));
		Assert.Equal(1, crixus.Data.training);
		Assert.Equal(TaskTypes.NONE, crixus.GetCurrentAction());
	}

	[Fact]
	public void TrainingWithNoLossDateIsNotLostOnADeviceBehindUtc()
	{
		string zone = Environment.GetEnvironmentVariable("TZ");
		// On Unix, .NET takes the local time zone from TZ. New York is behind UTC, so local time
		// there is earlier than UTC.
		Environment.SetEnvironmentVariable("TZ", "America/New_York");
		// ClearCachedData makes TimeZoneInfo read the local zone again, so the new TZ value takes
		// effect for the check.
		TimeZoneInfo.ClearCachedData();
		try
		{
			// A new FighterData has training but no loss date set. The check is that this case
			// does not count as lost.
			FighterData data = new FighterData();
			data.training = 1;
			Assert.False(data.HasTrainingLost());
		}
		finally
		{
			// The old value is restored even if the assertion fails. A null value removes the
			// variable again, as when TZ was never set.
			Environment.SetEnvironmentVariable("TZ", zone);
			TimeZoneInfo.ClearCachedData();
		}
	}

	[Fact]
	public void ATwoHandedGladiatorTrainsInItsOwnSchoolWhichRefusesTheOtherClass()
	{
		Building school = ToCityWith("TwoHandedTraining");
		CityFighter crixus = Hired();
		CityFighter brute = Hire();
		// The refusal below needs crixus and brute to be of different classes, and this check pins
		// the class of this draw from the wood statue.
		Assert.Equal(FighterTypes.TWO_HANDED, brute.Data.type);
		OpenSpecialWindow(school);
		Tap(CityHud.Instance.trainingWindow.FindGladiator(crixus).actionButton);
		// The two-handed school turns away crixus with a message about its class, not about being
		// busy.
		Assert.Equal(RebornLocalization.Get("GLADIATOR_TYPE_TRAINING"), CityHud.Instance.errorInfoWindow.msgLabel.text);
		Tap(CityHud.Instance.errorInfoWindow.closeButton);

		Tap(CityHud.Instance.trainingWindow.FindGladiator(brute).actionButton);
		Task<TaskTypes> task = TaskManager<TaskTypes>.Instance.GetActiveTasks(brute, TaskTypes.TRAINING).Single();
		Assert.Same(school, task.GetSource());
		PassTime(System.TimeSpan.FromSeconds(task.GetLength() + 1));
		Assert.Equal(1, brute.Data.training);
	}

	[Fact]
	public void ANewNameWrittenFromTheDetailViewIsShownAndSaved()
	{
		// C# evaluates arguments left to right, so ToCityWith boots the city before Hire adds the
		// gladiator whose detail view is opened.
		FighterDetailView detail = OpenDetailView(ToCityWith("Infirmary"), Hire());
		Hire();
		CityFighter crixus = detail.CurrentFighter;
		Tap(detail.inputName);
		WriteTextWindow write = CityHud.Instance.writeNameWindow;
		// The write window opens holding the gladiator's current name.
		Assert.Equal(crixus.Data.name, write.inputText.text);
		write.inputText.text = "Verus";
		// Setting the text raises only onValueChanged. onEndEdit is raised by hand, as ending an
		// edit would, because the field was never focused and so DeactivateInputField would raise
		// nothing.
		write.inputText.onEndEdit.Invoke(write.inputText.text);
		Tap(write.okButton);
		Assert.Equal("Verus", detail.nameTxt.text);
		Assert.Equal("Verus", crixus.Data.name);
		// Besides the gladiator, the game's list of fighters' names takes the new name.
		Assert.Contains("Verus", GameFSM.gameData.fightersName);

		// The rename itself writes nothing to disk; the game's next save carries it.
		SaveGameManager.Instance.SaveGame();
		// The condition is never true, so the loop runs to its limit of 30, giving the save time
		// to finish before the reboot.
		EngineLoop.RunUntil(() => false, 30);
		Reboot();
		// After the reboot the gladiator is found again by id, and its data carries the new name.
		Assert.Equal("Verus", GameFSM.gameData.GetFighter(crixus.Data.id).name);
	}

	[Fact]
	public void AStatueBoughtAndOpenedInTheHiringWindowGivesAGladiatorTheResidenceTakesUntilItIsFull()
	{
		// With no buildings named this returns null, so the residence is looked up instead.
		ToCityWith();
		Hire();
		Building residence = CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE);
		CityManager.Instance.SelectBuildingManually(residence);
		Tap(CityHud.Instance.buildingSelectedButtons.hireGladiatorButton);
		GladiatorsHiringWindow hiring = CityHud.Instance.gladiatorHiringWindow;
		Assert.True(hiring.IsOpened);
		StatueSO wood = Resources.Load<StatueSO>("Statues/Fighter_Statue_Wood");
		// The hiring window starts on the wood statue.
		Assert.Equal(RebornLocalization.Get(wood.key), hiring.stauteTypeText.text);
		// No wood statue is owned yet, so there is nothing to open.
		Assert.False(hiring.openButton.interactable);

		// The statue is bought with hard coins, then opened.
		int hardCoins = GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN);
		Tap(hiring.hardButton.buyHardButton);
		// The hard coins drop by exactly the statue's current cost.
		Assert.Equal(hardCoins - wood.GetCurrentCost().quantity, GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN));
		Assert.Equal(1u, GameFSM.gameData.GetOwnedStatues(wood));
		Tap(hiring.openButton);
		// Opening spends the statue: the count goes from 1 to 0.
		Assert.Equal(0u, GameFSM.gameData.GetOwnedStatues(wood));
		FighterData candidate = HireThePresentedGladiator();
		Assert.Contains(candidate, GameFSM.gameData.fighters);
		Assert.NotNull(CityManager.Instance.GetEntity(candidate.id));
		// Once hired, the candidate is no longer pending.
		Assert.Null(GameFSM.gameData.GetPendingFighterToHire());

		// With the residence full, the window says so and the statue stays closed.
		while (string.IsNullOrEmpty(CityManager.Instance.CanHireFighter()))
		{
			Hire();
		}
		// A statue is owned again, so the open button can stay off only because the residence is
		// full.
		GameFSM.gameData.AddStatue(wood, 1);
		// Every window is closed so that the hiring window opens afresh from the residence's
		// button and shows the full-residence state.
		GFFWindow.CloseAll();
		CityManager.Instance.SelectBuildingManually(residence);
		Tap(CityHud.Instance.buildingSelectedButtons.hireGladiatorButton);
		Assert.Equal(RebornLocalization.Get("NEED_TO_UPGRADE_GLADIATOR_RESIDENCE_ERROR"), hiring.maxGladiators.text);
		Assert.False(hiring.openButton.interactable);
	}

	[Fact]
	public void AGladiatorWithEnoughExperienceIsPromotedAndTheSkillItPicksStaysAfterAReload()
	{
		Building infirmary = ToCityWith("Infirmary", "SwordShieldTraining");
		FighterDetailView detail = OpenDetailView(infirmary, Hired());
		CityFighter crixus = detail.CurrentFighter;
		// The experience tome is the only consumable, and it gives enough experience to be
		// promoted.
		GameFSM.gameData.AddConsumableItem(new ConsumableItemData("ConsumableItems/XP/XpTome"), true);
		Tap(detail.consumablesBtn);
		Tap(detail.consumableOverlay.itemsList.Single().btn);
		Assert.True(crixus.Data.CanLevelUp());
		// The passive skill count is read before promotion, so exactly one more is expected after
		// the pick.
		int passives = crixus.Data.passiveSkills.Count;

		Tap(detail.promoteBtn);
		FighterPromoteView promote = CityHud.Instance.FighterWindow.promoteView.promoteView;
		Assert.True(promote.isActiveAndEnabled);
		// Paying starts a LEVELING_UP task, and the metalevel rises only when that task ends.
		Tap(promote.multiResourcesButtonInstance.buyButton);
		Task<TaskTypes> levelUp = TaskManager<TaskTypes>.Instance.GetActiveTasks(crixus, TaskTypes.LEVELING_UP).Single();
		PassTime(System.TimeSpan.FromSeconds(levelUp.GetLength() + 1));
		Assert.Equal(1, crixus.Data.GetMetaLevel());

		SkillSelectionWindow skills = CityHud.Instance.skillSelectionWindow;
		// The skill window opens some frames after the level is gained, so the test waits up to
		// 300.
		EngineLoop.RunUntil(() => skills.IsOpened, 300);
		// The first shown row is picked. Its skill's ID is kept to check that the skill exists
		// after the reboot.
		SkillInfo pick = skills.contentParent.GetComponentsInChildren<SkillInfo>().First(_row => _row.gameObject.activeSelf);
		Tap(pick.selectButton);
		EngineLoop.RunUntil(() => !skills.IsOpened, 120);
		Assert.Equal(passives + 1, crixus.Data.passiveSkills.Count);
		Assert.True(crixus.Data.SkillExist(pick.Skill.ID(), true));

		Reboot();
		Assert.True(GameFSM.gameData.GetFighter(crixus.Data.id).SkillExist(pick.Skill.ID(), true));
	}

	[Fact]
	public void TwoItemsMergedInTheForgeWindowWhileAGladiatorWearsAWeaponGiveTheMainOneTheForgeDatasExperienceAndTheSpareOneIsGone()
	{
		Building forge = ToCityWith("Forge", "Armory");
		// One of the gladiators wears a sword: the spare list shows it as worn.
		Hire().Data.AddItem(new EquipableItemData("EquipableItems/ONEHAND/Gladius"), SlotType.RightWeapon);
		Hire();
		EquipableItemData main = new EquipableItemData("EquipableItems/ONEHAND/Gladius");
		EquipableItemData spare = new EquipableItemData("EquipableItems/ONEHAND/Gladius");
		GameFSM.gameData.AddArmoryItem(main, true);
		GameFSM.gameData.AddArmoryItem(spare, true);
		OpenSpecialWindow(forge);
		GFFForgeWindow window = CityHud.Instance.forgeWindow;
		Assert.True(window.IsOpened);

		Tap(window.mainItemButton);
		// Rows are matched by item id because two identical gladii lie in the armory.
		Tap(CityHud.Instance.forgeMainItemWindow.slots.Single(_slot => _slot.Item.id == main.id).btn);
		Assert.Same(main, window.mainItemData);
		Tap(window.forgedItem1Button);
		GFFForgeSecondaryItemsWindow spares = CityHud.Instance.forgeSecondaryItemWindow;
		Tap(spares.slots.Single(_slot => _slot.Item.id == spare.id).btn);
		Tap(spares.backButton);
		// Only the spare is queued. Neither the worn gladius nor the main item is among the items
		// to forge.
		Assert.Equal(new[] { spare }, window.secondaryItemsToForge);
		int gold = GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD);
		Tap(window.forgeButton.buyButton);
		// Forging ends some frames after paying, and the main item gaining experience marks the
		// end.
		EngineLoop.RunUntil(() => main.xp > 0, 600);

		// The forge data: a level-0 spare of the first metalevel and rarity gives ceil(1 x 100 x 1.5 / 1.5) = 100
		// experience; the main one's first level needs 1 x 100 x 1.5 = 150, so it stays at level 0 with 100.
		Assert.Equal(0, main.GetForgeLevel());
		Assert.Equal(100, main.GetXpCurrentLevel());
		// The spare is used up, while the main item stays in the armory.
		Assert.DoesNotContain(spare, GameFSM.gameData.armory.GetAllItems(true));
		Assert.Contains(main, GameFSM.gameData.armory.GetAllItems(true));
		// The forge took 150 gold from the amount read just before the forge button was tapped.
		Assert.Equal(gold - 150, GFFResourcesManager.Instance.GetResource(ResourceTypes.GOLD));
	}

	[Fact]
	public void AForgeWildcardAChestGaveIsOfferedAsASpareAndForgingWithItSpendsIt()
	{
		Building forge = ToCityWith("Forge", "Armory");
		EquipableItemData main = new EquipableItemData("EquipableItems/ONEHAND/Gladius");
		GameFSM.gameData.AddArmoryItem(main, true);
		// The chest's rewards are set to guarantee one forge wildcard. Claiming them puts that
		// wildcard in gameData.forgeWildcards.
		ChestReward.ChestRewardInfo chest = new ChestReward.ChestRewardInfo { guaranteeForgeWildCards = 1 };
		GameFSM.Instance.prefabs.chestRewardGenerator.GenerateReward(chest, 1, "Chests/Wooden", false, true).TryToClaimAllRewards("Chest");
		// Single makes sure the chest gave exactly one wildcard.
		EquipableItemData wildcard = GameFSM.gameData.forgeWildcards.GetAllItems(true).Single();
		OpenSpecialWindow(forge);
		GFFForgeWindow window = CityHud.Instance.forgeWindow;

		Tap(window.mainItemButton);
		Tap(CityHud.Instance.forgeMainItemWindow.slots.Single(_slot => _slot.Item.id == main.id).btn);
		Tap(window.forgedItem1Button);
		GFFForgeSecondaryItemsWindow spares = CityHud.Instance.forgeSecondaryItemWindow;
		// The wildcard is matched by reference, which shows the spare list offers the very object
		// the chest gave.
		Tap(spares.slots.Single(_slot => _slot.Item == wildcard).btn);
		Tap(spares.backButton);
		Assert.Equal(new[] { wildcard }, window.secondaryItemsToForge);
		Tap(window.forgeButton.buyButton);
		EngineLoop.RunUntil(() => main.xp > 0, 600);

		Assert.True(main.xp > 0);
		Assert.Empty(GameFSM.gameData.forgeWildcards.GetAllItems(true));
	}

	[Fact]
	public void ARetiredGladiatorLeavesTheCityAndTheSaveAndItsPriceIsPaidOut()
	{
		Building infirmary = ToCityWith("Infirmary");
		CityFighter crixus = Hired();
		CityFighter spartacus = Hire();
		FighterDetailView detail = OpenDetailView(infirmary, crixus);
		// The first entry of the gladiator's price is what retiring pays out; its type says which
		// resource to count.
		GFFResourcesCollection price = FighterManager.Instance.GetFighterPrice(crixus.Data, true)[0];
		int owned = GFFResourcesManager.Instance.GetResource(price.type);

		Tap(detail.sellBtn);
		GFFBuySellWindow sell = CityHud.Instance.buyWindow;
		Assert.True(sell.IsOpened);
		// The confirm window shows the payout with a plus sign, for example "+50" for a price of
		// 50.
		Assert.Equal("+" + price.quantity, sell.resourcesButton.costLabel.text);
		Tap(sell.resourcesButton.GetComponent<RebornButton>());
		Assert.Equal(owned + price.quantity, GFFResourcesManager.Instance.GetResource(price.type));
		Assert.DoesNotContain(crixus.Data, GameFSM.gameData.fighters);
		Assert.Null(CityManager.Instance.GetEntity(crixus.Data.id));
		Assert.Equal(new[] { spartacus }, CityManager.Instance.GetAllGladiators());
		// The fighter window closes because its gladiator is gone.
		Assert.False(CityHud.Instance.FighterWindow.IsOpened);

		Reboot();
		// After the reboot the retired gladiator's id finds nothing, so the removal was saved.
		Assert.Null(GameFSM.gameData.GetFighter(crixus.Data.id));
	}

	[Fact]
	public void TheCustomisationBuildingListsTheGladiatorsAndOpensTheCustomisationWindowOnTheOnePicked()
	{
		Building customization = ToCityWith("CustomizationBuilding");
		Hire();
		CityFighter spartacus = Hire();
		OpenSpecialWindow(customization);
		CustomizationSelectWindow select = CityHud.Instance.customizationSelectWindow;
		Assert.True(select.IsOpened);
		// OfType keeps only the action rows, and Single picks spartacus's row by reference.
		GFFGladiatorActionInfo row = select.gladiatorListInfo.OfType<GFFGladiatorActionInfo>().Single(_row => _row.gladiator == spartacus);
		Tap(row.actionButton);

		CustomizationWindow window = CityHud.Instance.customizationWindow;
		Assert.True(window.IsOpened);
		Assert.Same(spartacus.Data, window.Fighter);
		// The model loads over some frames, and it is named after the fighter's id.
		EngineLoop.RunUntil(() => window.FighterGO != null, 30);
		Assert.Equal(spartacus.Data.id, window.FighterGO.name);
	}

	[Fact]
	public void AHeroUnlockedFromItsTokensJoinsTheHeroResidence()
	{
		Building residence = ToCityWith("HeroResidence");
		Hire();
		Hire();
		HeroFigtherSO leonidas = Resources.Load<HeroFigtherSO>("HeroesScriptables/Leonidas");
		// Three tokens are too few to unlock the hero.
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.LEONIDAS_HERO_TOKEN, 3);
		OpenSpecialWindow(residence);
		HeroesResidenceWindow window = CityHud.Instance.heroesResidenceWindow;
		// The row is looked up anew each time because the window rebuilds its rows when reopened.
		// Single needs exactly one shown row under the template's parent.
		Func<HeroesResidenceTemplate> leonidasRow = () => window.template.transform.parent.GetComponentsInChildren<HeroesResidenceTemplate>().Single(_hero => _hero.gameObject.activeSelf);
		HeroesResidenceTemplate template = leonidasRow();
		Assert.True(template.lockGameObject.activeSelf);
		// Too few tokens, which coins cannot buy: the error names them in words, in English and, after the options
		// switch the language, in French.
		Tap(template.getItButton.buyButton);
		Assert.Contains("Not enough Leonidas tokens,", CityHud.Instance.errorInfoWindow.msgLabel.text);
		Tap(CityHud.Instance.errorInfoWindow.closeButton);
		Tap(window.closeButton);
		CityHud.Instance.optionWindow.Open();
		Tap(CityHud.Instance.optionWindow.languageButton);
		Tap(CityHud.Instance.optionWindow.closeButton);
		OpenSpecialWindow(residence);
		// One step lets the reopened window build its rows before the row is read.
		EngineLoop.Step();
		Tap(leonidasRow().getItButton.buyButton);
		Assert.Contains("Pas assez de Jetons de Léonidas,", CityHud.Instance.errorInfoWindow.msgLabel.text);
		Tap(CityHud.Instance.errorInfoWindow.closeButton);
		Tap(window.closeButton);

		// 3 + 7 = 10 tokens now.
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.LEONIDAS_HERO_TOKEN, 7);
		OpenSpecialWindow(residence);
		EngineLoop.Step();
		template = leonidasRow();

		Tap(template.unlockButton.buyButton);
		Assert.True(leonidas.isUnlocked());
		CityFighter hero = leonidas.GetCityFighter();
		Assert.Equal(FighterTypes.HERO, hero.Data.type);
		// The unlock spent all 10 tokens.
		Assert.Equal(0, GFFResourcesManager.Instance.GetResource(ResourceTypes.LEONIDAS_HERO_TOKEN));
		Assert.True(CityHud.Instance.gladiatorPresentationWindow.IsOpened);
		// The presentation plays for some frames before its exit button shows.
		EngineLoop.RunUntil(() => CityHud.Instance.gladiatorPresentationWindow.showOffState.exitButton.gameObject.activeInHierarchy, 300);
		Tap(CityHud.Instance.gladiatorPresentationWindow.showOffState.exitButton);

		OpenSpecialWindow(residence);
		EngineLoop.Step();
		// Reopened, the residence shows Leonidas's row as unlocked.
		Assert.True(leonidasRow().unlockGameObject.activeSelf);
	}

	[Fact]
	public void AStatueOrderedInTheSculptorWindowWithOrbsFromTheMerchantIsMadeDeployedAndItsBonusAppliesUntilItIsClaimed()
	{
		Building sculptor = ToCityWith("Sculptor");
		Hire();
		Hire();
		// The merchant's chest gives small blue orbs.
		EventTests.BuyTheMerchantsHardCoinChest();
		int orbs = OrbManager.Instance.GetOrbQuantity(OrbManager.OrbColor.BLUE, OrbManager.OrbSize.SMALL);
		Assert.True(orbs > 0);
		OpenSpecialWindow(sculptor);
		GFFSculptorWindow window = CityHud.Instance.sculptorWindow;
		Assert.True(window.IsOpened);
		// The active row whose statue is paid with small blue orbs is picked, the kind the chest
		// gave.
		GFFSculptorStatueInfo blue = window.rowTemplate.transform.parent.GetComponentsInChildren<GFFSculptorStatueInfo>().Single(_statue => _statue.gameObject.activeSelf && _statue.Statue != null && _statue.Statue.orbColor == OrbManager.OrbColor.BLUE && _statue.Statue.orbSize == OrbManager.OrbSize.SMALL);
		Tap(blue.GetComponent<RebornButton>());

		GFFSculptorDeployWindow deploy = CityHud.Instance.sculptorDeployWindow;
		Assert.True(deploy.IsOpened);
		// Ordering the statue starts a BUILDING_STATUE task and spends one small blue orb.
		Task<TaskTypes> task = TaskManager<TaskTypes>.Instance.GetActiveTasks(TaskTypes.BUILDING_STATUE).Single();
		Assert.Equal(orbs - 1, OrbManager.Instance.GetOrbQuantity(OrbManager.OrbColor.BLUE, OrbManager.OrbSize.SMALL));
		PassTime(System.TimeSpan.FromSeconds(task.GetLength() + 1));
		// The deploy window gets its bonus data some frames after the task ends.
		EngineLoop.RunUntil(() => deploy.BonusData != null, 120);
		Assert.NotNull(deploy.BonusData);

		// Deployed and placed in the city, its bonus counts for the whole city.
		Tap(deploy.transform.Find("M_buildButton").GetComponent<RebornButton>());
		Input.Tap(Vector3.zero);
		EngineLoop.Step();
		EngineLoop.Step();
		Tap(CityHud.Instance.placeBuildingsButtons.okButton);
		EngineLoop.Step();
		SculptorStatue statue = CityManager.Instance.GetEntitiesOfType<SculptorStatue>().Single();
		Assert.Equal(1, statue.GetLevel());
		Assert.True(statue.GetBonusValue() > 0f);
		// The city-wide HEALING_TRAINING_TIME bonus equals this one statue's bonus, since it is
		// the only statue.
		Assert.Equal(statue.GetBonusValue(), GameFSM.gameData.GetGlobalAccumulatedBonus(BonusTypes.HEALING_TRAINING_TIME));

		// Claimed back, it leaves the city with its bonus and gives an orb a size larger.
		int orbsBefore = OrbManager.Instance.GetOrbQuantity(OrbManager.OrbColor.BLUE, OrbManager.OrbSize.MEDIUM);
		CityManager.Instance.SelectBuildingManually(statue);
		Tap(CityHud.Instance.buildingSelectedButtons.claimStatueButton);
		Tap(CityHud.Instance.claimStatueWindow.yesButton);
		EngineLoop.Step();
		Assert.Empty(CityManager.Instance.GetEntitiesOfType<SculptorStatue>());
		// With the statue gone, the city-wide bonus falls back to zero.
		Assert.Equal(0f, GameFSM.gameData.GetGlobalAccumulatedBonus(BonusTypes.HEALING_TRAINING_TIME));
		Assert.True(OrbManager.Instance.GetOrbQuantity(OrbManager.OrbColor.BLUE, OrbManager.OrbSize.MEDIUM) > orbsBefore);
	}

	[Fact]
	public void AClassStatueReceivedAsARewardOpensAGladiatorOfItsClassForHire()
	{
		ToCityWith();
		Hire();
		Hire();

		// The two-handed class statue, received as a reward, opens at once in the presentation window.
		GroupUnlockStatueSO statue = Resources.Load<GroupUnlockStatueSO>("Statues/Fighter_Statue_TwoHanded");
		// Applying one statue as a reward opens the presentation window at once, with no hiring
		// window in between.
		statue.ApplyReward(new RewardCollection(statue) { quantity = 1 }, "Gift");
		FighterData brute = HireThePresentedGladiator();
		Assert.Equal(FighterTypes.TWO_HANDED, brute.type);
		Assert.Contains(brute, GameFSM.gameData.fighters);
	}

	[Fact]
	public void ALockedClassOpensWithItsStatueFromTheHiringWindowAndItsPairsInAppButtonIsRefusedByBilling()
	{
		ToCityWith();
		Hire();
		CityManager.Instance.SelectBuildingManually(CityManager.Instance.FindBuilding(UniqueBuildingTypes.GLADIATOR_RESIDENCE));
		Tap(CityHud.Instance.buildingSelectedButtons.hireGladiatorButton);
		GladiatorsHiringWindow hiring = CityHud.Instance.gladiatorHiringWindow;
		// This slot is the dual-weapon class, as the statue and the hire below show; it starts
		// locked.
		GladiatorUnlockedUI dual = hiring.gladiatorsType[2];
		Assert.True(dual.lockedGroup.activeSelf);

		// The women's sword-and-shield class, paired with the open one, offers its purchase: billing refuses it.
		GladiatorUnlockedUI swordWomen = hiring.gladiatorsType[4];
		// The dual-weapon class offers no in-app purchase, only its statue.
		Assert.False(dual.unlockByInAppButton.gameObject.activeSelf);
		string refused = null;
		// The handler records the product id and the reason, so the check below can tell which
		// purchase failed and why.
		ShopManager.Instance.OnGHPurchaseFailed += (_product, _reason) => refused = _product.definition.id + ": " + _reason;
		Tap(swordWomen.unlockByInAppButton.buyButton);
		// One step lets billing answer the purchase request.
		EngineLoop.Step();
		Assert.Equal(swordWomen.unlockByInAppButton.shopItem.premiumAndroidProductId + ": Purchasing Unavailable", refused);
		Assert.False(GameFSM.gameData.IsFighterUnlocked(FighterTypeUnlockSO.UnlockGroup.SS_FEMALE));
		// A refused purchase leaves the class locked.
		Assert.True(swordWomen.lockedGroup.activeSelf);

		// The player scrolls to the dual-weapon statue, buys it and opens it: a dual-weapon gladiator is hired.
		hiring.scrollContent.anchoredPosition = new Vector2(-400f, 0f);
		EngineLoop.Step();
		StatueSO statue = Resources.Load<StatueSO>("Statues/Fighter_Statue_DualWeapon");
		Assert.Equal(RebornLocalization.Get(statue.key), hiring.stauteTypeText.text);
		// The statue's price in hand: the residence's tutorial bought the first statue with the player's coins.
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.HARD_COIN, Math.Max(0, hiring.hardButton.TotalHardCost - GFFResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN)));
		Tap(hiring.hardButton.buyHardButton);
		Tap(hiring.openButton);
		FighterData hired = HireThePresentedGladiator();
		Assert.Equal(FighterTypes.DUAL_WEAPON, hired.type);
		Assert.Contains(hired, GameFSM.gameData.fighters);

		// The class is open from now on.
		Tap(CityHud.Instance.buildingSelectedButtons.hireGladiatorButton);
		Assert.False(dual.lockedGroup.activeSelf);
		// From now on the dual-weapon class is among the fighter types open at the current HQ
		// level.
		Assert.Contains(FighterTypes.DUAL_WEAPON, FighterManager.Instance.fighterTypeUnlockTable.GetFighterTypesAtHqLevel(GameFSM.gameData.GetHqLevel()));
	}

	/// <summary>Boots to the city, plays a new game's first tutorial through (it raises the gladiators' residence),
	/// and raises the named buildings.</summary>
	static Building ToCityWith(params string[] _buildings)
	{
		int frames;
		// Run must finish booting within the default limit. The frame count it gives back is not
		// used.
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
		PlayTheFirstTutorial();
		EngineLoop.Step();
		Building first = null;
		for (int i = 0; i < _buildings.Length; i++)
		{
			// Each building is placed 8 units further along x on the line z = 30: the first at
			// -40, the second at -32, the third at -24.
			Building building = Raise(_buildings[i], new Vector3(-40f + 8f * i, 0f, 30f));
			// Only the first building named is kept and returned; when none is named, null is
			// returned.
			first = first ?? building;
		}
		// The 1000 gold are added after the buildings are raised, so tests start with this extra
		// to spend.
		GFFResourcesManager.Instance.TryAdd(ResourceTypes.GOLD, 1000);
		EngineLoop.Step();
		return first;
	}

	/// <summary>Closes the game and opens it again on the same data folder.</summary>
	static void Reboot()
	{
		// The engine loop is cleared before the new process, so nothing from the old run is
		// stepped after the reboot.
		EngineLoop.Reset();
		NewProcess();
		int frames;
		Assert.True(Program.Run(Program.DefaultFrameLimit, out frames));
	}

	/// <summary>Opens the fighter window on a gladiator from its row in the infirmary, as a player reaches it from
	/// the infirmary's special button, and waits for its model.</summary>
	static FighterDetailView OpenDetailView(Building _infirmary, CityFighter _fighter)
	{
		OpenSpecialWindow(_infirmary);
		Tap(CityHud.Instance.infirmaryWindow.FindGladiator(_fighter).infoButton);
		// The fighter window's model loads over frames, and the test waits up to 30 for it.
		EngineLoop.RunUntil(() => CityHud.Instance.FighterWindow.FighterGO != null, 30);
		return CityHud.Instance.FighterWindow.fighterView.fighterView;
	}

	/// <summary>A new item of the given path lies in the armory; the player taps the detail view's slot and then the
	/// item's row in the list that opens.</summary>
	static EquipableItemData EquipFromTheArmory(FighterDetailView _detail, FighterDetailSlot _slot, string _item)
	{
		EquipableItemData item = new EquipableItemData(_item);
		// The item is put in the armory before the slot is tapped, so the list that opens has a
		// row for it.
		GameFSM.gameData.AddArmoryItem(item, true);
		Tap(_slot.btn);
		Tap(_detail.itemsOverlay.itemsList.Single(_row => _row.Item == item).btn);
		EngineLoop.Step();
		return item;
	}

	/// <summary>The gladiator of an opened statue, shown in the presentation window, is hired and keeps its
	/// name; the window is left.</summary>
	static FighterData HireThePresentedGladiator()
	{
		GladiatorPresentationWindow presentation = CityHud.Instance.gladiatorPresentationWindow;
		Assert.True(presentation.IsOpened);
		EngineLoop.RunUntil(() => presentation.addOrRetireState.hireFighterButton.gameObject.activeInHierarchy, 600);
		// The pending fighter is read before hiring, because it is cleared once the gladiator is
		// hired.
		FighterData candidate = GameFSM.gameData.GetPendingFighterToHire();
		Tap(presentation.addOrRetireState.hireFighterButton);
		// Confirming the name window as it opens keeps the suggested name.
		Tap(CityHud.Instance.writeNameWindow.okButton);
		EngineLoop.RunUntil(() => presentation.showOffState.exitButton.gameObject.activeInHierarchy, 300);
		Tap(presentation.showOffState.exitButton);
		Assert.False(presentation.IsOpened);
		return candidate;
	}

	/// <summary>The gladiator the residence's tutorial hired, the city's first.</summary>
	static CityFighter Hired()
	{
		// The tutorial's gladiator is the first in the saved list, and the city holds it as a
		// CityFighter under the same id.
		return (CityFighter)CityManager.Instance.GetEntity(GameFSM.gameData.fighters[0].id);
	}

	/// <summary>A gladiator from the bronze statue, hired into the city.</summary>
	static CityFighter Hire()
	{
		// A random fighter from the wood statue is drawn for the current HQ level and added
		// straight to the city, without the hiring window.
		FighterData data = FighterManager.Instance.GetRandomStatueFighter(Resources.Load<StatueSO>("Statues/Fighter_Statue_Wood"), GameFSM.gameData.GetHqLevel());
		return CityManager.Instance.AddGladiator(data);
	}
}
