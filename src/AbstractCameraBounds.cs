/*
 * Models a closed boundary on the XZ plane as a ring of BoundsSegment edges, which each subclass
 * builds in GetBoundsSegments. The subclasses shown finish by calling LinkSegments. That call
 * joins every segment to its neighbours and stores the mean of the segment midpoints as
 * BoundsCenter. PlaceCameraInsideShape asks for fresh segments, so BoundsCenter is current. It
 * then draws a line from this object's position to that centre and moves the object onto the
 * nearest edge the line crosses. After the segments are built, all tests work in 2D, with x as x
 * and z as y.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Parent class for camera bounds that can be shaped in specific ways.
/// We have the interface here, so that all camera bound types have common
/// functionality such as segment retrievement and camera positioning
/// </summary>

public abstract class AbstractCameraBounds : MonoBehaviour
{
    ////// Nested Class
    /// <summary>
    ///A segment of a camera bound type.
    /// A segment has 2 points, last segment's 2nd point is this segment's 1st point etc
    /// </summary>
    public class BoundsSegment
    {
        public Vector3 pointA;
        public Vector3 pointB;
        /// <summary>
        /// Neither the constructor nor ChangePoints sets this, so it stays zero unless a caller
        /// assigns it.
        /// </summary>
        public Vector3 tangent;

        /// <summary>
        /// Direction is cached here as pointB minus pointA and is not recomputed when the public
        /// point fields are written directly, so points should be changed through ChangePoints.
        /// </summary>
        public BoundsSegment(Vector3 _a, Vector3 _b)
        {
            pointA = _a;
            pointB = _b;
            Direction = pointB - pointA;
        }


        public Vector3 Direction { get; set; }
        /// <summary>
        /// Next and Previous stay null until LinkSegments runs over a list holding this segment.
        /// </summary>
        public BoundsSegment Next { get; set; }
        public BoundsSegment Previous { get; set; }

        public void ChangePoints(Vector3 _a, Vector3 _b)
        {
            pointA = _a;
            pointB = _b;
            Direction = pointB - pointA;
        }

        /// <summary>
        /// Magnitude of the cross product of the segment direction and the vector from pointA to the point
        /// </summary>
        public float DistanceFromPoint(Vector3 _point)
        {
            // Direction is not normalized, so the result is the distance to the infinite line
            // times the segment length; for A (0,0,0), B (2,0,0) and point (1,0,3) the cross
            // product is (0,-6,0) and the result is 6, twice the true distance of 3.
            Vector3 novLine = _point - pointA;
            return Vector3.Cross(Direction, novLine).magnitude;
        }

        /// <summary>
        /// Intersection point with another line passing from point, line formed with normal tangent of segment
        /// </summary>
        public Vector3 IntersectionPoint(Vector3 _point)
        {
            // The point is moved to pointA's height and projected onto the infinite line, and
            // ratio is not clamped; for A (0,0,0), B (4,0,0) and point (6,5,2), ratio is 24/16 =
            // 1.5 and the result (6,0,0) lies past pointB. A zero-length segment divides zero by
            // zero and gives NaN components.
            _point.y = pointA.y;
            float ratio = Vector3.Dot(Direction, _point - pointA) / Direction.sqrMagnitude;
            return pointA + Direction * ratio;
        }

        public bool LineLineIntersection(out Vector3 intersection, Vector3 linePoint2, Vector3 lineVec2)
        {
            // Every false return leaves intersection at zero.
            intersection = Vector3.zero;
            Vector3 linePoint1 = pointA;
            Vector3 lineVec1 = Direction;
            // Only the other line's point is moved to y = 0; pointA keeps its own height, and the
            // plane test below uses these adjusted positions.
            linePoint2.y = 0;
            Vector3 novLine = linePoint2 - linePoint1;
            Vector3 cross = Vector3.Cross(lineVec1, lineVec2);
            Vector3 second = Vector3.Cross(novLine, lineVec2);

            // This is the scalar triple product: a value within 0.00001 of zero means both lines
            // lie in one plane, and skew lines return false.
            float crossSecond = Vector3.Dot(novLine, cross);
            if (crossSecond < 0.00001f && crossSecond > -0.00001f)
            {
                // ratio is the parameter along this segment, 0 at pointA and 1 at pointB, while
                // the other line is unbounded. Parallel lines make cross zero, so ratio is NaN,
                // both comparisons fail and false is returned.
                float ratio = Vector3.Dot(second, cross) / cross.sqrMagnitude;
                if (ratio >= 0 && ratio <= 1)
                {
                    intersection = linePoint1 + (lineVec1 * ratio);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
                return false;

        }
    }

    /// <summary>
    /// We require an implementation for the class to return a list of segments
    /// </summary>
    public abstract List<BoundsSegment> GetBoundsSegments();

    /// <summary>
    /// Written only by LinkSegments; it reads as zero before the first call.
    /// </summary>
    public Vector3 BoundsCenter { get; private set; }

    /// <summary>
    ///return false for no intersection between p1p2 and p3p4
    /// </summary>
    public bool SegmentIntersection(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, ref Vector2 intersection)
    {
        // The first two blocks reject by bounding box, first on x and then on y. The p3p4 deltas
        // are taken as p3 minus p4, so a positive value means p4 holds the smaller coordinate and
        // is used as the low end. On any false return, intersection keeps the value the caller
        // passed in.
        float p1p2_x = p2.x - p1.x;
        float p3p4_x = p3.x - p4.x;
        float p1p2_x_min;
        float p1p2_x_max;
        if (p1p2_x < 0)
        {
            p1p2_x_min = p2.x;
            p1p2_x_max = p1.x;
        }
        else
        {
            p1p2_x_min = p1.x;
            p1p2_x_max = p2.x;
        }

        if (p3p4_x > 0)
        {
            if (p1p2_x_max < p4.x || p3.x < p1p2_x_min)
                return false;
        }
        else if (p1p2_x_max < p3.x || p4.x < p1p2_x_min)
            return false;

        float p1p2_y = p2.y - p1.y;
        float p3p4_y = p3.y - p4.y;
        float p1p2_min_y;
        float p1p2_max_y;
        if (p1p2_y < 0)
        {
            p1p2_min_y = p2.y;
            p1p2_max_y = p1.y;
        }
        else
        {
            p1p2_max_y = p2.y;
            p1p2_min_y = p1.y;
        }

        if (p3p4_y > 0)
        {
            if (p1p2_max_y < p4.y || p3.y < p1p2_min_y)
                return false;
        }
        else if (p1p2_max_y < p3.y || p4.y < p1p2_min_y)
            return false;
        

        // denominator1 / denominator2 is the parameter along p1p2 and denominator3 / denominator2
        // is the parameter along p3p4. The sign-aware comparisons check that both lie in [0,1]
        // without dividing.
        float diff_p1p3_X = p1.x - p3.x;
        float diff_p1p3_Y = p1.y - p3.y;
        float denominator1 = p3p4_y * diff_p1p3_X - p3p4_x * diff_p1p3_Y;
        float denominator2 = p1p2_y * p3p4_x - p1p2_x * p3p4_y;
        if (denominator2 >0)
        {
            if (denominator1 < 0 || denominator1 > denominator2)
                return false;
        }
        else if (denominator1 > 0 || denominator1 < denominator2)
            return false;

        
        float denominator3 = p1p2_x * diff_p1p3_Y - p1p2_y * diff_p1p3_X;

        if (denominator2 > 0)
        {
            if (denominator3 < 0 || denominator3 > denominator2)
                return false;
        }
        else if (denominator3 > 0 || denominator3 < denominator2)
            return false;
        

        // When denominator2 is zero, the checks above only pass numerators that are exactly zero,
        // as with collinear segments, and these are reported as not intersecting.
        if (denominator2 == 0)
            return false;

        // The result is p1 + (p2 - p1) * t with t = denominator1 / denominator2; for p1 (0,0), p2
        // (2,2), p3 (0,2) and p4 (2,0), denominator1 = -4 and denominator2 = -8, so t = 0.5 and
        // the result is (1,1).
        float ratio = denominator1 * p1p2_x;
        intersection.x = p1.x + ratio / denominator2;

        ratio = denominator1 * p1p2_y;
        intersection.y = p1.y + ratio / denominator2;
        
        return true;
    }

    /// <summary>
    /// Must be called BEFORE finalizing below steps
    /// Give segments their next and previous neighbor segments
    /// Define Bounds center, for camera frustum clipping inside
    /// </summary>
    protected void LinkSegments(List<BoundsSegment> _segments)
    {

        // At least two segments are needed. With one, the first branch reads index 1 and throws.
        // With none, the loop never runs and a zero vector is divided by zero, giving NaN
        // components. The first and last segments are wrapped to each other so the list forms a
        // ring.
        Vector3 sumCenter = Vector3.zero;

        for (int i = 0; i < _segments.Count; i++)
        {
            BoundsSegment current = _segments[i];
            if(i == 0)
            {
                current.Previous = _segments[_segments.Count - 1];
                current.Next = _segments[i + 1];
                
            }
            else if (i == _segments.Count -1 )
            {
                current.Previous = _segments[i - 1];
                current.Next = _segments[0];
                
            }
            else
            {
                current.Previous = _segments[i - 1];
                current.Next = _segments[i + 1];
                
            }
            sumCenter += (current.pointA + current.pointB) / 2.0f;
        }

        // This is the mean of edge midpoints, not an area centroid; for an irregular polygon, many
        // short edges in one area pull it toward that area.
        BoundsCenter = sumCenter / (float)(_segments.Count);
    }

    /// <summary>
    /// Use before camera translates to the chosen spot
    /// </summary>
    public void PlaceCameraInsideShape()
    {
        // For the subclasses shown, this call also reruns LinkSegments, so BoundsCenter is fresh
        // before it is used below.
        List<BoundsSegment> segments = GetBoundsSegments();

        if (segments != null && segments.Count > 0)
        {
            Vector3 cameraT = transform.position;
            cameraT.y = BoundsCenter.y;
            Vector2 closestPoint = (Vector2)transform.position;
            float shortestDistance = float.MaxValue;
            bool intersected = false;
            for (int i = 0; i < segments.Count; i++)
            {
                BoundsSegment closestSegment = segments[i];
                Vector2 intersectionPoint = Vector2.zero;

                // Each edge is tested against the segment from this object to BoundsCenter, both
                // flattened to XZ. An object inside a convex shape crosses no edge and stays put.
                // For a 10 by 10 rectangle centred at the origin and an object at x 8, z 0, the
                // segment (8,0)-(0,0) meets the right edge at (5,0), which becomes the nearest
                // hit.
                if (SegmentIntersection(new Vector2(cameraT.x, cameraT.z), new Vector2(BoundsCenter.x, BoundsCenter.z),
                                   new Vector2(closestSegment.pointA.x, closestSegment.pointA.z), new Vector2(closestSegment.pointB.x, closestSegment.pointB.z), ref intersectionPoint))
                {
                    float distance = Vector2.Distance(new Vector2(cameraT.x, cameraT.z), intersectionPoint);
                    if (distance < shortestDistance)
                    {
                        shortestDistance = distance;
                        closestPoint = intersectionPoint;
                        intersected = true;
                    }
                }
            }

            // Only x and z change and the height is kept; the object lands on the edge itself, not
            // strictly inside it.
            if (intersected)
            {
                Vector3 pos = new Vector3(closestPoint.x, transform.position.y, closestPoint.y);
                transform.position = pos;
            }

        }

    }



}
