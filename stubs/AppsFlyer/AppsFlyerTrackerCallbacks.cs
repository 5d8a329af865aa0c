// Stand-in for the AppsFlyer SDK's callback receiver (AppsFlyerTrackerCallbacks): a component the game places in the
// scene; no attribution data ever arrives.
using UnityEngine;

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
}
