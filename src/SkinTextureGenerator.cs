/*
 * Bakes a colored skin texture on the GPU. A private copy of a material receives the diffuse, mask
 * and tattoo textures along with the config's colors and HSL values. Four shader passes then
 * alternate between a temporary texture and the output, and the result goes into the config's
 * skinTexture. Awake must run before any bake, because it creates the material copy.
 */
using UnityEngine;

public class SkinTextureGenerator : MonoBehaviour
{
    public Material rtMaterial;
    public Material rtMaterialAndroid;
    private Material instantiateRTMaterial;

    private void Awake()
    {
        // Copying the asset keeps the per-bake SetTexture and SetColor changes off the shared
        // material; every bake uses this copy.
        instantiateRTMaterial = new Material(rtMaterialAndroid);
    }

    public void GetSkinTexture(Texture _originalDifuse, Texture _mask, Texture _tatoos, ref SkinManager.SkinConfig _skinConfig)
    {
        CreateTexture(_originalDifuse, _mask, _tatoos, ref _skinConfig);
    }

    private void CreateTexture(Texture _originalDifuse, Texture _mask, Texture _tatoos, ref SkinManager.SkinConfig _skinConfig)
    {
        RenderTexture output = null;
        // A source that is not a RenderTexture gets a new ARGB32 output of the same size with no
        // depth buffer, and nothing here releases it. A RenderTexture source is overwritten in
        // place.
        if (_originalDifuse.GetType() != typeof(RenderTexture))
        {
            RenderTextureFormat format = RenderTextureFormat.ARGB32;
            output = new RenderTexture(_originalDifuse.width, _originalDifuse.height, 0, format);
        }
        else
        {
            output = (RenderTexture)_originalDifuse;
        }
        output.name = string.Format("{0}_RT", _originalDifuse.name);

        // When baking in place, the passes sample a copy of the source instead of the target.
        RenderTexture sourceCopy = null;
        if (output == _originalDifuse)
        {
            sourceCopy = RenderTexture.GetTemporary(output.width, output.height, 0, output.format);
            Graphics.Blit(_originalDifuse, sourceCopy);
            _originalDifuse = sourceCopy;
        }

        //SET MATERIAL VARIABLES
        instantiateRTMaterial.SetTexture("_MainTex", _originalDifuse);
        instantiateRTMaterial.SetTexture("_MaskTex", _mask);
        instantiateRTMaterial.SetTexture("_DetailTex", _tatoos);
        instantiateRTMaterial.SetInt("_DetailChannel", _skinConfig.detailIndex);

        instantiateRTMaterial.SetColor("_ColorMask1", _skinConfig.colorMask1);
        instantiateRTMaterial.SetColor("_ColorMask2", _skinConfig.colorMask2);
        instantiateRTMaterial.SetColor("_ColorMask3", _skinConfig.colorMask3);
        instantiateRTMaterial.SetColor("_ColorMask4", _skinConfig.colorMask4);
        instantiateRTMaterial.SetColor("_ColorMask5", _skinConfig.colorMask5);
        instantiateRTMaterial.SetColor("_DetailTexColor", _skinConfig.colorDetail);

        // Throws if SaveHSLConfig was never called on this config, since skinHSLConfig is then
        // null.
        SkinManager.SkinHSLConfig skinVariables = _skinConfig.skinHSLConfig;
        instantiateRTMaterial.SetFloat("_HueShiftSkin", skinVariables.skinHue);
        instantiateRTMaterial.SetFloat("_SatSkin", skinVariables.skinSaturation);
        instantiateRTMaterial.SetFloat("_LightSkin", skinVariables.skinLight);
        // Graphics.Blit binds each pass's source as _MainTex, so passes 1–3 can reach the
        // unmodified diffuse only through _OriginalTex.
        instantiateRTMaterial.SetTexture("_OriginalTex", _originalDifuse);

        RenderTexture tmpImage = RenderTexture.GetTemporary(_originalDifuse.width, _originalDifuse.height, 0, RenderTextureFormat.ARGB32);

        // Passes run 0→tmp, 1→output, 2→tmp, 3→output, leaving the final image in output; each
        // DiscardContents tells the GPU the old pixels of the target about to be overwritten
        // aren't needed.
        Graphics.Blit(_originalDifuse, tmpImage, instantiateRTMaterial, 0);

        output.DiscardContents();

        Graphics.Blit(tmpImage, output, instantiateRTMaterial, 1);

        tmpImage.DiscardContents();

        Graphics.Blit(output, tmpImage, instantiateRTMaterial, 2);

        output.DiscardContents();

        Graphics.Blit(tmpImage, output, instantiateRTMaterial, 3);

        tmpImage.DiscardContents();

        RenderTexture.ReleaseTemporary(tmpImage);
        if (sourceCopy != null)
        {
            RenderTexture.ReleaseTemporary(sourceCopy);
        }

        // Clearing these slots keeps the reused material from holding on to the textures between
        // bakes.
        instantiateRTMaterial.SetTexture("_MainTex", null);
        instantiateRTMaterial.SetTexture("_MaskTex", null);
        instantiateRTMaterial.SetTexture("_DetailTex", null);
        instantiateRTMaterial.SetTexture("_OriginalTex", null);

        _originalDifuse = null;
        _mask = null;
        _tatoos = null;

        _skinConfig.skinTexture = output;
    }
}
