/*
 * Builds a row of clickable image buttons by cloning a template once per texture, and relays each
 * clone's click to listeners as an index event. Clones become siblings of the template under one
 * parent, which SetColor walks to tint every active child Image, and DestroyTemplates later
 * removes them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClanFlagEditorSelectWindowPatterLogoSelector : MonoBehaviour
{
    public delegate void OnPatternLogoChanged(int _index);
    public event OnPatternLogoChanged OnPatterLogoChanged;

    public ClanFlagEditorWindowPatterLogo template;

    private Texture2D patternLogoSelected;

    /// <summary>
    /// Holds every clone made by Initialize, so DestroyTemplates removes those clones and leaves
    /// the template itself in place.
    /// </summary>
    private List<GameObject> garbage = new List<GameObject>();

    public void Initialize(Texture2D[] _images)
    {
        for (int _i = 0; _i < _images.Length; _i++)
        {
            // The template is activated before Instantiate so each clone starts active, then
            // deactivated again so the template stays hidden and is skipped by SetColor.
            template.gameObject.SetActive(true);
            ClanFlagEditorWindowPatterLogo _obj = Instantiate(template);
            // SetParent keeps the world transform by default, so the local scale is reset to 1
            // afterwards.
            _obj.transform.SetParent(template.transform.parent);
            _obj.transform.localScale = new Vector3(1, 1, 1);
            _obj.Initialize(this, _images[_i], _i);
            garbage.Add(_obj.gameObject);

            template.gameObject.SetActive(false);
        }
    }

    public void OnPatternLogoChange(int _index)
    {
        if (OnPatterLogoChanged != null)
        {
            OnPatterLogoChanged(_index);
        }
    }

    public void SetColor(Color color)
    {
        var parent = template.transform.parent;

        for (int i = 0; i < parent.childCount; i++)
        {
            var child = parent.GetChild(i).gameObject;

            if (child.activeSelf)
            {
                var img = child.GetComponent<UnityEngine.UI.Image>();

                if (img != null)
                    img.color = color;
            }
        }
    }

    public void DestroyTemplates()
    {
        for (int _i = 0; _i < garbage.Count; _i++)
        {
            Destroy(garbage[_i]);
        }
    }
}
