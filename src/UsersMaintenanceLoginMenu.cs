/*
 * Holds Inspector references for a login menu: player, magic-word and delete-id inputs, buttons to
 * connect to live or preview, delete users, pick and push user files, plus info texts. It declares
 * only these fields and no behaviour.
 */
using GeneraUtils;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using GameSparks.Api.Responses;

/// <summary>
/// Script for Login menu.
/// </summary>
public class UsersMaintenanceLoginMenu : MonoBehaviour
{
	#region Public fields

	public InputField playerIDInput;
	public InputField magicWordInput;
	public InputField userIdToDeleteInput;

	public Button connectLive;
	public Button connectPreview;
	public Button loginAsCurrentDevice;
    public Button deleteUserFromLive;
    public Button deleteUserFromPreview;
	public Button pickUserFilesButtonLive;
	public Button pickUserFilesButtonDebug;
	/// <summary>
	/// Source and target ids pair with the pick and push buttons.
	/// </summary>
	public InputField sourcePlayerID;
	public Button pushUserFilesButtonLive;
	public Button pushUserFilesButtonDebug;
	public InputField targetPlayerID;
	public Button userInfoButton;
	public Button gameDataButton;
	public Text sourceUserLocalDataText;
	public Text sourceGameDataText;
	#endregion
}
