using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single icon cell in the clan icon list.
/// </summary>
public class UIClanIconItem : MonoBehaviour
{
    [SerializeField]
    private Image icon;

    /// <summary>
    /// Set the sprite for an item of the clan icons list.
    /// </summary>
    public void SetSprite(Sprite sprite)
    {
        icon.sprite = sprite;
    }
}
