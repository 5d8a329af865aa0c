// Stand-in for the Unity engine's navigation (UnityEngine.AI): there is no baked navmesh, so every point
// samples as walkable where it is and the triangulation is empty; an agent given a destination is placed
// there at once (the game waits on arrival); obstacles keep their shape settings.
namespace UnityEngine.AI
{
	public static class NavMesh
	{
		public const int AllAreas = -1;

		/// Any point is on the (absent) navmesh: the hit is the point itself.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit(sourcePosition);
			return true;
		}

		public static NavMeshTriangulation CalculateTriangulation()
		{
			return new NavMeshTriangulation(new Vector3[0], new int[0]);
		}
	}

	public struct NavMeshHit
	{
		internal NavMeshHit(Vector3 position)
		{
			this.position = position;
		}

		public Vector3 position { get; set; }
	}

	public struct NavMeshTriangulation
	{
		internal NavMeshTriangulation(Vector3[] vertices, int[] indices)
		{
			this.vertices = vertices;
			this.indices = indices;
		}

		public Vector3[] vertices { get; set; }
		public int[] indices { get; set; }
	}

	public sealed class NavMeshAgent : Behaviour
	{
		private Vector3 m_destination;

		/// Setting it moves the agent straight there (arrival at once).
		public Vector3 destination
		{
			get { return m_destination; }
			set
			{
				m_destination = value;
				transform.position = value;
			}
		}

		public void ResetPath()
		{
			m_destination = transform.position;
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			m_destination = newPosition;
			return true;
		}
	}

	public sealed class NavMeshObstacle : Behaviour
	{
		public bool carving { get; set; }
		public NavMeshObstacleShape shape { get; set; } = NavMeshObstacleShape.Capsule;
		public float radius { get; set; } = 0.5f;
		public Vector3 size { get; set; } = Vector3.one;
	}

	public enum NavMeshObstacleShape
	{
		Capsule = 0,
		Box = 1
	}
}
