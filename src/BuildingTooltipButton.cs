/*
 * Tooltip trigger that carries the Building whose description BuildingTooltip shows.
 */
using GameSparks.Core;
using UnityEngine;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.RT;




public class BuildingTooltipButton : GFFTooltipButton
{

    [HideInInspector]
    public Building building;
}
