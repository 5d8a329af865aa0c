/*
 * Holds four reusable segments created in Awake. GetBoundsSegments blends size and centre between
 * the min and max settings by currentProgress, rewrites the four rectangle edges in place and
 * relinks them. The same list and segment objects are returned each time, so a caller keeping the
 * list sees it change on the next call. The list is null until Awake runs, so GetBoundsSegments
 * depends on it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Camera Bounds that have interpolation between
/// two definitions.
/// Length,width and position of bounds, can be interpolated by currentProgress.
/// Progress value must be updating in time, not automatically executed.
/// </summary>
public class DynamicRectCameraBounds : AbstractCameraBounds
{
    public Vector3 minReferencePosition;
    public Vector3 maxReferencePosition;

    public float minWidth;
    public float minHeight;

    public float maxWidth;
    public float maxHeight;

    [Range(0, 1)]
    public float currentProgress;


    private List<BoundsSegment> segments;

    void Awake()
    {
        // The zero points are overwritten later, but all four slots must exist because
        // GetBoundsSegments indexes 0 to 3 directly.
        segments = new List<BoundsSegment>(4);
        
        segments.Add(new BoundsSegment(Vector3.zero, Vector3.zero));
        segments.Add(new BoundsSegment(Vector3.zero, Vector3.zero)); ;
        segments.Add(new BoundsSegment(Vector3.zero, Vector3.zero)); ;
        segments.Add(new BoundsSegment(Vector3.zero, Vector3.zero)); ;
    }


    public override List<BoundsSegment> GetBoundsSegments()
    {
        // interpolate 
        float width = Mathf.Lerp(minWidth, maxWidth, currentProgress);
        // Mathf.Lerp clamps the factor to [0,1]; with minWidth 10, maxWidth 20 and progress 0.25
        // the width is 12.5.
        float height = Mathf.Lerp(minHeight, maxHeight, currentProgress);
        Vector3 referencePosition = Vector3.Lerp(minReferencePosition, maxReferencePosition, currentProgress);

        // Width runs along X and height along Z, so top means +Z.
        Vector3 leftTopPoint = referencePosition - Vector3.right * width / 2 + Vector3.forward * height / 2;
        Vector3 rightTopPoint = referencePosition + Vector3.right * width / 2 + Vector3.forward * height / 2;
        Vector3 rightBottomPoint = referencePosition + Vector3.right * width / 2 - Vector3.forward * height / 2;
        Vector3 leftBottomPoint = referencePosition - Vector3.right * width / 2 - Vector3.forward * height / 2;

        // rect has 4 sides, make 4 segments

        segments[0].ChangePoints(leftTopPoint, rightTopPoint);
        // Edges go top-left, top-right, bottom-right, bottom-left, clockwise seen from above, each
        // starting where the previous one ended.
        segments[1].ChangePoints(rightTopPoint, rightBottomPoint);
        segments[2].ChangePoints(rightBottomPoint, leftBottomPoint);
        segments[3].ChangePoints(leftBottomPoint, leftTopPoint);

        LinkSegments(segments);


        return segments;
    }


    public void SetProgress(float _progress)
    {
        // No clamping happens here; values outside [0,1] are clamped only where Lerp reads them.
        if (_progress != currentProgress)
            currentProgress = _progress;
    }

    void OnDrawGizmos()
    {
        float width = Mathf.Lerp(minWidth, maxWidth, currentProgress);
        float height = Mathf.Lerp(minHeight, maxHeight, currentProgress);
        Vector3 referencePosition = Vector3.Lerp(minReferencePosition, maxReferencePosition, currentProgress);

        Gizmos.color = new Color(1, 0, 0, 0.3f);

        // current bounds
        Gizmos.DrawCube(referencePosition, new Vector3(width, 0, height));
        Gizmos.color = Color.white;
        // min bounds
        Gizmos.DrawWireCube(minReferencePosition, new Vector3(minWidth, 0, minHeight));
        //max bounds
        Gizmos.DrawWireCube(maxReferencePosition, new Vector3(maxWidth, 0, maxHeight));

        Gizmos.color = Color.red;
        // Shows the centre stored by the last GetBoundsSegments call, not one worked out from the
        // current fields, and zero before any call.
        Gizmos.DrawSphere(BoundsCenter, 1);
    }
}
