/*
 * Multiplies each vertex color of this object's mesh by newColor once on Awake; white, which would
 * change nothing, skips the work.
 */
using UnityEngine;

public class TreeChangeColor : MonoBehaviour
{
    public Color newColor;

    void Awake()
    {
        if (newColor != Color.white)
        {
            Mesh m = GetComponent<MeshFilter>().mesh;
            Vector3[] verts = m.vertices;
            Color[] colors = m.colors;
            for (int i = 0; i < verts.Length; i++)
            {
                colors[i] *= newColor;
            }
            m.colors = colors;
        }
    }
}
