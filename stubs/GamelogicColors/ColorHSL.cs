// Stand-in for Gamelogic Colors' ColorHSL (Gamelogic.Colors): a colour as hue, saturation and luminance (all 0..1), with
// the real HSL <-> RGB conversion. Hue offsets wrap round; saturation and luminance are clamped to 0..1.
using System;
using UnityEngine;

namespace Gamelogic.Colors
{
	public struct ColorHSL
	{
		readonly float h;
		readonly float s;
		readonly float l;
		readonly float a;

		public ColorHSL(float h, float s, float l, float a)
		{
			this.h = Wrap(h);
			this.s = Clamp01(s);
			this.l = Clamp01(l);
			this.a = a;
		}

		public ColorHSL(Color color)
		{
			float max = Math.Max(color.r, Math.Max(color.g, color.b));
			float min = Math.Min(color.r, Math.Min(color.g, color.b));
			float lum = (max + min) / 2f;
			float hue = 0f;
			float sat = 0f;
			float delta = max - min;
			if (delta > 0f)
			{
				sat = lum > 0.5f ? delta / (2f - max - min) : delta / (max + min);
				if (max == color.r)
				{
					hue = (color.g - color.b) / delta + (color.g < color.b ? 6f : 0f);
				}
				else if (max == color.g)
				{
					hue = (color.b - color.r) / delta + 2f;
				}
				else
				{
					hue = (color.r - color.g) / delta + 4f;
				}
				hue /= 6f;
			}
			h = Wrap(hue);
			s = Clamp01(sat);
			l = Clamp01(lum);
			a = color.a;
		}

		/// <summary>The colour in RGB.</summary>
		public Color Color
		{
			get
			{
				if (s <= 0f)
				{
					return new Color(l, l, l, a);
				}
				float q = l < 0.5f ? l * (1f + s) : l + s - l * s;
				float p = 2f * l - q;
				return new Color(HueToRgb(p, q, h + 1f / 3f), HueToRgb(p, q, h), HueToRgb(p, q, h - 1f / 3f), a);
			}
		}

		public ColorHSL WithLuminance(float newLuminance)
		{
			return new ColorHSL(h, s, newLuminance, a);
		}

		public ColorHSL WithHueOffset(float offset)
		{
			return new ColorHSL(h + offset, s, l, a);
		}

		public ColorHSL WithSaturationOffset(float offset)
		{
			return new ColorHSL(h, s + offset, l, a);
		}

		public ColorHSL WithLuminanceOffset(float offset)
		{
			return new ColorHSL(h, s, l + offset, a);
		}

		static float HueToRgb(float p, float q, float t)
		{
			t = Wrap(t);
			if (t < 1f / 6f)
			{
				return p + (q - p) * 6f * t;
			}
			if (t < 0.5f)
			{
				return q;
			}
			if (t < 2f / 3f)
			{
				return p + (q - p) * (2f / 3f - t) * 6f;
			}
			return p;
		}

		static float Wrap(float v)
		{
			v %= 1f;
			return v < 0f ? v + 1f : v;
		}

		static float Clamp01(float v)
		{
			return v < 0f ? 0f : (v > 1f ? 1f : v);
		}
	}
}
