/*
 * Inspector-driven banner rendering test. Test sets up ClanBannerBlitter with the swatch and
 * shader, then renders testData into target, passing 256. Link shows the blitter's LastRender on a
 * second image, and Dispose releases the blitter.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestBannerBlit : MonoBehaviour
{
    [SerializeField] private Shader shader;
    [SerializeField] private Texture2D swatch;
    [SerializeField] private RawImage target;
    [SerializeField] private RawImage linkedImage;

    [SerializeField] private ClanBannerBlitter.BlitData[] testData;

    public void Test()
    {
        ClanBannerBlitter.Setup (swatch, shader);
        target.texture = ClanBannerBlitter.GenerateTexture (testData, 256);
    }

    public void Dispose()
    {
        ClanBannerBlitter.Dispose ();
    }

    public void Link()
    {
        linkedImage.texture = ClanBannerBlitter.LastRender;
    }
}
