// Stand-in for the Unity engine's immediate drawing (UnityEngine): Graphics (Blit copies nothing),
// GL and Gizmos draw nothing; the settings set on them are kept.
using UnityEngine.Rendering;
namespace UnityEngine
{
	public sealed class Graphics
	{
		public static GraphicsTier activeTier { get; set; } = GraphicsTier.Tier3;

		/// <summary>
		/// Unity's Blit draws source into dest (through the material's shader pass when one is
		/// given); in this stub dest keeps whatever it held.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest)
		{
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
		{
		}

		public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset)
		{
		}
	}

	public sealed class GL
	{
		public const int QUADS = 7;

		public static void PushMatrix()
		{
		}

		public static void PopMatrix()
		{
		}

		public static void LoadOrtho()
		{
		}

		public static void Begin(int mode)
		{
		}

		public static void End()
		{
		}

		public static void TexCoord2(float x, float y)
		{
		}

		public static void Vertex3(float x, float y, float z)
		{
		}
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}
}
