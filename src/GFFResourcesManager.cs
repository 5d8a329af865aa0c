/*
 * Resource manager for ResourceTypes, reached through a static Instance that is set in Awake. It
 * loads balances from GameData (resources, then scrambled data), gives its serialized options to
 * the base class and looks up icons through a definition asset. It also turns clan orb donations
 * from GFFOnlineManager into clan orb resources: each donation is first consumed as an online
 * message, and only on success is it credited and the game saved. Its TryAdd overload passes the
 * amount returned by the base to achievements.
 */
using System.Collections.Generic;
using ElmeNex;
using Selsavel;
using UnityEngine;

public class GFFResourcesManager : ResourcesManager<ResourceTypes>
{
    /// <summary>
    /// Reassigned on every Awake, so the most recently awakened manager is the one others reach.
    /// </summary>
    public static GFFResourcesManager Instance { get; private set; }

    public GFFResourcesDefinition resourcesDefinition;
    public GFFResourceOptions[] resourceOptions;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    /// <summary>
    /// A null GameData is ignored. Capacities start as an empty dictionary, and the scrambled data
    /// is applied only after the base initialization has filled the resources.
    /// </summary>
    public void Initialize(GameData _gameData)
    {
        if (_gameData != null)
        {
            Initialize(_gameData.resources, new Dictionary<string, int>());
            OverwriteScrambledData(_gameData.scrambledData, _gameData.resources);
        }
    }

    public void OverwriteResources(GameData _gameData)
    {
        if (_gameData != null)
        {
            OverwriteResources(_gameData.resources);
            OverwriteScrambledData(_gameData.scrambledData, _gameData.resources);
        }
    }

    /// <summary>
    /// The orb callback is registered only while Initialized is still false, before base.Initialize
    /// runs.
    /// </summary>
    public override void Initialize(Dictionary<string, int> _resources, Dictionary<string, int> _capacities)
    {
        if (!Initialized)
        {
            GFFOnlineManager.Instance.AddRecievedOrbsCallback(OnClanOrbsReceive);
        }

        base.Initialize(_resources, _capacities);
    }


    protected override ResourcesOptions<ResourceTypes>[] GetResourceOptions()
    {
        return resourceOptions;
    }

    public GFFResourcesIcons GetResourceIcon(ResourceTypes _type)
    {
        return resourcesDefinition.GetResource(_type);
    }

    /// <summary>
    /// Returns null when the base has no last payment; otherwise each entry is copied into a new
    /// GFFResourcesCollection, so two entries give a new array of two.
    /// </summary>
    public GFFResourcesCollection[] GetLastPayment()
    {
        GFFResourcesCollection[] lastPayment = null;
        if (LastPayment != null)
        {
            lastPayment = new GFFResourcesCollection[LastPayment.Count];
            for (int i = 0; i < LastPayment.Count; i++)
            {
                ResourcesCollection<ResourceTypes> collection = LastPayment[i];
                lastPayment[i] = new GFFResourcesCollection(collection.type, collection.quantity);
            }
        }

        return lastPayment;
    }

    /// <summary>
    /// A donation that has an id is consumed by that id; one without an id is consumed by its
    /// timestamp and the "OrbDonation" type. In both cases the orbs are added only when the consume
    /// call reports success.
    /// </summary>
    public void OnClanOrbsReceive(OrbDonation donation)
    {
        if (!string.IsNullOrEmpty(donation.id))
        {
            GFFOnlineManager.Instance.ConsumeMessage(donation.id, delegate (bool success)
            {
                    if (success)
                    OnClanOrbsConsumed(donation);
            });
        }
        else
        {
            GFFOnlineManager.Instance.ConsumeMessage(donation.timestamp, "OrbDonation", delegate(bool success)
            {
                if (success)
                    OnClanOrbsConsumed(donation);
            });
        }
    }

    // This callback is called when consume clan orbs is success
    private void OnClanOrbsConsumed(OrbDonation donation)
    {
        // Each known orb color maps to its clan orb type. A color outside these four adds nothing,
        // but the save below still runs.
        switch (donation.orbColor)
        {
            case OrbManager.OrbColor.BLUE:
                // No source and not a payment; onlyForCapacity is true, and achievements are
                // updated by default.
                TryAdd(ResourceTypes.CLAN_BLUE_ORB, donation.amount,null, false, true);
                break;

            case OrbManager.OrbColor.PINK:
                TryAdd(ResourceTypes.CLAN_PINK_ORB, donation.amount, null, false, true);
                break;

            case OrbManager.OrbColor.GREEN:
                TryAdd(ResourceTypes.CLAN_GREEN_ORB, donation.amount, null, false, true);
                break;

            case OrbManager.OrbColor.ORANGE:
                TryAdd(ResourceTypes.CLAN_ORANGE_ORB, donation.amount, null, false, true);
                break;
        }

        SaveGameManager.Instance.SaveGame();
    }

    public int TryAdd(ResourceTypes _resource, int _quantityToAdd, Transform _source = null, bool _isPayment = false, bool onlyForCapacity = true, bool _applyToAchievements = true)
    {
        // The value returned by the base is both returned and, when _applyToAchievements is set,
        // passed to AchievementResources.
        int notStoredInResource = base.TryAdd(_resource, _quantityToAdd, _source, _isPayment, onlyForCapacity);
        if (_applyToAchievements)
        {
            AchievementResources.AddResource(_resource, notStoredInResource);
        }
        return notStoredInResource;
    }
}
