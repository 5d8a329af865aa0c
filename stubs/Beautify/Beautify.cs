// Stand-in for the Beautify image effect (BeautifyEffect.Beautify): a camera component that keeps its enabled state
// and draws nothing.
using UnityEngine;

namespace BeautifyEffect
{
	public class Beautify : MonoBehaviour
	{
	}
}
