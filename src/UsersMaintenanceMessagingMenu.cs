/*
 * Holds Inspector references for a messaging menu's texts, toggle, type dropdown and send button,
 * and hooks the send button to its listener when the menu starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UsersMaintenanceMessagingMenu : MonoBehaviour
{
    #region Public fields

    public Text messageTitle;
    public Text messageSubtitle;
    public Text messageText;
    public Text magicWordText;
    public Toggle pushMessageToggle;
    public Dropdown messageTypeDropdown;
    public Button sendMessageButton;
	
    #endregion

    #region Unity methods
    
    private void Start()
    {
	    // Wired in Start, so it runs after every Awake.
	    sendMessageButton.onClick.AddListener(SendMessageButtonListener);
    }

    #endregion

    #region Private methods

    private void SendMessageButtonListener()
    {
    }

    #endregion
}
