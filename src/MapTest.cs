/*
 * Draws a square CITY button in the bottom-right corner, one tenth of the screen width on each
 * side, which sends the game to the city scene.
 */
using UnityEngine;

public class MapTest : MonoBehaviour {

	private void OnGUI()
    {
        int defFontSize = GUI.skin.button.fontSize;
        // Font size scales with screen width. At 800 px wide it is 22, and at 1600 px it is 44.
        // The shared skin value is restored after drawing.
        GUI.skin.button.fontSize = Mathf.RoundToInt(22f * Screen.width / 800.0f);

        float screenQuotient = 0.1f;
        Rect rectBut = new Rect(Screen.width * (1 - screenQuotient), Screen.height - Screen.width * screenQuotient, Screen.width * screenQuotient, Screen.width * screenQuotient);

        if (GUI.Button(rectBut, "CITY"))
            GameFSM.Instance.GoToCityScene(null, null);

        GUI.skin.button.fontSize = defFontSize;
    }

}
