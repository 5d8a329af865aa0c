/*
 * Shows how many keys the player can use for the button, as the remaining keys out of nine, capped
 * at three.
 */
using UnityEngine;
using UnityEngine.UI;


public class MultiChestsAvailableKeysForButtons : MonoBehaviour
{
    private const int TOTAL_KEYS_TO_OPEN = 9;
    public Text availableKeysText;

    public void Setup(int usedKeys)
    {
        // For example, 7 used keys leave 2 and show "x2", while 2 used keys leave 7, which shows
        // "x3".
        int availableKeys = TOTAL_KEYS_TO_OPEN - usedKeys;
        if (availableKeys > 3)
            availableKeys = 3;
        availableKeysText.text = string.Format("x{0}", availableKeys); 
    }
}
