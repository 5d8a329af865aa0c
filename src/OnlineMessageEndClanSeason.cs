/*
 * Serializable record of two integers, position and positionInClan.
 */
using System;

[Serializable]
public class OnlineMessageEndClanSeason
{
    public int position;
    public int positionInClan;
}
