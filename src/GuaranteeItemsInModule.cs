/*
 * Holds an icon image and a value text, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuaranteeItemsInModule : MonoBehaviour
{
    public Image icon;
    public Text value;
}
