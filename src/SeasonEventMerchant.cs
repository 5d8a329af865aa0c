/*
 * Empty Building subclass; all behaviour comes from Building itself.
 */
using UnityEngine;
using RalroRex.PolyWorld;

public class SeasonEventMerchant : Building
{
}
