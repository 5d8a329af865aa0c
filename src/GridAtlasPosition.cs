/*
 * Serializable cell index in an m-by-n grid atlas, 4 by 4 by default.
 */
using UnityEngine;

[System.Serializable]
public class GridAtlasPosition
{
    public int index;
    public int m = 4;
    public int n = 4;
}
