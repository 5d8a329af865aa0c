// Stand-in for Gamelogic Colors' PaletteGenerator (Gamelogic.Colors): a component that generates a palette of colours
// spread round the hue circle from a random start hue, with saturation and luminance drawn at random in fixed ranges.
using UnityEngine;

namespace Gamelogic.Colors
{
	public class Palette
	{
		public Color[] colors;

		public Palette(Color[] colors)
		{
			this.colors = colors;
		}
	}

	public class PaletteGenerator : MonoBehaviour
	{
		const int ColorCount = 8;
		const float MinSaturation = 0.4f;
		const float MaxSaturation = 0.9f;
		const float MinLuminance = 0.35f;
		const float MaxLuminance = 0.7f;

		/// <summary>The last generated palette.</summary>
		public Palette palette = new Palette(new Color[0]);

		public void Generate()
		{
			int count = ColorCount;
			Color[] colors = new Color[count];
			float hue = Random.Range(0f, 1f);
			for (int i = 0; i < count; i++)
			{
				float saturation = Random.Range(MinSaturation, MaxSaturation);
				float luminance = Random.Range(MinLuminance, MaxLuminance);
				colors[i] = new ColorHSL(hue + (float)i / count, saturation, luminance, 1f).Color;
			}
			palette = new Palette(colors);
		}
	}
}
