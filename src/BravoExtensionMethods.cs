using UnityEngine;
using UnityEngine.UI;

public static class BravoExtensionMethods
{
	/// <summary>Puts the transform's object and every object below it on _layer.</summary>
	public static void MoveToLayer(this Transform _root, int _layer)
	{
		_root.gameObject.layer = _layer;
		for (int i = 0; i < _root.childCount; i++)
		{
			MoveToLayer(_root.GetChild(i), _layer);
		}
	}

	/// <summary>Sets the alpha of an Image's or RawImage's colour, keeping its RGB.</summary>
	public static void Alpha(this Graphic _graphic, float _alpha)
	{
		Color color = _graphic.color;
		color.a = _alpha;
		_graphic.color = color;
	}
}
