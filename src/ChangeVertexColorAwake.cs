using UnityEngine;


public class ChangeVertexColorAwake : MonoBehaviour
{	

	public Color color = Color.white;

	private void Awake()
	{
		// Cache the components, so we don't have to ask for them several times
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		// colors must hold one entry per vertex; a mesh with no vertex colours gives an empty
		// array, so it is replaced by one filled with white.
		Vector3[] vertices = mesh.vertices;
		Color[] colors = mesh.colors;
		if (colors.Length != vertices.Length)
		{
			colors = new Color[vertices.Length];
			for (int i = 0; i < colors.Length; i++)
				colors[i] = Color.white;
		}

		// Loop through the vertices
		for (int i = 0; i < vertices.Length; i++)
		{			
			colors[i] *= color;
		}

		// Apply the changes
		mesh.colors = colors;
		// Passing true makes the mesh data no longer readable from script after upload, so this
		// object's mesh cannot be read again.
		mesh.UploadMeshData(true);
	}
}
