/*
 * Image subclass that adds a second UV set (uv1) to its quad, pointing at one cell of a grid atlas
 * selected by mask. The normal UVs stay as the base Image sets them. Changing MaskIndex marks the
 * vertices dirty, so OnPopulateMesh rebuilds the UVs for the new cell.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBannerImage : Image
{
    [SerializeField] private GridAtlasPosition mask;
    [SerializeField] private bool isChildObject;

    /// <summary>
    /// The setter compares before assigning, so setting the same index does not trigger a mesh
    /// rebuild.
    /// </summary>
    public int MaskIndex
    {
        get
        {
            return mask.index;
        }
        set
        {
            if (value != mask.index)
            {
                SetVerticesDirty();
            }
            mask.index = value;
        }
    }

    /// <summary>
    /// Lets the base Image build its mesh first, then overwrites only uv1 on a simple six-vertex
    /// quad.
    /// </summary>
    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        base.OnPopulateMesh (toFill);
        Rect rect = new Rect(0f, 0f, 1f, 1f);

        // Case of separated parent
        if (isChildObject)
        {
            // For a child image, rect becomes its size and centre offset as fractions of the
            // parent. Example: a 50x50 child centred in a 100x100 parent gives width 0.5, x 0.25
            // and y -0.25, so only the middle of the cell is sampled.
            RectTransform parentRect = transform.parent.GetComponent<RectTransform>();

            rect.width = rectTransform.rect.width / parentRect.rect.width;
            rect.height = rectTransform.rect.height / parentRect.rect.height;

            rect.x = (1f - rect.width) / 2f + rectTransform.anchoredPosition.x / parentRect.rect.width;
            rect.y = -(1f - rect.height) / 2f - rectTransform.anchoredPosition.y / parentRect.rect.height;
        }
        System.Collections.Generic.List<UIVertex> streamverts = new System.Collections.Generic.List<UIVertex>();

        int line = Mathf.FloorToInt((float)this.mask.index * 1f / this.mask.m);
        int column = this.mask.index - line * this.mask.m;
        float uStride = 1f / this.mask.m;
        float vStride = 1f / this.mask.n;


        Rect uvRect = new Rect((column + rect.x) * uStride, 1f - (line + 1 + rect.y) * vStride,
            rect.width * uStride, rect.height * vStride);

        toFill.GetUIVertexStream(streamverts);
        // Only a plain quad of two triangles is rewritten, with corners in the order bottom-left,
        // top-left, top-right, top-right, bottom-right, bottom-left; any other vertex count keeps
        // the base mesh as it is.
        if (streamverts.Count == 6)
        {
            streamverts[0] = SetUV1(streamverts[0], new Vector2(uvRect.xMin, uvRect.yMin));
            streamverts[1] = SetUV1(streamverts[1], new Vector2(uvRect.xMin, uvRect.yMax));
            streamverts[2] = SetUV1(streamverts[2], new Vector2(uvRect.xMax, uvRect.yMax));
            streamverts[3] = SetUV1(streamverts[3], new Vector2(uvRect.xMax, uvRect.yMax));
            streamverts[4] = SetUV1(streamverts[4], new Vector2(uvRect.xMax, uvRect.yMin));
            streamverts[5] = SetUV1(streamverts[5], new Vector2(uvRect.xMin, uvRect.yMin));
            // Replaces the mesh with the edited list of vertices.
            toFill.Clear();
            toFill.AddUIVertexTriangleStream(streamverts);
        }
    }

    /// <summary>
    /// UIVertex is a struct, so the edited copy has to be returned and stored back into the list.
    /// </summary>
    private UIVertex SetUV1(UIVertex vert, Vector2 uv1)
    {
        vert.uv1 = uv1;
        return vert;
    }
}
