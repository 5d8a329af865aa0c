/*
 * Draws a clan banner, given as a ClanBanner or its string form, onto optional flag and icon
 * images, then sets up an optional level component. Sprites come from UIClan's static lookups.
 * Each colour packs three swatch indices, converted using the height of the material's "_Swatch"
 * texture, into the red, green and blue channels of a Color32.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649
public class UIClanBanner : MonoBehaviour
{

    #region Inspector variables

    [SerializeField]
    private UIBannerImage flagImage;
    [SerializeField]
    private UIBannerImage iconImage;
    [SerializeField]
    private ClanLevelComponent level;

    #endregion

    #region Private variables

    private ClanBanner bannerData;
    private int swatchCount = 1;

    #endregion

    #region Properties

    /// <summary>
    /// Reflects the banner data from the last RefreshContent call that set it.
    /// </summary>
    public string BannerBase64 { get { return bannerData.ToBase64(); } }

    #endregion

    #region Public methods

    public void RefreshContent(object payload, int _level = 0)
    {
        if (payload != null)
        {
            // The type check is exact, so any other payload type keeps the previous bannerData,
            // and the images are still redrawn from it.
            if (payload.GetType() == typeof(ClanBanner))
                bannerData = (ClanBanner)payload;
            else if (payload.GetType() == typeof(string))
                bannerData = new ClanBanner((string)payload);

            if (flagImage != null)
            {
                swatchCount = flagImage.material.GetTexture("_Swatch").height;
                flagImage.MaskIndex = bannerData.shape;
                flagImage.sprite = UIClan.GetBannerPattern(bannerData.pattern);
                // Red carries pattern swatch 1, green pattern swatch 2, blue the trim swatch, and
                // alpha is fixed at 255.
                flagImage.color = new Color32(ClanBanner.ConvertSwatchIndex(bannerData.patternSwatch1, swatchCount), ClanBanner.ConvertSwatchIndex(bannerData.patternSwatch2, swatchCount), ClanBanner.ConvertSwatchIndex(bannerData.trimSwatch, swatchCount), 255);
            }

            if (iconImage != null)
            {
                // The swatch count is read from the flag material, or from the icon material when
                // there is no flag image.
                swatchCount = (flagImage != null ? flagImage.material : iconImage.material).GetTexture("_Swatch").height;
                iconImage.MaskIndex = bannerData.shape;
                iconImage.sprite = UIClan.GetBannerIcon(bannerData.icon);
                iconImage.color = new Color32(ClanBanner.ConvertSwatchIndex(bannerData.iconSwatch1, swatchCount), ClanBanner.ConvertSwatchIndex(bannerData.iconSwatch2, swatchCount), ClanBanner.ConvertSwatchIndex(bannerData.trimSwatch, swatchCount), 255);
            }

            // When no level is passed, the component is configured with level 0.
            if (level != null)
                level.ConfigureComponent(_level);
        }
    }

    #endregion

    #region Level Up methods

    /// <summary>
    /// Updates the level display without touching the banner images.
    /// </summary>
    public void ConfigureXpBar(int _level, int _xp)
    {
        if (level != null)
            level.ConfigureComponent(_level, _xp);
    }

    #endregion

}
