// Stand-in for the Unity engine's Camera (UnityEngine): keeps its settings and renders nothing; the
// world/viewport/screen conversions use a plain perspective projection from the camera's transform,
// fieldOfView, aspect and the screen (or target texture) size.
using System;
namespace UnityEngine
{
	/// <summary>
	/// Screen points and rays go through the viewport: pixels divide by pixelWidth and pixelHeight,
	/// then ViewportToWorldPoint sets depth z along the rotated camera axes.
	/// </summary>
	public sealed class Camera : Behaviour
	{
		public delegate void CameraCallback(Camera cam);

		/// Raised after a camera renders; the stand-in renders nothing, so it is never raised.
		public static CameraCallback onPostRender;

		private float m_aspect = -1f;

		/// The first enabled camera tagged "MainCamera" in the loaded scenes.
		public static Camera main
		{
			get
			{
				foreach (Camera cam in FindObjectsOfType<Camera>())
				{
					if (cam.enabled && cam.gameObject.CompareTag("MainCamera"))
					{
						return cam;
					}
				}
				return null;
			}
		}

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public bool allowHDR { get; set; } = true;
		public bool useOcclusionCulling { get; set; } = true;
		public RenderTexture targetTexture { get; set; }
		public RenderTexture activeTexture => targetTexture;
		/// <summary>
		/// Stays identity here and no conversion reads it, unlike Unity, where it follows
		/// fieldOfView, aspect and the clip planes.
		/// </summary>
		public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;

		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

		/// Width over height; follows the target size until set.
		public float aspect
		{
			get { return m_aspect > 0f ? m_aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { m_aspect = value; }
		}

		/// <summary>
		/// Draws nothing here, unlike Unity, which renders the camera's view at once.
		/// </summary>
		public void Render()
		{
		}

		private float HalfHeightAt(float distance)
		{
			return (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0) * distance;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
			float halfHeight = HalfHeightAt(z);
			return new Vector3(local.x / (halfHeight * aspect) * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeightAt(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfHeight * aspect, (position.y - 0.5f) * 2f * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(pixelWidth > 0 ? position.x / pixelWidth : 0f, pixelHeight > 0 ? position.y / pixelHeight : 0f, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1f));
			return new Ray(near, far - near);
		}
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}
}
