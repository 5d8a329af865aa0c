using UnityEngine;

/// <summary>
/// Badge over the messages button, shown while there are online messages left to read.
/// </summary>
public class OnlineMessagesNotificationBadge : MonoBehaviour
{
}
