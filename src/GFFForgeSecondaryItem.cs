using UnityEngine;

/// <summary>
/// Component that reprsents a Forge Secondary item that can be selected.
/// </summary>
public class GFFForgeSecondaryItem : GFFForgeItemBase
{
    /// <summary>
    /// The selected game object.
    /// </summary>
    public GameObject selected;

    /// <summary>
    /// Reset properties.
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        // Clears the selection mark so a reused slot does not appear picked.
        selected.gameObject.SetActive(false);
    }  
}
