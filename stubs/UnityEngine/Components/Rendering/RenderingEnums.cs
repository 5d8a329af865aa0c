// Stand-in for the Unity engine's rendering enums (UnityEngine.Rendering) that the game sets.
namespace UnityEngine.Rendering
{
	public enum AmbientMode
	{
		Skybox = 0,
		Trilight = 1,
		Flat = 3,
		Custom = 4
	}

	public enum DefaultReflectionMode
	{
		Skybox = 0,
		Custom = 1
	}

	public enum GraphicsTier
	{
		Tier1 = 0,
		Tier2 = 1,
		Tier3 = 2
	}

	public enum LightProbeUsage
	{
		Off = 0,
		BlendProbes = 1,
		UseProxyVolume = 2,
		CustomProvided = 4
	}

	public enum ReflectionProbeUsage
	{
		Off = 0,
		BlendProbes = 1,
		BlendProbesAndSkybox = 2,
		Simple = 3
	}
}
