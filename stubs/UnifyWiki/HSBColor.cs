// Stand-in for the public HSBColor script (HSBColor): a colour as hue, saturation and brightness (all 0..1) with the
// real HSB <-> RGB conversion.
using System;
using UnityEngine;

[Serializable]
public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(Color col)
	{
		float max = Math.Max(col.r, Math.Max(col.g, col.b));
		float min = Math.Min(col.r, Math.Min(col.g, col.b));
		float delta = max - min;
		float hue = 0f;
		if (delta > 0f)
		{
			if (max == col.r)
			{
				hue = (col.g - col.b) / delta;
				if (hue < 0f)
				{
					hue += 6f;
				}
			}
			else if (max == col.g)
			{
				hue = (col.b - col.r) / delta + 2f;
			}
			else
			{
				hue = (col.r - col.g) / delta + 4f;
			}
			hue /= 6f;
		}
		h = hue;
		s = max > 0f ? delta / max : 0f;
		b = max;
		a = col.a;
	}

	public Color ToColor()
	{
		float brightness = Clamp01(b);
		float saturation = Clamp01(s);
		if (saturation <= 0f)
		{
			return new Color(brightness, brightness, brightness, a);
		}
		float hue = h % 1f;
		if (hue < 0f)
		{
			hue += 1f;
		}
		float sector = hue * 6f;
		int i = (int)Math.Floor(sector);
		float f = sector - i;
		float p = brightness * (1f - saturation);
		float q = brightness * (1f - saturation * f);
		float t = brightness * (1f - saturation * (1f - f));
		switch (i % 6)
		{
			case 0:
				return new Color(brightness, t, p, a);
			case 1:
				return new Color(q, brightness, p, a);
			case 2:
				return new Color(p, brightness, t, a);
			case 3:
				return new Color(p, q, brightness, a);
			case 4:
				return new Color(t, p, brightness, a);
			default:
				return new Color(brightness, p, q, a);
		}
	}

	static float Clamp01(float v)
	{
		return v < 0f ? 0f : (v > 1f ? 1f : v);
	}
}
