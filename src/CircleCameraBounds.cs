/*
 * Approximates a circle of the given radius around center with a regular polygon of sides edges on
 * the XZ plane. New segments are built and linked through LinkSegments on every call. Outside play
 * mode, the editor gizmo redraws the same polygon in translucent red.
 */
using UnityEngine;
using System.Collections.Generic;

public class CircleCameraBounds : AbstractCameraBounds
{

    public Vector3 center;
    public float radius;

    [Range(6, 99)]
    public int sides;

    public override List<BoundsSegment> GetBoundsSegments()
    {
        List<BoundsSegment> segments = new List<BoundsSegment>();


        // The step is in radians, for example about 1.047 for 6 sides, and the float loop keeps
        // adding it until the running angle reaches 2π.
        float angleStep = 360 * Mathf.Deg2Rad / sides;

        for (float i = 0; i < 2 * Mathf.PI; i += angleStep)
        {
            float x = radius * Mathf.Cos(i);
            float z = radius * Mathf.Sin(i);

            Vector3 pointA = center + new Vector3(x, 0f, z);

            x = radius * Mathf.Cos(i + angleStep);
            z = radius * Mathf.Sin(i + angleStep);

            Vector3 pointB = center + new Vector3(x, 0f, z);

            // Points are passed as (pointB, pointA), so each Direction runs from the larger angle
            // to the smaller, opposite to the gizmo lines.
            segments.Add(new BoundsSegment(pointB, pointA));
        }


        LinkSegments(segments);

        return segments;
    }

    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            Gizmos.color = new Color(1, 0, 0, 0.3f);

            float angleStep = 360 * Mathf.Deg2Rad / sides;

            for (float i = 0; i < 2 * Mathf.PI; i += angleStep)
            {
                float x = radius * Mathf.Cos(i);
                float z = radius * Mathf.Sin(i);

                Vector3 pointA = center + new Vector3(x, 0f, z);

                x = radius * Mathf.Cos(i + angleStep);
                z = radius * Mathf.Sin(i + angleStep);

                Vector3 pointB = center + new Vector3(x, 0f, z);

                Gizmos.DrawLine(pointA, pointB);

            }

        }
    }




}
