/*
 * Asset holding an editable array of fighter unlock entries.
 */
using UnityEngine;

public class UnlocksTableSO : ScriptableObject
{
    public FighterManager.UnlockInfo[] unlocks;
}
