// Stand-in for the Unity engine's CanvasScaler, GraphicRaycaster, Mask and RectMask2D (UnityEngine.UI): components
// that keep their settings and enabled state; nothing is scaled, hit or clipped here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}

	public class GraphicRaycaster : UIBehaviour
	{
	}

	[RequireComponent(typeof(RectTransform))]
	public class Mask : UIBehaviour
	{
	}

	[RequireComponent(typeof(RectTransform))]
	public class RectMask2D : UIBehaviour
	{
	}
}
