/*
 * Each frame, scales and fades its Graphic according to its horizontal world distance from a
 * center line, using two animation curves.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class UIScrollSnapItem : MonoBehaviour {
	[SerializeField]
	private RectTransform centerLine;
	[SerializeField]
	private AnimationCurve scaleCurve;
	[SerializeField]
	private AnimationCurve alphaCurve;
    
    private Graphic image;
	private float maxScale = 1.05f;
    private float minScale = 0.65f;
    private float lambda = 3.5f;
    private float lambda2 = 5;

	private void Awake() {
		image = GetComponent<Graphic>();
	}

	private void LateUpdate () {
        float dist = centerLine.transform.position.x - transform.position.x;

        float targetScaleFactor = scaleCurve.Evaluate(dist);
        float targetAlphaFator = alphaCurve.Evaluate(dist);

        // Mathf.Lerp clamps the curve output to 0..1, so scale stays between 0.65 and 1.05 and
        // alpha between 0 and 1.25.
        float targetScale = Mathf.Lerp(minScale, maxScale, targetScaleFactor);
        float targetAlpha = Mathf.Lerp(0, 1.25f, targetAlphaFator);

        transform.localScale = Vector3.one * targetScale;

        // Colour is set to white, replacing any tint.
        image.color = new Color(1, 1, 1, targetAlpha);
	}
}
