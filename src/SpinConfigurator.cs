/*
 * Asset holding the ordered list of spin rounds, indexed by round number.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SpinConfigurator", menuName = "ScriptableObjects/EventCarnival/SpinConfigurator", order = 1)]
public class SpinConfigurator : ScriptableObject
{
      public List<SpinRound> rounds;
}
