// Stand-in for the Unity engine's Physics (UnityEngine): scene queries. There is no physics world in this stand-in
// (nothing moves or collides); a cast finds the nearest of the scene's box colliders (a BoxCollider: a box of its size
// about its object, turned and scaled with it) on the mask's layers, a sphere cast as a ray against the box grown by
// the radius. Settings keep their values.
namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		public const int IgnoreRaycastLayer = 4;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return SphereCast(ray, 0f, out hitInfo, maxDistance, layerMask);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			float nearest = maxDistance;
			bool found = false;
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
			{
				GameObject owner = box.gameObject;
				if (!box.enabled || !owner.activeInHierarchy || (layerMask & (1 << owner.layer)) == 0)
				{
					continue;
				}
				// In the box's own space a world unit along the ray is the step from origin to origin + direction.
				Transform t = box.transform;
				Vector3 origin = t.InverseTransformPoint(ray.origin);
				Vector3 step = t.InverseTransformPoint(ray.origin + ray.direction) - origin;
				Vector3 scale = t.lossyScale;
				float[] o = { origin.x, origin.y, origin.z }, d = { step.x, step.y, step.z };
				float[] half = { box.size.x / 2f + radius / Mathf.Abs(scale.x), box.size.y / 2f + radius / Mathf.Abs(scale.y), box.size.z / 2f + radius / Mathf.Abs(scale.z) };
				float enter = 0f, exit = nearest;
				for (int i = 0; i < 3 && enter <= exit; i++)
				{
					if (Mathf.Abs(d[i]) < 1e-6f)
					{
						if (Mathf.Abs(o[i]) > half[i])
						{
							exit = -1f;
						}
						continue;
					}
					float a = (-half[i] - o[i]) / d[i], b = (half[i] - o[i]) / d[i];
					enter = Mathf.Max(enter, Mathf.Min(a, b));
					exit = Mathf.Min(exit, Mathf.Max(a, b));
				}
				if (enter <= exit)
				{
					nearest = enter;
					found = true;
					hitInfo.point = ray.origin + ray.direction * enter;
					hitInfo.transform = t;
				}
			}
			return found;
		}
	}
}
