/*
 * Stores a banner's nine layer and colour indices and converts them to and from a nine-byte Base64
 * string, one byte per field in a fixed order. Null or empty input marks the banner empty, and an
 * empty banner serialises back to an empty string.
 */
using System;
using UnityEngine;

[Serializable]
public class ClanBanner
{
	public int shape;

	public int pattern;

	public int icon;

	public int frame;

	public int patternSwatch1 = 1;

	public int patternSwatch2 = 2;

	public int trimSwatch = 12;

	public int iconSwatch1 = 3;

	public int iconSwatch2 = 13;

	public bool isEmpty;

	public ClanBanner()
	{
	}

	public ClanBanner(string base64Str)
	{
		Setup(base64Str);
	}

	public string ToBase64()
	{
		if (isEmpty)
		{
			return string.Empty;
		}
		// Each value is cast to a byte, so only its low eight bits survive, for example 300
		// becomes 44.
		return ByteTool.BytesToBase64(new byte[9]
		{
			(byte)shape,
			(byte)pattern,
			(byte)icon,
			(byte)frame,
			(byte)patternSwatch1,
			(byte)patternSwatch2,
			(byte)trimSwatch,
			(byte)iconSwatch1,
			(byte)iconSwatch2
		});
	}

	public void Setup(string base64Str)
	{
		if (string.IsNullOrEmpty(base64Str))
		{
			isEmpty = true;
			return;
		}
		byte[] array = ByteTool.Base64ToBytes(base64Str);
		// Decoded data shorter than nine bytes leaves every field, including isEmpty, unchanged.
		if (array.Length >= 9)
		{
			shape = array[0];
			pattern = array[1];
			icon = array[2];
			frame = array[3];
			patternSwatch1 = array[4];
			patternSwatch2 = array[5];
			trimSwatch = array[6];
			iconSwatch1 = array[7];
			iconSwatch2 = array[8];
			isEmpty = false;
		}
	}

	/// <summary>
	/// Maps index 0 to 255 and steps down evenly; with 16 swatches, index 3 gives 255 - 3 × 15.94 =
	/// 207.19, stored as 207.
	/// </summary>
	public static byte ConvertSwatchIndex(int swatchIndex, int swatchCount)
	{
		return (byte)Mathf.Clamp(255f - (float)swatchIndex * (255f / (float)swatchCount), 0f, 255f);
	}
}
