// Stand-in for the Unity engine's Canvas and CanvasGroup (UnityEngine): the UI root and the group
// settings (alpha, raycast blocking, interactable) keep what is set on them; nothing is drawn.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera { get; set; }
		public bool overrideSorting { get; set; }
		public bool pixelPerfect { get; set; }
		public int sortingLayerID { get; set; }
		public int sortingOrder { get; set; }
	}

	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}
}
