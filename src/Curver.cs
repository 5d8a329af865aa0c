/*
 * Samples a Bézier curve whose control points are the input, using repeated linear interpolation.
 * Example: 3 points and smoothness 2 give curvedLength 5, so there are 6 samples at t = 0, 0.2 …
 * 1. The first sample is the first point and the last sample is the last point.
 */
using System.Collections.Generic;
using UnityEngine;

public class Curver : MonoBehaviour {

    public static Vector3[] MakeSmoothCurve(Vector3[] arrayToCurve, float smoothness)
    {
        List<Vector3> points;
        List<Vector3> curvedPoints;

        int pointsLength = 0;
        int curvedLength = 0;

        // The value is clamped and then rounded, so 1.4 acts as 1. Smoothness 1 yields as many
        // samples as there are input points.
        if (smoothness < 1.0f) smoothness = 1.0f;

        pointsLength = arrayToCurve.Length;

        curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) - 1;
        curvedPoints = new List<Vector3>(curvedLength);

        float t = 0.0f;
        for (int pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength + 1; pointInTimeOnCurve++)
        {
            t = Mathf.InverseLerp(0, curvedLength, pointInTimeOnCurve);

            // A fresh copy is made for each sample because the inner loops overwrite it in place;
            // points[0] ends up holding the curve point.
            points = new List<Vector3>(arrayToCurve);

            for (int j = pointsLength - 1; j > 0; j--)
            {
                for (int i = 0; i < j; i++)
                {
                    points[i] = (1 - t) * points[i] + t * points[i + 1];
                }
            }

            curvedPoints.Add(points[0]);
        }

        return curvedPoints.ToArray();
    }  
}
