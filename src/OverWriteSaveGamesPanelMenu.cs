/*
 * Holds references to four buttons and three text labels for a panel; the class declares no
 * behaviour of its own.
 */
using DifferentialCompression;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class OverWriteSaveGamesPanelMenu : MonoBehaviour
{
    public Button userInfoButton;
    public Button gameDataButton;
    public Button overWriteButton;
    public Button closeButton;
    public Text userInfoText;
    public Text gameDataText;
    public Text compressionModeText;
}
