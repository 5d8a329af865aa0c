/*
 * Represents one clickable image in the pattern or logo picker. Initialize shows the given texture
 * as a sprite and stores its index, and a click reports that index through the selector's event.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanFlagEditorWindowPatterLogo : MonoBehaviour
{
    private RebornButton button;
    private Image image;

    private ClanFlagEditorSelectWindowPatterLogoSelector manager;
    private Texture2D texture;

    private int index;

    public void Initialize(ClanFlagEditorSelectWindowPatterLogoSelector _manager, Texture2D _texture, int _index)
    {
        button = GetComponent<RebornButton>();
        image = GetComponent<Image>();
        button.OnClickEvent += Button_OnClickEvent;

        manager = _manager;
        texture = _texture;
        index = _index;

        // The sprite covers the whole texture and has a centred pivot.
        image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
    }

    private void Button_OnClickEvent(GameObject _source)
    {
        manager.OnPatternLogoChange(index);
    }
}
