/*
 * Gives the general dialog an extra text field for the boss's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossDialog : Dialog 
{
    public Text bossName;
}
