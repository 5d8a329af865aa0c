// Stand-in for the Unity engine's RaycastHit (UnityEngine): what a physics query hit. There is no physics
// world here, so queries return none and callers only see the default value.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Transform transform { get; set; }
	}
}
