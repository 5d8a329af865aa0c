// Stand-in for the Unity engine's lighting (UnityEngine): Light, Projector and ReflectionProbe
// components and the RenderSettings of the scene keep what is set on them and light nothing.
using UnityEngine.Rendering;
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float colorTemperature { get; set; } = 6570f;
		public LightShadows shadows { get; set; } = LightShadows.None;
	}

	public enum LightShadows
	{
		None = 0,
		Hard = 1,
		Soft = 2
	}

	public enum ShadowProjection
	{
		CloseFit = 0,
		StableFit = 1
	}

	public sealed class Projector : Behaviour
	{
		public Material material { get; set; }
		public float orthographicSize { get; set; } = 10f;
	}

	public sealed class ReflectionProbe : Behaviour
	{
	}

	public sealed class RenderSettings : Object
	{
		public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
		public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
		public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f, 1f);
		public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);
		public static DefaultReflectionMode defaultReflectionMode { get; set; } = DefaultReflectionMode.Skybox;
		public static Cubemap customReflection { get; set; }
		public static Material skybox { get; set; }
	}
}
