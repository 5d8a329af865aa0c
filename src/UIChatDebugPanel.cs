/*
 * Debug panel with two buttons. One sends an orb request using the amount chosen in a dropdown.
 * The other removes the current member's orb request, first from the local chat list and then on
 * the server.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChatDebugPanel : MonoBehaviour
{
    [SerializeField] private Dropdown orbColorDropdown;
    [SerializeField] private Dropdown orbAmountDropdown;

    public void OnRequestOrbs()
    {
        if (Clan.Current != null)
        {
            string teamId = Clan.Current.teamId;
            // The dropdown's selected index is cast straight to the enum, so option order must
            // match OrbManager.OrbColor.
            OrbManager.OrbColor orbColor = (OrbManager.OrbColor)orbColorDropdown.value;

            // The amount is read from the dropdown's caption text, not its index.
            int amount = 20;
            int.TryParse(orbAmountDropdown.captionText.text, out amount);
            GFFOnlineManager.Instance.RequestOrbs (teamId, string.Empty, amount, null);
        }
    }

    /// <summary>
    /// Finds only the first orb request posted by the current member, deletes it from the chat
    /// view, then asks the server to delete it by id. If no request is found, the literal string
    /// "null" is sent as the id.
    /// </summary>
    public void OnDeleteOrbRequest()
    {
        UIClanChat chatManager = GetComponentInParent<UIClanChat> ();

        if (Clan.Current != null && Clan.CurrentMember != null && chatManager != null)
        {
            string teamId = Clan.Current.teamId;
            string messageId = "null";
            string playerId = Clan.CurrentMember.id;

            System.Collections.Generic.List<ClanMessage> messages = chatManager.ScrollerMessages;
            for (int i = 0; i < messages.Count; i++)
            {
                if (messages [i].Type == ClanMessage.MessageType.OrbRequest &&
                    messages [i].PlayerId == playerId)
                {
                    messageId = messages [i].MessageId;
                    chatManager.DeleteMessageWithId (messageId);
                    break;
                }
            }

            GFFOnlineManager.Instance.DeleteOrbRequest (teamId, messageId, null);
        }
    }
}
