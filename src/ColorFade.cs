/*
 * Sets the renderer's material to initialColor, then uses DOTween to fade its alpha to endAlpha
 * and back endlessly, killing the tween on disable.
 */
using UnityEngine;

using DG.Tweening;

//ScenarioColorFX
public class ColorFade : MonoBehaviour
{

	Material cachedMaterial;
	public Color initialColor=Color.white;
	public float endAlpha = 0.2f;
	public float time = 3f;

	void Start ()
	{
		cachedMaterial = GetComponent<Renderer> ().material;
		cachedMaterial.color = initialColor;
		cachedMaterial.DOFade (endAlpha, time).SetLoops (-1, LoopType.Yoyo);
	}

	void OnDisable ()
	{
		cachedMaterial.DOKill ();
	}
}
