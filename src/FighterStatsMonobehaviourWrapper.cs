/*
 * Hosts a serialized FighterStats so a GameObject can carry one.
 */
using UnityEngine;

public class FighterStatsMonobehaviourWrapper : MonoBehaviour {

    public FighterStats fighterStats;

}
