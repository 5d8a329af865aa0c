/*
 * Maps each orb color and size pair to its sprite, display color and an optional icon-pack texture
 * path. Each lookup goes through GetOrbIcon and falls back to null or white when the pair is
 * missing. Localized names are built from the enum names rather than from the table.
 */
using UnityEngine;
using System;

public class OrbsDefinition : ScriptableObject {

    public ColorSizePair[] orbIcons;

    public Sprite GetSprite(OrbManager.OrbColor _color, OrbManager.OrbSize _size)
    {
        ColorSizePair orbIcon = GetOrbIcon(_color,_size);
        if (orbIcon != null)
        {
            return orbIcon.sprite;
        }
        return null;
    }

    public Texture2D LoadPackTexture(OrbManager.OrbColor _color, OrbManager.OrbSize _size)
    {
        ColorSizePair orbIcon = GetOrbIcon(_color, _size);
        if (orbIcon != null)
        {
            return orbIcon.LoadResourcePackTexture();
        }
        return null;
    }

    /// <summary>
    /// The key is color, size and ORB joined by underscores, using the enum names as written.
    /// </summary>
    public string GetLocalizedName(OrbManager.OrbColor _color, OrbManager.OrbSize _size)
    {
        string color = _color.ToString();
        string size = _size.ToString();
        string text = "ORB";
        string key = string.Format("{0}_{1}_{2}", color, size, text);
        return RebornLocalization.Get(key);
    }

    public Color GetRgbColor(OrbManager.OrbColor _color, OrbManager.OrbSize _size)
    {
        ColorSizePair orbIcon = GetOrbIcon(_color, _size);
        if (orbIcon != null)
        {
            return orbIcon.rgbColor;
        }
        // White is the fallback when the pair has no entry.
        return Color.white;
    }

    private ColorSizePair GetOrbIcon(OrbManager.OrbColor _color, OrbManager.OrbSize _size)
    {
        ColorSizePair orbIcon = null;
        // Scans the whole array without stopping early, so if a pair appears twice, the last entry
        // wins.
        foreach (ColorSizePair sizePairIcon in orbIcons)
        {
            if (sizePairIcon.color == _color && sizePairIcon.size == _size)
            {
                orbIcon = sizePairIcon;
            }
        }
        return orbIcon;
    }

    [System.Serializable]
	public class ColorSizePair {
        public OrbManager.OrbColor color;
        public OrbManager.OrbSize size;
        public Sprite sprite;
        public Color rgbColor;

        public string pathToIconPackTexture;

        /// <summary>
        /// Loads from Resources at call time. It returns null when no path is set or no texture
        /// exists at that path.
        /// </summary>
        public Texture2D LoadResourcePackTexture()
        {
            if (string.IsNullOrEmpty(pathToIconPackTexture))
            {
                return null;
            }
            Texture2D resultTexture = Resources.Load<Texture2D>(pathToIconPackTexture);
            if (resultTexture==null)
            {
                return null;
            }
            return resultTexture;
        }
    }
}
