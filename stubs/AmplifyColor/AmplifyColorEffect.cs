// Stand-in for the Amplify Color image effect (AmplifyColorEffect): a camera component that keeps its enabled state
// and draws nothing.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
}
