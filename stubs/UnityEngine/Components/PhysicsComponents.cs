// Stand-in for the Unity engine's physics components (UnityEngine): Collider, BoxCollider, Rigidbody
// and Cloth keep what is set on them; nothing collides, falls or flutters.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
	}

	public class Cloth : Component
	{
		public bool enabled { get; set; } = true;
	}
}
