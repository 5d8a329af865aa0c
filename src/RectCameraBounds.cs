/*
 * Describes a fixed axis-aligned rectangle around referencePosition, with width along X and height
 * along Z. Four new segments are built and linked on each call. Outside play mode only, the editor
 * gizmo fills the same area with a flat translucent cube.
 */
using UnityEngine;
using System.Collections.Generic;

public class RectCameraBounds : AbstractCameraBounds {

    public Vector3 referencePosition;

    public float width;
    public float height;


    public override List<BoundsSegment> GetBoundsSegments()
    {
        List<BoundsSegment> segments = new List<BoundsSegment>();

        Vector3 leftTopPoint = referencePosition - Vector3.right * width / 2 + Vector3.forward * height / 2;
        Vector3 rightTopPoint = referencePosition + Vector3.right * width / 2 + Vector3.forward * height / 2;
        Vector3 rightBottomPoint = referencePosition + Vector3.right * width / 2 - Vector3.forward * height / 2;
        Vector3 leftBottomPoint = referencePosition - Vector3.right * width / 2 - Vector3.forward * height / 2;

        // rect has 4 sides, make 4 segments

        segments.Add(new BoundsSegment ( leftTopPoint, rightTopPoint ));
        // Edges run clockwise seen from above, each starting where the previous one ended, and the
        // last closes back to leftTopPoint.
        segments.Add(new BoundsSegment ( rightTopPoint, rightBottomPoint ));
        segments.Add(new BoundsSegment ( rightBottomPoint , leftBottomPoint ));
        segments.Add(new BoundsSegment ( leftBottomPoint , leftTopPoint ));

        LinkSegments(segments);

       return segments;
    }

    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            Gizmos.color = new Color(1, 0, 0, 0.3f);
            // current bounds
            Gizmos.DrawCube(referencePosition, new Vector3(width, 0, height));
        }


    }

}
