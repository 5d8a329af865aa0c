/*
 * Scales and fades one carousel item according to its horizontal distance from the scroll object's
 * center. The distance is normalized by half the scroll width, so 0 is the center and 1 is the
 * edge. Curves turn that distance into a blend weight between the central and border values.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ScrollWithSnapItems : MonoBehaviour
{
	[SerializeField]
	private bool applyScaling = false;
	[SerializeField]
	private bool applyAlpha = false;
	[SerializeField]
	private bool debugLog = false;
	[SerializeField]
	private GameObject scroll = null;
	[SerializeField]
	private float centralScale = 0f;
	[SerializeField]
	private float borderScale = 0f;
	[SerializeField]
	private float centerAlpha = 0f;
	[SerializeField]
	private float borderAlpha = 0f;
	[SerializeField]
	private AnimationCurve scaleCurve = null;
	[SerializeField]
	private AnimationCurve alphaCurve = null;

	Image image;

	void Awake()
	{
		image = GetComponent<Image> ();
	}

	public void SetAppereance()
	{
		float tempScrollPos = scroll.GetComponent<RectTransform> ().position.x;

		float tempDistance = 0f;

		tempDistance = transform.position.x - tempScrollPos;

		// Items beyond the edge give values above 1, which the curves evaluate as given.
		tempDistance = tempDistance / (scroll.GetComponent<RectTransform> ().rect.width * 0.5f);
		tempDistance = Mathf.Abs (tempDistance);

		// Example: centralScale 1, borderScale 0.6 and a curve value of 0.5 give 1 + (-0.4 × 0.5)
		// = 0.8.
		float tempScale = centralScale + (borderScale - centralScale) * scaleCurve.Evaluate (tempDistance);
		float tempAlpha = centerAlpha + (borderAlpha - centerAlpha) * alphaCurve.Evaluate (tempDistance);

		if (applyScaling) 
		{
			(transform as RectTransform).localScale = Vector3.one * tempScale;
		}

		if (applyAlpha) 
		{
			ApplyAlpha (tempAlpha);
		}
	}

	void ApplyAlpha(float _alphaValue)
	{
		Color tempColor = image.color;
		image.color = new Color (tempColor.r, tempColor.g, tempColor.b, 1f * _alphaValue);

		// GetComponentsInChildren includes this object's own Image, and every child image's alpha
		// is overwritten with the same value.
		Image[] tempImages = GetComponentsInChildren<Image> ();
		for (int i = 0; i < tempImages.Length; i++) 
		{
			tempColor = tempImages[i].color;
			tempImages[i].color = new Color (tempColor.r, tempColor.g, tempColor.b, 1f * _alphaValue);
		}

	}

}
