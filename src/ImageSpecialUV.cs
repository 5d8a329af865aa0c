using UnityEngine.UI;

/// <summary>
/// Image whose material samples its own textures (e.g. an event poster set as "_ColorTex").
/// </summary>
public class ImageSpecialUV : Image
{
}
