/*
 * Composites banner layers into one shared RenderTexture. Each BlitData layer is scaled and offset
 * into a temporary texture. It is then drawn onto the shared target either through the swatch
 * shader or through the default UI material. The swatch shader gets the swatch texture, an
 * optional mask, and the two swatch indices encoded as the red and green of the material colour.
 * Setup must provide the swatch texture and shader before GenerateTexture is called. The returned
 * texture is the same object on every call, so later calls overwrite earlier results until Dispose
 * destroys it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class ClanBannerBlitter
{
	[Serializable]
	public class BlitData
	{
		public Texture2D texture;

		public Texture2D maskTexture;

		public byte swatch1;

		public byte swatch2;

		public bool useSwatches = true;

		public Vector2 scale = Vector2.one;

		public Vector2 offset = Vector2.zero;

		public BlitData()
		{
		}

		public BlitData(Texture2D _texture)
		{
			useSwatches = false;
			texture = _texture;
		}

		public BlitData(Texture2D _texture, Vector2 _scale, Vector2 _offset)
		{
			useSwatches = false;
			texture = _texture;
			scale = _scale;
			offset = _offset;
		}

		public BlitData(Texture2D _texture, byte _swatchIndex1, byte _swatchIndex2, Texture2D _mask = null, float _scaleX = 1f, float _scaleY = 1f, float _offsetX = 0f, float _offsetY = 0f)
		{
			useSwatches = true;
			texture = _texture;
			maskTexture = _mask;
			swatch1 = _swatchIndex1;
			swatch2 = _swatchIndex2;
			scale = new Vector2(_scaleX, _scaleY);
			offset = new Vector2(_offsetX, _offsetY);
		}
	}

	private static Texture2D swatchesTex;

	private static Shader blitShader;

	private static RenderTexture rt;

	private static int swatchCount = 1;

	public static Texture2D SwatchTexture
	{
		get
		{
			return swatchesTex;
		}
		set
		{
			swatchesTex = value;
			// The swatch count is the swatch texture's height, or 1 when there is none, so
			// ConvertSwatchIndex never divides by zero through this value.
			swatchCount = ((!(swatchesTex != null)) ? 1 : swatchesTex.height);
		}
	}

	public static Shader Shader
	{
		get
		{
			return blitShader;
		}
		set
		{
			blitShader = value;
		}
	}

	public static RenderTexture LastRender => rt;

	public static void Setup(Texture2D _swatchesTex, Shader _shader)
	{
		SwatchTexture = _swatchesTex;
		Shader = _shader;
	}

	public static RenderTexture GenerateTexture(BlitData[] data, int resolution = 256)
	{
		// The first call creates the target. Later calls resize it when the resolution changes,
		// then clear it with a single transparent pixel so the previous banner does not show under
		// the new layers.
		if (rt == null)
		{
			rt = new RenderTexture(resolution, resolution, 24, RenderTextureFormat.ARGB32);
		}
		else
		{
			if (rt.width != resolution)
			{
				rt.Release();
				rt.width = resolution;
				rt.height = resolution;
			}
			Texture2D texture2D = new Texture2D(1, 1, TextureFormat.Alpha8, mipChain: false);
			texture2D.SetPixels(new Color[1]
			{
				new Color32(0, 0, 0, 0)
			});
			texture2D.Apply();
			Graphics.Blit(texture2D, rt);
			UnityEngine.Object.Destroy(texture2D);
		}
		int layerCount = data.Length;
		RenderTexture renderTexture = new RenderTexture(resolution, resolution, 24, RenderTextureFormat.ARGB32);
		Material swatchMaterial = new Material(blitShader);
		Material plainMaterial = new Material(Graphic.defaultGraphicMaterial.shader);
		Vector4 clipRect = new Vector4(0f, 0f, 1f, 1f);
		swatchMaterial.SetTexture("_Swatch", swatchesTex);
		swatchMaterial.SetVector("_ClipRect", clipRect);
		plainMaterial.SetVector("_ClipRect", clipRect);
		for (int i = 0; i < layerCount; i++)
		{
			// A layer scale of 2 gives a UV scale of 0.5 and, with zero offset, a UV offset of
			// 0.25. The middle half of the source is sampled, so the layer appears doubled and
			// centred.
			Vector2 uvScale = new Vector2(1f / data[i].scale.x, 1f / data[i].scale.y);
			Vector2 uvOffset = new Vector2((0f - data[i].offset.x) * uvScale.x / 2f - (uvScale.x - 1f) / 2f, (0f - data[i].offset.y) * uvScale.y / 2f - (uvScale.y - 1f) / 2f);
			Graphics.Blit(data[i].texture, renderTexture, uvScale, uvOffset);
			if (data[i].useSwatches)
			{
				swatchMaterial.color = new Color32(ConvertSwatchIndex(data[i].swatch1, swatchCount), ConvertSwatchIndex(data[i].swatch2, swatchCount), 255, 255);
				swatchMaterial.SetTexture("_MaskTex", data[i].maskTexture);
				// Layers are drawn in array order, so later entries end up on top.
				Graphics.Blit(renderTexture, rt, swatchMaterial);
			}
			else
			{
				Graphics.Blit(renderTexture, rt, plainMaterial);
			}
		}
		// The materials and temporary texture are created and destroyed on every call; only rt
		// outlives it.
		UnityEngine.Object.Destroy(swatchMaterial);
		UnityEngine.Object.Destroy(plainMaterial);
		UnityEngine.Object.Destroy(renderTexture);
		rt.name = "ClanBanner";
		return rt;
	}

	public static void Dispose()
	{
		if (rt != null)
		{
			UnityEngine.Object.Destroy(rt);
		}
		swatchesTex = null;
		rt = null;
		swatchCount = 1;
	}

	/// <summary>
	/// Uses the same formula as ClanBanner.ConvertSwatchIndex; a swatch of 0 always maps to 255.
	/// </summary>
	public static byte ConvertSwatchIndex(byte swatch, int count)
	{
		return (byte)Mathf.Clamp(255f - (float)(int)swatch * (255f / (float)count), 0f, 255f);
	}
}
