/*
 * Plain holder of game option flags and a league event fame clamp value.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class GameVars
{
    public bool showSubscription = true;
    public bool freeChestForGlobalLaunchPromotion;
    public bool winterTheme;
    public int fameClampLeagueEvent = 31000;
}
