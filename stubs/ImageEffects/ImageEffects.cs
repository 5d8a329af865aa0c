// Stand-in for Unity's Standard Assets image effects (UnityStandardAssets.ImageEffects): camera components that keep
// their enabled state and draw nothing.
namespace UnityStandardAssets.ImageEffects
{
	public class Antialiasing : UnityEngine.MonoBehaviour
	{
	}

	public class Bloom : UnityEngine.MonoBehaviour
	{
	}

	public class BloomOptimized : UnityEngine.MonoBehaviour
	{
	}

	public class BlurOptimized : UnityEngine.MonoBehaviour
	{
	}

	public class ScreenSpaceAmbientOcclusion : UnityEngine.MonoBehaviour
	{
	}
}
