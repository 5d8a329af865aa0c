// Stand-in for the Unity engine's Mesh (UnityEngine): the geometry as plain data (vertices, triangles,
// uv, colors, normals, tangents, skinning), with bounds recalculation and mesh combining done for real.
using System.Collections.Generic;
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		private Vector3[] m_vertices = new Vector3[0];
		private List<int[]> m_subMeshes = new List<int[]> { new int[0] };

		public Mesh()
		{
		}

		internal Mesh(Mesh source)
		{
			name = source.name;
			m_vertices = (Vector3[])source.m_vertices.Clone();
			m_subMeshes = new List<int[]>();
			foreach (int[] sub in source.m_subMeshes)
			{
				m_subMeshes.Add((int[])sub.Clone());
			}
			uv = (Vector2[])source.uv.Clone();
			uv2 = (Vector2[])source.uv2.Clone();
			colors = (Color[])source.colors.Clone();
			normals = (Vector3[])source.normals.Clone();
			tangents = (Vector4[])source.tangents.Clone();
			boneWeights = (BoneWeight[])source.boneWeights.Clone();
			bindposes = (Matrix4x4[])source.bindposes.Clone();
			bounds = source.bounds;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set { m_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public int vertexCount => m_vertices.Length;

		/// All sub-meshes' triangles one after the other; setting it makes one sub-mesh.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] sub in m_subMeshes)
				{
					all.AddRange(sub);
				}
				return all.ToArray();
			}
			// Unity refuses triangle indices at or beyond vertexCount and logs an error; this stub
			// stores any indices unchecked.
			set
			{
				m_subMeshes = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] };
			}
		}

		public int subMeshCount
		{
			get { return m_subMeshes.Count; }
			set
			{
				while (m_subMeshes.Count < value)
				{
					m_subMeshes.Add(new int[0]);
				}
				if (m_subMeshes.Count > value)
				{
					m_subMeshes.RemoveRange(value, m_subMeshes.Count - value);
				}
			}
		}

		/// <summary>
		/// Unity's mesh array properties hand out and take copies, but these keep the array itself,
		/// so writing into a returned array changes the mesh here.
		/// </summary>
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
		public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
		public Bounds bounds { get; set; }

		public int[] GetTriangles(int submesh)
		{
			return (int[])m_subMeshes[submesh].Clone();
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			// Unity logs an error for a submesh index at or beyond subMeshCount; this stub grows
			// subMeshCount to fit instead.
			if (submesh >= m_subMeshes.Count)
			{
				subMeshCount = submesh + 1;
			}
			m_subMeshes[submesh] = triangles != null ? (int[])triangles.Clone() : new int[0];
		}

		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_subMeshes = new List<int[]> { new int[0] };
			uv = new Vector2[0];
			uv2 = new Vector2[0];
			colors = new Color[0];
			normals = new Vector3[0];
			tangents = new Vector4[0];
			boneWeights = new BoneWeight[0];
			bindposes = new Matrix4x4[0];
			bounds = default(Bounds);
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0)
			{
				bounds = default(Bounds);
				return;
			}
			Vector3 min = m_vertices[0];
			Vector3 max = m_vertices[0];
			foreach (Vector3 v in m_vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		/// Nothing is uploaded: the data stays readable.
		public void UploadMeshData(bool markNoLongerReadable)
		{
		}

		/// Appends every instance's vertices (moved by its matrix when useMatrices), uv and colors
		/// (when every part has them) and triangles, into one sub-mesh or one per instance.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> verts = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Color> cols = new List<Color>();
			List<int[]> subs = new List<int[]>();
			List<int> merged = new List<int>();
			bool allUv = true;
			bool allColors = true;
			foreach (CombineInstance part in combine)
			{
				Mesh m = part.mesh;
				if (m == null)
				{
					continue;
				}
				int offset = verts.Count;
				foreach (Vector3 v in m.m_vertices)
				{
					verts.Add(useMatrices ? part.transform.MultiplyPoint(v) : v);
				}
				allUv &= m.uv.Length == m.m_vertices.Length;
				allColors &= m.colors.Length == m.m_vertices.Length;
				if (allUv)
				{
					uvs.AddRange(m.uv);
				}
				if (allColors)
				{
					cols.AddRange(m.colors);
				}
				int[] source = part.subMeshIndex < m.m_subMeshes.Count ? m.m_subMeshes[part.subMeshIndex] : new int[0];
				int[] shifted = new int[source.Length];
				for (int i = 0; i < source.Length; i++)
				{
					shifted[i] = source[i] + offset;
				}
				if (mergeSubMeshes)
				{
					merged.AddRange(shifted);
				}
				else
				{
					subs.Add(shifted);
				}
			}
			// Clear drops normals, tangents, uv2 and the skinning arrays, so the combined mesh has
			// none of them, whereas Unity's CombineMeshes carries normals and tangents into the
			// result.
			Clear();
			m_vertices = verts.ToArray();
			m_subMeshes = mergeSubMeshes || subs.Count == 0 ? new List<int[]> { merged.ToArray() } : subs;
			if (allUv)
			{
				uv = uvs.ToArray();
			}
			if (allColors)
			{
				colors = cols.ToArray();
			}
			RecalculateBounds();
		}
	}
}
