/*
 * Writes the game, compatibility and clan-wars versions into this object's Text on Start, for
 * example "1.2#5.3" from "1.2", 5 and 3.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoVersionNumberSetter : MonoBehaviour
{
    void Start()
    {
        Text text = GetComponent<Text>();
        if (text != null)
        {
            text.text = string.Format("{0}#{1}.{2}", GameFSM.Instance.gameVersion, GameFSM.Instance.compatibilityVersion, GameFSM.Instance.clanWarsCompatVersion);
        }
    }
}
