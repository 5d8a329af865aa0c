// Stand-in for the iOS Haptic Feedback plug-in (iOSHapticFeedback): a component the game looks up; there is no haptic
// engine here.
using UnityEngine;

public class iOSHapticFeedback : MonoBehaviour
{
}
