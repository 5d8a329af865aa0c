/*
 * Holds the icon and text for one highlighted stat, which PreviewGladiatorWindow fills with the
 * best and worst stat.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighLightsStats : MonoBehaviour
{
	public Image statImage;
	public Text statDesc;
}
