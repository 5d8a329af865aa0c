/*
 * Runs a multi-chest reward screen: InitializeRandomRewards rolls one reward per chest and grants
 * keys, SetChests hooks chest clicks, and each click spends a key through GetNextChestReward
 * before opening the chest. Rewards from the match tables are handed out first, in order, and
 * after them come weighted picks from a pending pool. Opened rewards collect in combatRewards
 * until TryToClaimRewards claims them.
 */
using System;
using System.Collections.Generic;
using frontend.data;
using DRAVOLIN;
using UnityEngine;

public class MultiChestsController : MonoBehaviour
{
    private const float MIN_DIST = 11f;

    public delegate void HandleChestOpened(ChestController _chest, RewardCollection _reward, int _keys);
    public delegate void HandleMultiChestsClaimed(RewardsRegistry.SaveableRegistry _rewardsRegistry);

    public event HandleChestOpened          OnChestOpened;
    public event HandleMultiChestsClaimed   OnChestsClaimed;


    public RandomReward             startTable;
    public int[]                    buyKeysHardCoinCost = { 15, 20};
    public int                      initialKeys = 0;
    
    public RewardsRarityWeightsSO   rewardsRarityWeights;

    public int                      AvailableKeys
    {
        get;
        private set;
    }

    public bool                     VIPKeyAdded
    {
        get;
        private set;
    }

    public int                      UsedKeys
    {
        get { return usedKeys; }
        set
        {
            usedKeys = value;
        }
    }

    public RewardsRegistry          combatRewards
    {
        get;
        private set;
    }



    private int                     usedKeys    = 0;

    private int                     chestCount  = 0;
    private ChestController[]       chests;

    private bool                    videoWatched = false;

    private int                     lootMetalevel;

    /// <summary>
    /// Rewards not yet handed out; each weighted pick is removed, so what remains at claim time was
    /// never opened.
    /// </summary>
    private List<RewardCollectionMonobehavior>  pendingRewards  = new List<RewardCollectionMonobehavior>();
    /// <summary>
    /// Rolled from the per-match tables and indexed by usedKeys, so the first keys get them in
    /// order.
    /// </summary>
    private List<RewardCollectionMonobehavior>  matchRewards    = new List<RewardCollectionMonobehavior>();
    private List<RewardCollectionMonobehavior>  allRewards      = new List<RewardCollectionMonobehavior>();

    //
    // Private methods
    //
    void    Start()
    {
        GameFSM.SceneExit += OnSceneExit;
    }

    void    OnDestroy()
    {
        GameFSM.SceneExit -= OnSceneExit;
    }

    void    OnSceneExit()
    {
        chests      = null;
        chestCount  = 0;
    }

    /// <summary>
    /// Hooks every chest's click; call after InitializeRandomRewards, which sets chests back to
    /// null.
    /// </summary>
    public void     SetChests( ChestController[] _chests )
    {
        chests  = _chests;

        foreach ( var chest in chests )
        {
            chest.OnChestCkicled += HandleOnChestClicked;
        }
    }

    /// <summary>
    /// Resets the round and rolls rewards. Example: _chestCount 6 with two random tables that both
    /// yield gives two match rewards and four draws into pendingRewards; when the custom table's
    /// table field is null, startTable is drawn from.
    /// </summary>
    public void     InitializeRandomRewards( int _lootMetalevel, RandomReward _customStartTable, RewardsRegistry _fixedRewards, RandomReward[] _randomRewards, int _chestCount )
    {
        chestCount  = _chestCount;
        usedKeys    = 0;
        chests      = null;
        lootMetalevel = _lootMetalevel;

        combatRewards = new RewardsRegistry();

        matchRewards.Clear();
        pendingRewards.Clear();
        allRewards.Clear();

        combatRewards.Merge( _fixedRewards );

        if ( _randomRewards != null )
        {
            for ( int i = 0; i < _randomRewards.Length; ++i )
            {
                var reward  = _randomRewards[i].GetReward( _lootMetalevel, RandomItemOptions.DEFAULT );             

                if ( reward != null )
                {
                    matchRewards.Add( reward );
                    allRewards.Add( reward );                    
                }
               
            }
        }

        var table = _customStartTable.table != null ? _customStartTable : startTable;

        // Only chests not covered by match rewards are filled; with chestCount or more match
        // rewards nothing is drawn.
        for ( int i = matchRewards.Count; i < chestCount; ++i )
        {
            var reward  = table.GetReward( _lootMetalevel, RandomItemOptions.DEFAULT );
            
            if ( reward != null )
            {
                pendingRewards.Add( reward );
                allRewards.Add( reward );
            }
            else
            {
                // Redrawing the same slot means the loop ends only when every slot got a non-null
                // reward.
                i--; //retry to get a reward
            }
        }


        // VIP players get one key beyond initialKeys.
        AvailableKeys = initialKeys;

        if ( GameFSM.gameData.GetImVIP( false ) )
        {
            AvailableKeys++;
            VIPKeyAdded = true;
        }
    }


    public void     TryToClaimRewards( bool _logEvents = true )
    {
        if ( OnChestsClaimed != null )
        {
            var rewardsRegistry = new RewardsRegistry.SaveableRegistry( combatRewards );

            OnChestsClaimed( rewardsRegistry );
        }

        combatRewards.TryToClaimAllRewards( "Combat Reward" );

        // With no errors everything applied, so game data drops the registry.
        var errors = combatRewards.CheckApplyRewardErrors();

        //these rewards have to be sasved to show them when player enters gameplay scene AFTER loading
        //this will be applied when player clicks home from game over screen
        if ( errors != null && errors.Length > 0 )
        {            
            combatRewards.StoreInPendingRewards();
        }
        else
        {
            GameFSM.gameData.RemoveRewardsReigstry( combatRewards );
        }

        // Pending rewards were rolled but never given by a key; every category, item and count in
        // their reductionRegistry is passed to RemoveItemChosen.
        for ( int i = 0; i < pendingRewards.Count; ++i )
        {
            var chosenReward    = pendingRewards[i];

            foreach ( var reductionCatagory in chosenReward.reductionRegistry )
            {
                foreach ( var itemKeyCount in reductionCatagory.Value )
                {
                    GameFSM.gameData.RemoveItemChosen( reductionCatagory.Key, itemKeyCount.Key, itemKeyCount.Value );
                }
            }
        }

        if ( _logEvents )
        {
            EventTracker.Instance.MultiChestClosed( usedKeys, videoWatched, allRewards, CombatManager.Instance.MatchSnapshot, combatRewards );
        }
    }

    /// <summary>
    /// Spends one key and returns its reward; with no keys an error is shown, null is returned and
    /// no counter changes. Example: two match rewards cover keys one and two, and from key three
    /// onward the reward is picked from pendingRewards by weight.
    /// </summary>
    public RewardCollection     GetNextChestReward()
    {
        if ( AvailableKeys <= 0 )
        {
            ErrorMessageManager.Instance.ShowError( RebornLocalization.Get( "BUY_MORE_KEYS_ERROR" ), true );            
            return null;
        }

        bool useMatchReward = usedKeys < matchRewards.Count;

        RewardCollection reward = null;

        //use the match rewards

        if ( useMatchReward )
        {
            if ( usedKeys < matchRewards.Count )
            {
                reward = matchRewards[usedKeys].reward;
            }
            else
            {
                //get a random item
                reward  = startTable.GetReward( lootMetalevel, RandomItemOptions.DEFAULT ).reward;
            }

        }
        else
        {
           
            //apply rarity weights based on the opened chests
            var weights = GetRarityWeights();

            // The name passed includes usedKeys, e.g. "Multichest_2" for the third key.
            var index   = DependentRandom.instance.WhatProcked( string.Format( "Multichest_{0}",usedKeys ), weights, false );

            if ( index < pendingRewards.Count )
            {
                reward = pendingRewards[index].reward;
                // Removing the pick keeps later keys from drawing it again.
                pendingRewards.RemoveAt( index );
            }
            else
            {
                //get a random item
                reward  = startTable.GetReward( lootMetalevel, RandomItemOptions.DEFAULT ).reward;

            }
        }
        
        //check if the reward can be obtained
        if ( reward != null )
        {
            // Storing after every open keeps opened rewards recorded even before TryToClaimRewards
            // runs.
            combatRewards.RegisterReward( reward );            
            combatRewards.StoreInPendingRewards();
        }

        // A key counts as used even when the reward is null.
        usedKeys++;

        AvailableKeys -= 1;

        return reward;
    }
        
    private void         HandleOnChestClicked( ChestController _chest )
    {
        RewardCollection    reward  = GetNextChestReward();

        if ( reward != null )
        {

            _chest.Open();

            // Raised after the chest reports it opened, with the keys left after this open.
            _chest.OnChestOpened += ( ChestController _chest1 ) =>
            {

                if ( OnChestOpened != null )
                {
                    OnChestOpened( _chest, reward, AvailableKeys );
                }

            };
        }
    }
       

    //
    // Public methods
    //
    public List<RewardCollectionMonobehavior>   GetRewards()
    {
        // Match rewards first, then only pool rewards not yet drawn.
        List<RewardCollectionMonobehavior> list = new List<RewardCollectionMonobehavior>();

        list.AddRange( matchRewards );
        list.AddRange( pendingRewards );

        return list;
    }

   

    /// <summary>
    /// videoWatched only ever turns true, marking that some pack came from a video.
    /// </summary>
    public void     AddKeysPack( bool _video, bool _purchased )
    {
        AddKeys( initialKeys );

        if ( videoWatched == false )
        {
            if ( _video )
            {
                videoWatched    = _video;
            }
        }
    }

    /// <summary>
    /// Caps keys so AvailableKeys plus UsedKeys does not exceed chestCount, returning false when
    /// capped. Example: chestCount 6, UsedKeys 2, AvailableKeys 1, adding 5 gives 6, which is 2 too
    /// many, so AvailableKeys becomes 4.
    /// </summary>
    public bool     AddKeys( int _quantity )
    {
        int available   = AvailableKeys + _quantity;

        bool hasSpace   = false;

        if ( available + UsedKeys <= chestCount )
        {
            AvailableKeys   = available;
            hasSpace        = true;
        }
        else
        {
            int rest        = available + UsedKeys - chestCount;
            AvailableKeys   = available - rest;
            hasSpace        = false;
        }

        return hasSpace;
    }

    public bool ThereAreMoreChests()
    {
        return usedKeys < chestCount;
    }

    //
    // Private methods
    //
    private float[]     GetRarityWeights()
    {
        var weights    = new float[ pendingRewards.Count ];

        for ( int i = 0; i < pendingRewards.Count; i++ )
        {
            var reward    = pendingRewards[i];

            var rarity    = rewardsRarityWeights.GetRarityAndKeys( reward.reward.rarity );

            weights[i] = rarity.usedKeys[usedKeys];
        }

        return weights;
    }

    /// <summary>
    /// Needs SetChests to have run, as chests is enumerated.
    /// </summary>
    public void        ToggleCanOpenChests( bool _toggle )
    {
        foreach ( var chest in chests )
        {
            chest.ToggleCanBeOpened( _toggle );
        }
    }
}
