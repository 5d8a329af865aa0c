/*
 * Holds the UI references for one orb color's row of statue choices.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GFFSculptorRow : MonoBehaviour
{
	public Text rowTitleAndDesc;
	public Text rowCapacity;
	public Image arrow;
	public GFFSculptorStatueInfo statueTemplate;
	public List<GFFSculptorStatueInfo> instancedStatuesInfo = new List<GFFSculptorStatueInfo>();
}
