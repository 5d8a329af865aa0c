/*
 * Keeps a UI element pinned over a world position. In each LateUpdate the point is projected
 * through the render camera to the screen, placed back into the canvas through the UI camera, and
 * scaled by a curve of its depth.
 */
using UnityEngine;

public class FixUIPositionToWorldPoint : MonoBehaviour
{
    public Canvas canvas;
    private RectTransform myRectTransform;
    private Camera uiCamera;

    public Transform tempAnchor;

    public Vector3 worldAnchorPoint;
    private Vector3 originalScale;

    public AnimationCurve zoomModifier;

    public float minScale = 0.3f;
    public float maxScale = 1.5f;

	void Start()
    {
        myRectTransform = this.GetComponent<RectTransform>();
        uiCamera = canvas.worldCamera;

        SetWorldAnchorPoint(tempAnchor.position);

        originalScale = this.myRectTransform.localScale;
    }

    void LateUpdate()
    {
        Vector3 vpPos = ScreenResolutionChanger.RtCamera.WorldToScreenPoint(worldAnchorPoint);
        myRectTransform.position = uiCamera.ScreenToWorldPoint (vpPos);

        // vpPos.z is the point's distance in front of the render camera, so the curve maps that
        // distance to a scale multiplier.
        float scale = zoomModifier.Evaluate(vpPos.z);

        myRectTransform.localScale = originalScale * scale;
    }

    public void SetWorldAnchorPoint(Vector3 _worldAnchorPoint)
    {
        worldAnchorPoint = _worldAnchorPoint;
    }
}
