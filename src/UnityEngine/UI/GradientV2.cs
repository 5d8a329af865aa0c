using System.Collections.Generic;

namespace UnityEngine.UI
{
	/// <summary>
	/// Vertical colour gradient over a UI graphic: vertex1 at the top edge, vertex2 at the bottom
	/// edge, blended by height and multiplied into each vertex colour.
	/// </summary>
	public class GradientV2 : BaseMeshEffect
	{
		public Color vertex1 = Color.white;
		public Color vertex2 = Color.black;

		public override void ModifyMesh(VertexHelper vh)
		{
			int count = vh.currentVertCount;
			if (count == 0)
				return;

			List<UIVertex> vertices = new List<UIVertex>(count);
			UIVertex vertex = new UIVertex();
			float bottom = float.MaxValue;
			float top = float.MinValue;

			for (int i = 0; i < count; i++)
			{
				vh.PopulateUIVertex(ref vertex, i);
				vertices.Add(vertex);
				bottom = Mathf.Min(bottom, vertex.position.y);
				top = Mathf.Max(top, vertex.position.y);
			}

			float height = top - bottom;

			for (int i = 0; i < count; i++)
			{
				vertex = vertices[i];
				// A flat mesh takes the top colour everywhere.
				float t = height > 0f ? (vertex.position.y - bottom) / height : 1f;
				vertex.color = (Color)vertex.color * Color.Lerp(vertex2, vertex1, t);
				vh.SetUIVertex(vertex, i);
			}
		}
	}
}
