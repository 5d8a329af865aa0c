/*
 * Editor-side form that builds a new online message and adds it to the admin menu's list. Open
 * stores the admin menu that Close later refreshes. The create button opens the name window, which
 * calls back into CreateAndSaveMessage with the chosen name. That method copies the shared form
 * fields into a temporary message, then dispatches on the type dropdown to one of three creators.
 * Each creator makes the matching ScriptableObject subclass, adds it to scene.messages and closes
 * the window. The gift path also turns the item, statue, resource, booster and consumable inputs
 * into a ChestRewardInfo.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OnlineMessageSceneNewMessageWindow : MonoBehaviour
{
    public InputField titleKey;
    public InputField sourceKey;
    public InputField messageKey;
    public Toggle autoShow;
    public Toggle pushNotification;
    public Dropdown type;
    public Dropdown target;
    public GameObject giftOptions;
    public GameObject urlOptions;
    public InputField url;
    public InputField itemsR1;
    public InputField itemsR2;
    public InputField itemsR3;
    public InputField itemsR4;
    public InputField itemsR5;
    public InputField statueWood;
    public InputField statueMarble;
    public InputField statueSilver;
    public InputField statueGold;
    public InputField statueEquipable;
    public OfferEntryBoosterConfigurator boosters;
    public OfferEntryBoosterConfigurator consumables;
    public OnlineMessagesSceneMessageNameWindow messageNameWindow;

    /// <summary>
    /// Each entry contributes hard coins, customization wild cards and resources in AddResources,
    /// and is reset by RestartMessage.
    /// </summary>
    public List<OnlineMessageGiftResource> resources = new List<OnlineMessageGiftResource>();

    public RebornButton createMessageButton;
    public RebornButton resetBtn;

    public RebornButton returnBtn;

    public const string MESSAGES_PATH = "Assets/Data/GFF ScriptableObjects/OnlineMessages/Messages/";
    public const string ITEMS_PATH = "LootTables/InitialTable/EquipableItemTable";
    public const string WOOD_STATUE = "Statues/Fighter_Statue_Wood";
    public const string MARBLE_STATUE = "Statues/Fighter_Statue_Marble";
    public const string SILVER_STATUE = "Statues/Fighter_Statue_Silver";
    public const string GOLD_STATUE = "Statues/Fighter_Statue_Gold";
    public const string EQUIPPED_STATUE = "Statues/Fighter_Statue_Equiped";

    /// <summary>
    /// Set by Open and used by Close and every creator, so Open must run before any of them.
    /// </summary>
    OnlineMessagesAdminMenu scene;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps exactly one handler per event while
    /// the window is active, so repeated show and hide cycles do not stack callbacks.
    /// </summary>
    void OnEnable()
    {
        createMessageButton.OnClickEvent += OnCreateMessageClicked;
        resetBtn.OnClickEvent += OnResetMessageClicked;
        returnBtn.OnClickEvent += OnReturnBtnClicked;
        type.onValueChanged.AddListener(OnMessageTypeChange);
    }

    void OnDisable()
    {
        createMessageButton.OnClickEvent -= OnCreateMessageClicked;
        resetBtn.OnClickEvent -= OnResetMessageClicked;
        returnBtn.OnClickEvent -= OnReturnBtnClicked;
        type.onValueChanged.RemoveListener(OnMessageTypeChange);
    }

    public void Open(OnlineMessagesAdminMenu _scene)
    {
        gameObject.SetActive(true);
        scene = _scene;
    }

    public void Close()
    {
        // Asks the admin menu to reload its message list before hiding, so a newly added message
        // or a discarded form is reflected there.
        scene.GetAllMessages();
        gameObject.SetActive(false);
    }

    void RestartMessage()
    {
        itemsR1.text = string.Empty;
        itemsR2.text = string.Empty;
        itemsR3.text = string.Empty;
        itemsR4.text = string.Empty;
        itemsR5.text = string.Empty;
        statueWood.text = string.Empty;
        statueMarble.text = string.Empty;
        statueSilver.text = string.Empty;
        statueGold.text = string.Empty;
        statueEquipable.text = string.Empty;

        for (int i = 0; i < resources.Count; i++)
            resources[i].Restart();

        boosters.ClearTemplates();
        consumables.ClearTemplates();

        url.text = string.Empty;
        // Index 0 is the info type; if the value actually changes, the dropdown's change event
        // runs OnMessageTypeChange and hides both option panels.
        type.value = 0;
        target.value = 0;

        titleKey.text = string.Empty;
        sourceKey.text = string.Empty;
        messageKey.text = string.Empty;
        autoShow.isOn = false;
        pushNotification.isOn = false;
    }

    /// <summary>
    /// Example: itemsR3 holding "2" adds one entry of ITEMS_PATH with two rolls at rarity R3, while
    /// an empty R1 field parses to 0 and adds nothing.
    /// </summary>
    ChestReward.ChestRewardInfo GetGiftReward()
    {
        ChestReward.ChestRewardInfo reward = new ChestReward.ChestRewardInfo();

        AddReward(ref reward.guaranteeEquipable, ITEMS_PATH, GetQuantity(itemsR1), Rarity.R1);
        AddReward(ref reward.guaranteeEquipable, ITEMS_PATH, GetQuantity(itemsR2), Rarity.R2);
        AddReward(ref reward.guaranteeEquipable, ITEMS_PATH, GetQuantity(itemsR3), Rarity.R3);
        AddReward(ref reward.guaranteeEquipable, ITEMS_PATH, GetQuantity(itemsR4), Rarity.R4);
        AddReward(ref reward.guaranteeEquipable, ITEMS_PATH, GetQuantity(itemsR5), Rarity.R5);

        // Each statue type has its own path and a fixed rarity: wood R2, marble R3, silver R4, and
        // both gold and the equipped statue R5.
        AddReward(ref reward.guaranteeStatues, WOOD_STATUE, GetQuantity(statueWood), Rarity.R2);
        AddReward(ref reward.guaranteeStatues, MARBLE_STATUE, GetQuantity(statueMarble), Rarity.R3);
        AddReward(ref reward.guaranteeStatues, SILVER_STATUE, GetQuantity(statueSilver), Rarity.R4);
        AddReward(ref reward.guaranteeStatues, GOLD_STATUE, GetQuantity(statueGold), Rarity.R5);
        AddReward(ref reward.guaranteeStatues, EQUIPPED_STATUE, GetQuantity(statueEquipable), Rarity.R5);

        AddResources(ref reward);

        // These two lists are replaced outright by the configurators' current items rather than
        // appended to.
        reward.guaranteeBoosters = boosters.GetItems();
        reward.guaranteeConsumables = consumables.GetItems();

        return reward;
    }
    /// <summary>
    /// Takes the reward by ref and lets each resource entry write its hard coins, wild cards and
    /// resource list into it, in list order.
    /// </summary>
    public void AddResources(ref ChestReward.ChestRewardInfo reward)
    {
        for (int i = 0; i < resources.Count; i++)
        {
            resources[i].AddHardCoins(ref reward);
            resources[i].AddCustomizationWildCards(ref reward);
            resources[i].AddResource(ref reward.guaranteeResources);
        }
    }
    /// <summary>
    /// Only a quantity above zero adds an entry, so zero, negative and unparseable inputs are
    /// skipped. The target list must already be non-null for Add to succeed.
    /// </summary>
    void AddReward(ref List<ChestReward.ItemOrLootTable> _temp, string _path, int _quantity, Rarity _rarity)
    {
        if (_quantity > 0)
        {
            ChestReward.ItemOrLootTable item = new ChestReward.ItemOrLootTable();
            item.itemOrPath = _path;
            item.quantityOrRolls = _quantity;
            item.rarity = _rarity;

            _temp.Add(item);
        }
    }
    /// <summary>
    /// TryParse leaves 0 on failure, so empty text or text like "abc" counts as zero; "-3" parses
    /// to -3, which AddReward then ignores.
    /// </summary>
    int GetQuantity(InputField _temp)
    {
        int quantity = 0;
        int.TryParse(_temp.text, out quantity);
        return quantity;
    }

    // CREATORS

    public void CreateAndSaveMessage(string _name)
    {
        // This instance only carries the shared fields into the chosen creator; it is never added
        // to scene.messages itself.
        OnlineInfoMessageSO message = new OnlineInfoMessageSO();
        // Target index 0 means individual and 1 means broadcast; any other index leaves
        // messageTarget at its default value.
        switch (target.value)
        {
            case 0:
                message.messageTarget = OnlineMessageTarget.TARGET_INDIVIDUAL;
                break;
            case 1:
                message.messageTarget = OnlineMessageTarget.TARGET_BROADCAST;
                break;
        }
        message.titleKey = titleKey.text;
        message.sourceKey = sourceKey.text;
        message.messageKey = messageKey.text;

        message.hasToPushNotifications = pushNotification.isOn;
        message.hasToShowAuto = autoShow.isOn;

        // These indices match OnMessageTypeChange: 0 info, 1 gift, 2 URL. Any other value creates
        // nothing and leaves the window open.
        switch (type.value)
        {
            case 0:
                message.messageType = OnlineMessageType.TYPE_INFO;
                CreateInfoMessage(message, _name);
                break;
            case 1:
                message.messageType = OnlineMessageType.TYPE_GIFT;
                CreateGiftMessage(message, _name);
                break;
            case 2:
                message.messageType = OnlineMessageType.TYPE_URL;
                CreateURLMessage(message, _name);
                break;
        }
    }
    #region MessageCreators
    void CreateInfoMessage(OnlineMessagesSO _base, string _name)
    {
        OnlineInfoMessageSO message = ScriptableObject.CreateInstance<OnlineInfoMessageSO>();

        message.titleKey = _base.titleKey;
        message.sourceKey = _base.sourceKey;
        message.messageKey = _base.messageKey;
        message.messageTarget = _base.messageTarget;

        message.messageType = _base.messageType;
        message.hasToPushNotifications = _base.hasToPushNotifications;
        message.hasToShowAuto = _base.hasToShowAuto;

        message.name = _name;
        scene.messages.Add(message);

        Close();
    }

    void CreateGiftMessage(OnlineMessagesSO _base, string _name)
    {
        OnlineGiftMessageSO message = ScriptableObject.CreateInstance<OnlineGiftMessageSO>();

        message.titleKey = _base.titleKey;
        message.sourceKey = _base.sourceKey;
        message.messageKey = _base.messageKey;
        message.messageTarget = _base.messageTarget;

        message.messageType = _base.messageType;
        message.hasToPushNotifications = _base.hasToPushNotifications;
        message.hasToShowAuto = _base.hasToShowAuto;
        // Builds the reward from the form's current inputs, so they must be filled in before the
        // name window is confirmed.
        message.chestReward = GetGiftReward();
        message.chestModelPath = "Gift_Chest";
        // Starts with an empty gifts array; this path fills only chestReward.
        message.gifts = new OnlineGiftMessageSO.OnlineGiftMessageBase[0];

        message.name = _name;
        scene.messages.Add(message);

        Close();
    }

    void CreateURLMessage(OnlineMessagesSO _base, string _name)
    {
        OnlineUrlMessageSO message = ScriptableObject.CreateInstance<OnlineUrlMessageSO>();

        message.titleKey = _base.titleKey;
        message.sourceKey = _base.sourceKey;
        message.messageKey = _base.messageKey;
        message.messageTarget = _base.messageTarget;

        message.messageType = _base.messageType;
        message.hasToPushNotifications = _base.hasToPushNotifications;
        message.hasToShowAuto = _base.hasToShowAuto;

        message.url = url.text;

        message.name = _name;
        scene.messages.Add(message);

        Close();
    }
    #endregion

    // EVENTS
    void OnCreateMessageClicked(GameObject _source)
    {
        messageNameWindow.Open(this);

    }
    void OnResetMessageClicked(GameObject _source)
    {
        RestartMessage();
    }
    void OnReturnBtnClicked(GameObject _source)
    {
        // Clears the form before closing, so the next Open starts blank; the create paths call
        // Close without clearing.
        RestartMessage();
        Close();
    }
    /// <summary>
    /// Shows the gift panel only for type 1 and the URL panel only for type 2; type 0 hides both.
    /// Other values change nothing.
    /// </summary>
    void OnMessageTypeChange(int _value)
    {
        switch (_value)
        {
            case 0:
                giftOptions.gameObject.SetActive(false);
                urlOptions.gameObject.SetActive(false);
                break;
            case 1:
                giftOptions.gameObject.SetActive(true);
                urlOptions.gameObject.SetActive(false);
                break;
            case 2:
                giftOptions.gameObject.SetActive(false);
                urlOptions.gameObject.SetActive(true);
                break;
        }
    }
}
