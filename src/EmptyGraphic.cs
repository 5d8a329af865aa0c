/*
 * A Graphic that draws nothing and clears whatever mesh it is given.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmptyGraphic : Graphic 
{
    [System.Obsolete]
    protected override void OnPopulateMesh(Mesh m)
    {
        m.Clear();
    }
}
