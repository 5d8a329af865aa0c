/*
 * Builds a closed polygon from the transforms in array order, joins the last point back to the
 * first and links the segments through LinkSegments. Each segment also gets a horizontal tangent
 * averaged with the previous segment's tangent. The gizmo draws the same closed outline.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bounds that require at least 3, at most infinite points.
/// Creates a connected polyline as the camera frustum's container.
/// EX: Applies to chapters when more than 1 chapter exist.
/// </summary>
public class FreeFormCameraBounds : AbstractCameraBounds
{
    public Transform[] boundTransforms;
    public override List<BoundsSegment> GetBoundsSegments()
    {
        List<BoundsSegment> segments = new List<BoundsSegment>();

        for (int i = 0; i < boundTransforms.Length; i++)
        {
            int idx = 0;
            // The last transform wraps to index 0. At least two transforms are needed, since one
            // transform makes a single segment and LinkSegments then throws.
            if( i != boundTransforms.Length - 1)
            {
                idx = i + 1;
            }
            BoundsSegment segment = new BoundsSegment(boundTransforms[i].position, boundTransforms[idx].position);
            
            // Cross(up, Direction) is horizontal and perpendicular to the edge, with length equal
            // to the edge length; a Direction of (1,0,0) gives (0,0,-1).
            Vector3 tangent = Vector3.Cross(Vector3.up, segment.Direction);
            Vector3 averageTangent = Vector3.zero;  
            Vector3 sumTangent = tangent;

            // Default for first and last points in segment list

            if (i > 0)
            {
                // Segment 0 skips this step and keeps its own normal, so it is never averaged with
                // the closing segment. The normals are not normalized, so a longer neighbour
                // weighs more.
                averageTangent = Vector3.Cross(Vector3.up, segments[i - 1].Direction);
                sumTangent += averageTangent;
                sumTangent /= 2;
            }
            


            segment.tangent = sumTangent;

            segments.Add(segment);
            
        }

        LinkSegments(segments);



        return segments;
    }


    void OnDrawGizmos()
    {
        for (int i = 0; i< boundTransforms.Length; i++)
        {
            Vector3 from;
            Vector3 to;

            if( i == boundTransforms.Length - 1)
            {
                from = boundTransforms[i].position;
                to = boundTransforms[0].position;
            }
            else
            {
                from = boundTransforms[i].position;
                to = boundTransforms[i+1].position;
            }

            Gizmos.DrawLine(from, to);
        }
    }
}
