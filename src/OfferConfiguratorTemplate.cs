/*
 * Edits one offer's reward contents and turns them into a ChestReward.ChestRewardInfo. Initialize
 * stores the window layout and can first load existing contents into the sub-editors and input
 * fields. CreateContent rebuilds a fresh reward from the current UI on every call. ValidateOffer
 * picks a rule set for the stored layout; that rule set rebuilds the content and colours each
 * section valid, invalid or neutral, and the background then shows the overall result. Any edit
 * resets every colour to neutral and raises OnSomethingChange, so validation colours only last
 * until the next change.
 */
using static GameOfferContent;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class OfferConfiguratorTemplate : MonoBehaviour 
{
	#region Game Values
	/// <summary>
	/// Loot-table path given to every equipable-item entry; only the rarity differs between item
	/// entries.
	/// </summary>
	public const string ITEMS_PATH = "LootTables/InitialTable/EquipableItemTable";
	/// <summary>
	/// Prefix joined with one of the four statue names below in GetStatues, for example
	/// "Statues/Fighter_Statue_Gold".
	/// </summary>
	public const string STATUE_BASE_PATH = "Statues/";
	public const string STATUE_EQUIPPED_PATH = "Fighter_Statue_Equiped";
	public const string STATUE_GOLD_PATH = "Fighter_Statue_Gold";
	public const string STATUE_SILVER_PATH = "Fighter_Statue_Silver";
	public const string STATUE_MARBLE_PATH = "Fighter_Statue_Marble";
	public const string STATUE_WOOD_PATH = "Fighter_Statue_Wood";
	public const string FORGESTONE_PATH = "ForgeStone Reward";

    #endregion

    #region UI Values
    public Image bg;
	public RebornButton resetButton;
	public OfferEntryConfigurator items;
	public OfferEntryConfigurator statues;
	public OfferEntryBoosterConfigurator consumables;
	public OfferEntryBoosterConfigurator boosters;
	public OfferEntryBoosterConfigurator highlighterBooster;
	public InputField hardCoinsQuantity;
	public InputField forgeStoneQuantity;
    public InputField customizationWildCardQuantity;

	public GameObject forgeStonesError;

	public Image hardCoinsBg;
	public Image forgeStonesBg;
    public Image customizationWildCardBg;

    public Color regularColor;
    public Color validColor;
	public Color invalidColor;

	#endregion

    /// <summary>
    /// Set by Initialize and read by ValidateOffer and CreateContent, so those give layout-specific
    /// results only after Initialize has run.
    /// </summary>
    private GameOffersWindowLayout layout;

    public ChestReward.ChestRewardInfo reward = new ChestReward.ChestRewardInfo();

	/// <summary>
	/// Raised from OnValueChange after any edit in a sub-editor or in one of the three quantity
	/// fields.
	/// </summary>
	public delegate void SomethingChange();
	public event SomethingChange OnSomethingChange;

    #region Unity Events


    /// <summary>
    /// The three quantity fields share one handler, so typing in any of them has the same effect as
    /// a change inside a sub-editor.
    /// </summary>
    public void OnEnable()
	{
        items.OnSomethingChange += OnValueChange;
		statues.OnSomethingChange += OnValueChange;
		boosters.OnSomethingChange += OnValueChange;
		highlighterBooster.OnSomethingChange += OnValueChange;
		consumables.OnSomethingChange += OnValueChange;
		resetButton.OnClickEvent += OnResetButtonClicked;
		hardCoinsQuantity.onValueChanged.AddListener(OnHardCoinsForgeStoneQuantityChange);
		customizationWildCardQuantity.onValueChanged.AddListener(OnHardCoinsForgeStoneQuantityChange);
		forgeStoneQuantity.onValueChanged.AddListener(OnHardCoinsForgeStoneQuantityChange);
        
        // Only the hard-coin and forge-stone backgrounds are set to neutral here; the wildcard
        // background keeps whatever colour it had.
        RegularHardCoins();
        RegularForgeStones();
        
	}

	/// <summary>
	/// Mirrors OnEnable exactly so that re-enabling does not stack handlers.
	/// </summary>
	public void OnDisable()
	{
		items.OnSomethingChange -= OnValueChange;
		statues.OnSomethingChange -= OnValueChange;
		boosters.OnSomethingChange -= OnValueChange;
		highlighterBooster.OnSomethingChange -= OnValueChange;
		consumables.OnSomethingChange -= OnValueChange;
		resetButton.OnClickEvent -= OnResetButtonClicked;
		hardCoinsQuantity.onValueChanged.RemoveListener(OnHardCoinsForgeStoneQuantityChange);
		customizationWildCardQuantity.onValueChanged.RemoveListener(OnHardCoinsForgeStoneQuantityChange);
		forgeStoneQuantity.onValueChanged.RemoveListener(OnHardCoinsForgeStoneQuantityChange);
        
	}


    #endregion

    #region Template


    /// <summary>
    /// Resets the background to white and applies the layout's visibility rules; it also activates
    /// the object, which triggers OnEnable if it was inactive.
    /// </summary>
    public void Initialize(GameOffersWindowLayout _layout)
	{
		layout = _layout;
		bg.color = Color.white;
		// Only the THREEOFFERS layout uses the highlighted-item editor; every other layout hides
		// it and clears its templates, so CreateContent never exports a stale highlighted item.
		if(_layout == GameOffersWindowLayout.THREEOFFERS)
		{
			highlighterBooster.gameObject.SetActive(true);
		}else
		{
			highlighterBooster.gameObject.SetActive(false);
			highlighterBooster.ClearTemplates();
		}
		// In HIGHLITEDSTATUEBOOSTER the forge-stone field is hidden and emptied, so GetForgeStones
		// returns an empty list, which is what that layout's validation demands.
		if(_layout == GameOffersWindowLayout.HIGHLITEDSTATUEBOOSTER)
		{
			forgeStoneQuantity.gameObject.SetActive(false);
			forgeStonesError.SetActive(true);
			forgeStoneQuantity.text = string.Empty;
		}
		else
		{
			forgeStoneQuantity.gameObject.SetActive(true);
			forgeStonesError.SetActive(false);
		}
		consumables.Initialize(_layout);
		statues.InitializeStatues(_layout);
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Loads the contents first and applies the layout last, so the layout rules win. For example,
	/// a saved forge-stone count is wiped again in HIGHLITEDSTATUEBOOSTER, and a saved highlighted
	/// item is cleared in any layout other than THREEOFFERS.
	/// </summary>
	public void Initialize(GameOffersWindowLayout _layout, ChestReward.ChestRewardInfo _content)
	{
		items.SetContent(_content.guaranteeEquipable, false);
		statues.SetContent(_content.guaranteeStatues, true);
		highlighterBooster.SetContent(_content.highlightedItem);
		boosters.SetContent(_content.guaranteeBoosters);
		consumables.SetContent(_content.guaranteeConsumables);
		hardCoinsQuantity.text = _content.hardCoinsContent.ToString();
		customizationWildCardQuantity.text = _content.guaranteeCustomizationWildCard.ToString();
		// Only the first forge-stone entry's quantity is shown, matching GetForgeStones, which
		// never produces more than one entry.
		if(_content.guaranteeForgeStone.Count > 0)
		{
			forgeStoneQuantity.text = _content.guaranteeForgeStone[0].quantityOrRolls.ToString();
		}
		else
		{
			forgeStoneQuantity.text = string.Empty;
		}
		Initialize(_layout);
	}



	#endregion

    /// <summary>
    /// Layouts without a case here leave valid false, so the background turns invalid.
    /// THREEOFFERSCROLL reuses the ITEMSSCROOL rules.
    /// </summary>
    public bool ValidateOffer()
	{
        bool valid = false;
        switch ( layout )
        {
            case GameOffersWindowLayout.HIGHLITEDSTATUECONTENT:
                valid = ValidateEquippedStatue();
                break;

            case GameOffersWindowLayout.HIGHLITEDSTATUEBOOSTER:
                valid = ValidateEquippedStatueBooster();
                break;
            case GameOffersWindowLayout.ITEMSSCROOL:
                valid = ValidateItems();
                break;
            case GameOffersWindowLayout.ITEMSSCROLLWITHBOOSTER:
                valid = ValidateItemsBooster();
                break;
            case GameOffersWindowLayout.THREEOFFERS:
                valid = Validate3Offers();
                break;
            case GameOffersWindowLayout.THREEOFFERSCROLL:
                valid = ValidateItems();
                break;
            case GameOffersWindowLayout.UNLOCKCLASS:
                valid = ValidateUnlockClass();
                break;
            case GameOffersWindowLayout.CUSTOMIZABLE:
                valid = ValidateCustomizable();
                break;
        }
        if(valid)
        {
            bg.color = validColor;

        }else
        {
            bg.color = invalidColor;
        }

        return valid;
    }
    #region Data


    /// <summary>
    /// Each call builds a new object from the current UI state, so the result does not track later
    /// edits.
    /// </summary>
    public ChestReward.ChestRewardInfo CreateContent()
    {
        ChestReward.ChestRewardInfo info = new ChestReward.ChestRewardInfo();

        info.guaranteeEquipable = GetItems();
        info.guaranteeStatues = GetStatues();
        info.guaranteeConsumables = GetConsumables();
        info.guaranteeBoosters = GetBoosters();
        info.guaranteeForgeStone = GetForgeStones();
        int hardCoins = 0;
        // If the text is empty or not a number, hardCoinsContent is left unset rather than raising
        // an error. The same variable is reused for the wildcard parse below.
        bool couldConvert = int.TryParse(hardCoinsQuantity.text, out hardCoins);
        if (couldConvert)
        {
            info.hardCoinsContent = hardCoins;
        }

        couldConvert = int.TryParse(customizationWildCardQuantity.text, out hardCoins);
        if (couldConvert)
        {
            info.guaranteeCustomizationWildCard = hardCoins;
        }
        // Only the first highlighted item is taken, and only in THREEOFFERS, so a reward holds at
        // most one item added here.
        if (layout == GameOffersWindowLayout.THREEOFFERS)
        {
            if (highlighterBooster.GetItems().Count > 0)
            {
                info.highlightedItem.Add(highlighterBooster.GetItems()[0]);
            }
        }

        return info;
    }

    /// <summary>
    /// Empties every sub-editor and writes "0" into the three fields. A later CreateContent then
    /// parses zero coins and zero wildcards, and GetForgeStones drops the forge-stone entry.
    /// </summary>
    public void ResetTemplate()
    {
		        RegularHardCoins();
		        RegularCustomizationWildCard();
		       

		        items.ClearTemplates();
        statues.ClearTemplates();
        boosters.ClearTemplates();
        highlighterBooster.ClearTemplates();
        consumables.ClearTemplates();

        hardCoinsQuantity.text = "0";
        forgeStoneQuantity.text = "0";
        customizationWildCardQuantity.text = "0";
    }

    /// <summary>
    /// Each row becomes one loot-table roll. The row's dropdown index is cast straight to Rarity,
    /// and the quantity is only set when its text parses as an integer.
    /// </summary>
    List<ChestReward.ItemOrLootTable> GetItems()
    {
        List<ChestReward.ItemOrLootTable> equipableItems = new List<ChestReward.ItemOrLootTable>();

        List<OfferEntry> entries = items.GetContet();

        for (int i = 0; i < entries.Count; i++)
        {
            ChestReward.ItemOrLootTable aux = new ChestReward.ItemOrLootTable();
            aux.itemOrPath = ITEMS_PATH;
            aux.rarity = (Rarity)entries[i].value.value;
            int num = 0;
            bool couldConvert = int.TryParse(entries[i].quantity.text, out num);
            if (couldConvert)
            {
                aux.quantityOrRolls = num;
            }
            equipableItems.Add(aux);
        }

        return equipableItems;
    }

    /// <summary>
    /// Dropdown index 0 to 4 selects the statue path and rarity. For example, index 2 gives
    /// "Statues/Fighter_Statue_Silver" with R4. Any other index sets neither field.
    /// </summary>
    List<ChestReward.ItemOrLootTable> GetStatues()
    {
        List<ChestReward.ItemOrLootTable> equipableItems = new List<ChestReward.ItemOrLootTable>();

        List<OfferEntry> entries = statues.GetContet();

        for (int i = 0; i < entries.Count; i++)
        {
            ChestReward.ItemOrLootTable aux = new ChestReward.ItemOrLootTable();
            int converted = entries[i].value.value;
            switch (converted)
            {
                case 0:
                    aux.itemOrPath = string.Format("{0}{1}", STATUE_BASE_PATH, STATUE_EQUIPPED_PATH);
                    aux.rarity = Rarity.R5;
                    break;
                case 1:
                    aux.itemOrPath = string.Format("{0}{1}", STATUE_BASE_PATH, STATUE_GOLD_PATH);
                    aux.rarity = Rarity.R5;
                    break;
                case 2:
                    aux.itemOrPath = string.Format("{0}{1}", STATUE_BASE_PATH, STATUE_SILVER_PATH);
                    aux.rarity = Rarity.R4;
                    break;
                case 3:
                    aux.itemOrPath = string.Format("{0}{1}", STATUE_BASE_PATH, STATUE_MARBLE_PATH);
                    aux.rarity = Rarity.R3;
                    break;
                case 4:
                    aux.itemOrPath = string.Format("{0}{1}", STATUE_BASE_PATH, STATUE_WOOD_PATH);
                    aux.rarity = Rarity.R2;
                    break;
            }
            int num = 0;
            bool couldConvert = int.TryParse(entries[i].quantity.text, out num);
            if (couldConvert)
            {
                aux.quantityOrRolls = num;
            }
            equipableItems.Add(aux);
        }

        return equipableItems;
    }

    List<ChestReward.ItemOrLootTable> GetConsumables()
    {
        List<ChestReward.ItemOrLootTable> consumablesList = new List<ChestReward.ItemOrLootTable>();

        consumablesList = consumables.GetItems();

        return consumablesList;
    }

    List<ChestReward.ItemOrLootTable> GetBoosters()
    {
        List<ChestReward.ItemOrLootTable> consumablesList = new List<ChestReward.ItemOrLootTable>();
        
        consumablesList = boosters.GetItems();
        
        return consumablesList;
    }

    /// <summary>
    /// Produces either an empty list or one entry. For example, "5" gives one "ForgeStone Reward"
    /// entry with quantity 5, while "", "0", a negative number or non-numeric text all give an
    /// empty list.
    /// </summary>
    List<ChestReward.ItemOrLootTable> GetForgeStones()
    {
        List<ChestReward.ItemOrLootTable> forgeList = new List<ChestReward.ItemOrLootTable>();
        ChestReward.ItemOrLootTable aux = new ChestReward.ItemOrLootTable();
        int num = 0;
        bool couldConvert = int.TryParse(forgeStoneQuantity.text, out num);
        if (couldConvert)
        {
            aux.quantityOrRolls = num;
            aux.itemOrPath = FORGESTONE_PATH;
        }
        if(aux.quantityOrRolls > 0)
            forgeList.Add(aux);

        return forgeList;
    }
    #endregion

    #region Layout validations

    /// <summary>
    /// Requires at least one item and at least one statue, plus some extra content; extra parts
    /// that are present are coloured valid and absent ones neutral.
    /// </summary>
    bool ValidateEquippedStatue()
    {
        bool valid = true;

        ChestReward.ChestRewardInfo reward = CreateContent();
        if (reward.guaranteeEquipable.Count < 1)
        {
            valid = false;
            items.NotValid();
        }else
        {
            items.Valid();
        }

        if(reward.guaranteeStatues.Count < 1)
        {
            valid = false;
            statues.NotValid();
        }else
        {
            statues.Valid();
        }

        // This branch is entered when any extra content is set, the wildcard included, so the
        // else branch runs only when every extra field is empty.
        if (reward.guaranteeBoosters.Count > 0 || 
            reward.hardCoinsContent > 0 ||
            reward.guaranteeForgeStone.Count > 0 ||
            reward.guaranteeConsumables.Count > 0 ||
            reward.guaranteeCustomizationWildCard > 0)
        {
            if (reward.hardCoinsContent > 0)
            {
                ValidHardCoins();
            }else
            {
                RegularHardCoins();
            }

            if (reward.guaranteeForgeStone.Count > 0)
            {
                ValidForgeStones();
            }
            else
            {
                RegularForgeStones();
            }

            if(reward.guaranteeCustomizationWildCard > 0)
            {
                ValidCustomizationWildCard();
            }
            else
            {
                RegularCustomizationWildCard();
            }

            if (reward.guaranteeBoosters.Count > 0)
            {
                boosters.Valid();
            }else
            {
                boosters.RestartColor();
            }

            if (reward.guaranteeConsumables.Count > 0)
            {
                consumables.Valid();
            }
            else
            {
                consumables.RestartColor();
            }
        }
        else
        {
            valid = false;
            InvalidHardCoins();
            InvalidForgeStones();
            consumables.NotValid();
            boosters.NotValid();
            InvalidCustomizationWildCard();
        }
        
        
        return valid;
    }


    /// <summary>
    /// Requires at least one item, exactly one statue, hard coins above zero, exactly one booster,
    /// and no forge stones, consumables or wildcard. For example, 100 coins with one booster and
    /// nothing else passes this check, while 100 coins with two boosters fails it.
    /// </summary>
    bool ValidateEquippedStatueBooster()
    {
        bool valid = true;

        ChestReward.ChestRewardInfo reward = CreateContent();
        if (reward.guaranteeEquipable.Count < 1)
        {
            valid = false;
            items.NotValid();
        }else
        {
            items.Valid();
        }

        if(reward.guaranteeStatues.Count < 1 || reward.guaranteeStatues.Count > 1)
        {
            valid = false;
            statues.NotValid();
        }else
        {
            statues.Valid();
        }

        if (reward.hardCoinsContent > 0 &&
            reward.guaranteeBoosters.Count == 1 &&
            reward.guaranteeForgeStone.Count == 0 &&
            reward.guaranteeConsumables.Count == 0 &&
           reward.guaranteeCustomizationWildCard == 0)
        {
            // On success every extra section is coloured valid, including the ones that are empty.
            ValidHardCoins();
            boosters.Valid();
            consumables.Valid();
            ValidForgeStones();
            ValidCustomizationWildCard();
        }
        else
        {
            // The checks mark boosters when their count isn't one, hard coins when zero, and forge
            // stones or consumables when present; valid ends false whatever they mark.
            if(reward.guaranteeBoosters.Count != 1)
                boosters.NotValid();
            if(reward.hardCoinsContent == 0)
                InvalidHardCoins();
            if(reward.guaranteeForgeStone.Count > 0)
                InvalidForgeStones();
            if(reward.guaranteeConsumables.Count > 0)
                consumables.NotValid();
            if (reward.guaranteeCustomizationWildCard == 0)
                InvalidCustomizationWildCard();
            valid = false;
        }


        return valid;
    }




    /// <summary>
    /// Requires at least one item and a hard-coin amount above zero; forge stones, wildcard,
    /// consumables and boosters are optional and only coloured valid or neutral.
    /// </summary>
    bool ValidateItems()
    {
        bool valid = true;
        ChestReward.ChestRewardInfo reward = CreateContent();
        if (reward.guaranteeEquipable.Count < 1)
        {
            valid = false;
            items.NotValid();
        }
        else
        {
            items.Valid();
        }

        if (reward.guaranteeStatues.Count < 1 && reward.guaranteeStatues.Count > 1)
        {
            valid = false;
            statues.NotValid();
        }
        else
        {
            statues.Valid();
        }

        if(reward.hardCoinsContent > 0)
        {
            ValidHardCoins();
        }else
        {
            InvalidHardCoins();
            valid = false;
        }

        if(reward.guaranteeForgeStone.Count > 0)
        {
            ValidForgeStones();
        }else
        {
            RegularForgeStones();
        }
        if (reward.guaranteeCustomizationWildCard > 0)
        {
            ValidCustomizationWildCard();
        }
        else
        {
            RegularCustomizationWildCard();
        }

        if (reward.guaranteeConsumables.Count > 0)
        {
            consumables.Valid();
        }else
        {
            consumables.RestartColor();
        }

        if(reward.guaranteeBoosters.Count > 0)
        {
            boosters.Valid();
        }else
        {
            boosters.RestartColor();
        }

        return valid;
    }


    /// <summary>
    /// Requires at least one item, no statues and at least one booster; hard coins, forge stones,
    /// wildcard and consumables are optional.
    /// </summary>
    bool ValidateItemsBooster()
    {
        bool valid = true;
        ChestReward.ChestRewardInfo reward = CreateContent();
        if (reward.guaranteeEquipable.Count < 1)
        {
            valid = false;
            items.NotValid();
        }
        else
        {
            items.Valid();
        }

        if (reward.guaranteeStatues.Count == 0)
        {
            statues.Valid();
        }
        else
        {
            valid = false;
            statues.NotValid();
        }
        if (reward.guaranteeBoosters.Count > 0)
        {
            boosters.Valid();
        }else
        {
            boosters.NotValid();
            valid = false;
        }

        if(reward.hardCoinsContent > 0)
        {
            ValidHardCoins();
        }else
        {
            RegularHardCoins();
        }

        if(reward.guaranteeForgeStone.Count > 0)
        {
            ValidForgeStones();
        }else
        {
            RegularForgeStones();
        }

        if (reward.guaranteeCustomizationWildCard > 0)
        {
            ValidCustomizationWildCard();
        }
        else
        {
            RegularCustomizationWildCard();
        }

        if (reward.guaranteeConsumables.Count > 0)
        {
            consumables.Valid();
        }else
        {
            consumables.RestartColor();
        }

        return valid;
    }

    /// <summary>
    /// The only rule is exactly one highlighted item, which holds exactly when the highlighted-item
    /// editor has at least one item, since CreateContent adds at most one. Every other section is
    /// only coloured valid or neutral.
    /// </summary>
    bool Validate3Offers()
    {
        bool valid = true;
        ChestReward.ChestRewardInfo reward = CreateContent();
        if (reward.highlightedItem.Count != 1)
        {
            valid = false;
            highlighterBooster.NotValid();
        }
        else
        {
            highlighterBooster.Valid();
        }

        if (reward.guaranteeEquipable.Count > 0)
        {
            items.Valid();
        }
        else
        {
            items.RestartColor();
        }

        if (reward.guaranteeStatues.Count > 0)
        {
            statues.Valid();
        }else
        {
            statues.RestartColor();
        }

        if(reward.hardCoinsContent > 0)
        {
            ValidHardCoins();
        }else
        {
            RegularHardCoins();
        }

        if(reward.guaranteeForgeStone.Count > 0)
        {
            ValidForgeStones();
        }else
        {
            RegularForgeStones();
        }

        if (reward.guaranteeCustomizationWildCard > 0)
        {
            ValidCustomizationWildCard();
        }
        else
        {
            RegularCustomizationWildCard();
        }

        if (reward.guaranteeBoosters.Count > 0)
        {
            boosters.Valid();
        }else
        {
            boosters.RestartColor();
        }

        if (reward.guaranteeConsumables.Count > 0)
        {
            consumables.Valid();
        }else
        {
            consumables.RestartColor();
        }
        return valid;
    }


    /// <summary>
    /// Items and statues must be empty, and at least one of boosters, hard coins, forge stones or
    /// consumables must be present. The wildcard is not considered, so an offer holding only 3
    /// wildcards falls into the else branch and fails.
    /// </summary>
    bool ValidateUnlockClass()
    {
        bool valid = true;

        ChestReward.ChestRewardInfo reward = CreateContent();
        if (reward.guaranteeEquipable.Count > 0 )
        {
            valid = false;
            items.NotValid();
        }

        if (reward.guaranteeStatues.Count > 0)
        {
            valid = false;
            statues.NotValid();
        }

        if (reward.guaranteeBoosters.Count > 0 || 
            reward.hardCoinsContent > 0 ||
            reward.guaranteeForgeStone.Count > 0 ||
            reward.guaranteeConsumables.Count > 0)
        {
            if (reward.hardCoinsContent > 0)
            {
                ValidHardCoins();
            }else
            {
                RegularHardCoins();
            }

            if (reward.guaranteeForgeStone.Count > 0)
            {
                ValidForgeStones();
            }
            else
            {
                RegularForgeStones();
            }

            if (reward.guaranteeBoosters.Count > 0)
            {
                boosters.Valid();
            }else
            {
                boosters.RestartColor();
            }

            if (reward.guaranteeConsumables.Count > 0)
            {
                consumables.Valid();
            }
            else
            {
                consumables.RestartColor();
            }
        }
        else
        {
            valid = false;
            InvalidHardCoins();
            InvalidForgeStones();
            consumables.NotValid();
            boosters.NotValid();
        }


        return valid;
    }

    /// <summary>
    /// Only hard coins and the wildcard are allowed, and both must be above zero. For example, 50
    /// coins and 2 wildcards with every other section empty is valid; adding one booster makes it
    /// invalid.
    /// </summary>
    public bool ValidateCustomizable()
    {
        bool valid = true;

        ChestReward.ChestRewardInfo reward = CreateContent();
        if (reward.guaranteeEquipable.Count > 0)
        {
            valid = false;
            items.NotValid();
        }
        else
        {
            items.RestartColor();
        }

        if (reward.guaranteeStatues.Count > 0)
        {
            valid = false;
            statues.NotValid();
        }
        else
        {
            statues.RestartColor();
        }


        if (reward.guaranteeBoosters.Count > 0)
        {
            valid = false;
            boosters.NotValid();
        }else
        {
            boosters.RestartColor();
        }

        if (reward.guaranteeConsumables.Count > 0)
        {
            valid = false;
            consumables.NotValid();
        }else
        {
            consumables.RestartColor();
        }


        if (reward.guaranteeForgeStone.Count > 0)
        {
            valid = false;
            InvalidForgeStones();
        }else
        {
            RegularForgeStones();
        }

        if(reward.hardCoinsContent > 0)
        {
            ValidHardCoins();
        }else
        {
            valid = false;
            InvalidHardCoins();
        }

        if (reward.guaranteeCustomizationWildCard > 0)
        {
            ValidCustomizationWildCard();
           
        }
        else
        {
            valid = false;
            InvalidCustomizationWildCard();
        }

        return valid;
    }

    /// <summary>
    /// Each quantity field has three background states: invalid, valid and neutral, drawn from the
    /// inspector colours.
    /// </summary>
    void InvalidHardCoins()
    {
        hardCoinsBg.color = invalidColor;
    }

    void ValidHardCoins()
    {
        hardCoinsBg.color = validColor;
    }

    void RegularHardCoins()
    {
        hardCoinsBg.color = regularColor;
    }

    void InvalidCustomizationWildCard()
    {
        customizationWildCardBg.color = invalidColor;
    }

    void ValidCustomizationWildCard()
    {
        customizationWildCardBg.color = validColor;
    }

    void RegularCustomizationWildCard()
    {
        customizationWildCardBg.color = regularColor;
    }

    void InvalidForgeStones()
    {
        forgeStonesBg.color = invalidColor;
    }

    void ValidForgeStones()
    {
        forgeStonesBg.color = validColor;
    }

    void RegularForgeStones()
    {
        forgeStonesBg.color = regularColor;
    }



    /// <summary>
    /// Clears every validation colour and whitens the background on any edit, so colours from an
    /// earlier ValidateOffer never describe content that has since changed; the owner is then told
    /// through OnSomethingChange.
    /// </summary>
    void OnValueChange()
    {
        RegularHardCoins();
        RegularForgeStones();
        RegularCustomizationWildCard();
        items.RestartColor();
        statues.RestartColor();
        boosters.RestartColor();
        consumables.RestartColor();
        highlighterBooster.RestartColor();
        bg.color = Color.white;

        if (OnSomethingChange != null)
            OnSomethingChange();
    }
    #endregion

    #region Buttons

    void OnResetButtonClicked(GameObject _source)
    {
        ResetTemplate();
    }

    #endregion

    #region UI events

    /// <summary>
    /// The typed text is ignored; only the fact that something changed matters.
    /// </summary>
    void OnHardCoinsForgeStoneQuantityChange(string _s)
    {
        OnValueChange();
    }

    #endregion
 

}
