// Stand-in for the Unity engine's renderers (UnityEngine): Renderer, MeshRenderer, SkinnedMeshRenderer,
// SpriteRenderer, LineRenderer, TrailRenderer and MeshFilter keep what is set on them and draw nothing.
using UnityEngine.Rendering;
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] m_sharedMaterials = new Material[1];
		private Material[] m_instances;

		public bool enabled { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
		public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
		public Matrix4x4 localToWorldMatrix => transform.localToWorldMatrix;

		/// A box around the object's position, a unit in size (nothing is measured).
		public Bounds bounds => new Bounds(transform.position, Vector3.one);

		public Material[] sharedMaterials
		{
			get { return (Material[])m_sharedMaterials.Clone(); }
			set
			{
				m_sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
				m_instances = null;
			}
		}

		public Material sharedMaterial
		{
			get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
			set { sharedMaterials = new Material[] { value }; }
		}

		/// This renderer's own copies of its materials, made on first use (a blank one for an empty slot).
		public Material[] materials
		{
			get
			{
				if (m_instances == null || m_instances.Length != m_sharedMaterials.Length)
				{
					m_instances = new Material[m_sharedMaterials.Length];
					for (int i = 0; i < m_instances.Length; i++)
					{
						Material shared = m_sharedMaterials[i];
						m_instances[i] = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : Material.Blank(string.Empty);
					}
					m_sharedMaterials = (Material[])m_instances.Clone();
				}
				return (Material[])m_instances.Clone();
			}
			set
			{
				sharedMaterials = value;
				m_instances = (Material[])m_sharedMaterials.Clone();
			}
		}

		public Material material
		{
			get
			{
				Material[] all = materials;
				return all.Length > 0 ? all[0] : null;
			}
			set { materials = new Material[] { value }; }
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public bool updateWhenOffscreen { get; set; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public Vector2 size { get; set; } = Vector2.one;
	}

	public sealed class LineRenderer : Renderer
	{
		private Vector3[] m_positions = new Vector3[2];

		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;

		public void SetPosition(int index, Vector3 position)
		{
			m_positions[index] = position;
		}
	}

	public sealed class TrailRenderer : Renderer
	{
		public bool autodestruct { get; set; }

		public void Clear()
		{
		}
	}

	public class MeshFilter : Component
	{
		private Mesh m_sharedMesh;
		private bool m_ownsMesh;

		public Mesh sharedMesh
		{
			get { return m_sharedMesh; }
			set
			{
				m_sharedMesh = value;
				m_ownsMesh = false;
			}
		}

		/// This filter's own copy of its mesh, made on first use (an empty mesh when it has none).
		public Mesh mesh
		{
			get
			{
				if (!m_ownsMesh)
				{
					m_sharedMesh = m_sharedMesh != null ? new Mesh(m_sharedMesh) { name = m_sharedMesh.name + " Instance" } : new Mesh();
					m_ownsMesh = true;
				}
				return m_sharedMesh;
			}
			set
			{
				m_sharedMesh = value;
				m_ownsMesh = true;
			}
		}
	}
}
