/*
 * Answers Unity's late-binding sprite atlas requests for the "Atlas Main" tag by loading one of
 * two Resources atlases. The variant is picked when the device cannot use ASTC 6x6 textures. After
 * serving the first matching request it detaches and removes itself.
 */
using UnityEngine;

using UnityEngine.U2D;

public class AtlasLoader : MonoBehaviour
{
    private static readonly string MAIN_ATLAS_PATH = "Atlas Main";

    private static readonly string MAIN_ATLAS_VARIANT_PATH = "Atlas Main LowEnd Devices";

    private void Awake()
    {
        SpriteAtlasManager.atlasRequested += RequestAtlas;
    }

    private void OnDisable()
    {
        SpriteAtlasManager.atlasRequested -= RequestAtlas;
    }

    private void RequestAtlas(string tag, System.Action<SpriteAtlas> callback)
    {
        if (tag.Equals("Atlas Main"))
        {
            var pathToUse = string.Empty;
            var astcSupported = SystemInfo.SupportsTextureFormat(TextureFormat.ASTC_RGBA_6x6);
            if (astcSupported)
            {
                pathToUse = MAIN_ATLAS_PATH;
            }
            else
            {
                pathToUse = MAIN_ATLAS_VARIANT_PATH;
            }
            callback.Invoke(Resources.Load<SpriteAtlas>(pathToUse));

            // Unsubscribing before Destroy means the later OnDisable removal finds nothing left to
            // remove.
            SpriteAtlasManager.atlasRequested -= RequestAtlas;
            Destroy(gameObject);
        }
    }
}
