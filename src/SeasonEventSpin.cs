/*
 * Empty Building subclass; all behaviour comes from Building itself.
 */
using UnityEngine;

public class SeasonEventSpin : Building
{
}
