// Stand-in for the Unity engine's BaseMeshEffect, Shadow and Outline (UnityEngine.UI): effects that may change a
// graphic's mesh through ModifyMesh; Shadow and Outline keep their colour and add nothing, as nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);

		public override void ModifyMesh(VertexHelper vh)
		{
		}
	}

	public class Outline : Shadow
	{
	}
}
