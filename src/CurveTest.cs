/*
 * Fits a decaying curve to fifteen target values by brute force when C is pressed. It scans a grid
 * of b, n and h, derives k from each choice, and keeps the combination with the smallest weighted
 * squared error. Evaluate gives the curve, and CalcK gives its decay constant.
 */
using UnityEngine;

public class CurveTest : MonoBehaviour
{
    public float y0 = 250f;
    public float x0 = 16f;
    public float b = 0.256f;
    public float k = 0.43f;
    public float n = 1f;
    public float h = 1.6f;
    public bool fit = true;

    float bStart = 0.1f;
    float bEnd = 4f;
    float nStart = 1f;
    float nEnd = 1f;
    float hStart = -4f;
    float hEnd = 4f;

    float[] yFit = new float[] { 250f, 170f, 111f, 70f, 40f, 23f, 17f, 13f, 10f, 8f, 6f, 5f, 4f, 3f, 2f };
    float[] weight = new float[] { 1, 10, 1, 1, 1, 10, 1, 1, 1, 1, 1, 1, 1, 10, 100 };


    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            float minFit = float.MaxValue;
            if (fit)
            {
                var bFinal = 0f;
                var nFinal = 0f;
                var hFinal = 0f;
                var N = 100;
                // With 100 steps per axis there are 1,000,000 candidates, each checked at 15
                // points. Because nStart equals nEnd, n stays 1 and only b and h vary. The upper
                // bounds are never reached: b tops out at 3.961 and h at 3.92.
                for (int gCounter = 0; gCounter < N; gCounter++)
                {
                    for (int nCounter = 0; nCounter < N; nCounter++)
                    {
                        for (int hCounter = 0; hCounter < N; hCounter++)
                        {
                            var currentFit = 0f;
                            b = bStart + (bEnd - bStart) / N * gCounter;
                            n = nStart + (nEnd - nStart) / N * nCounter;
                            h = hStart + (hEnd - hStart) / N * hCounter;
                            k = CalcK();
                            for (int i = 0; i < yFit.Length; i++)
                            {
                                // The weight scales the difference before squaring, so a miss on
                                // the weight-100 last point counts 10,000 times as much as the
                                // same miss on a weight-1 point.
                                var diff = (yFit[i] - Evaluate(i)) * weight[i];
                                currentFit += diff * diff;
                            }
                            if (currentFit < minFit)
                            {
                                minFit = currentFit;
                                bFinal = b;
                                nFinal = n;
                                hFinal = h;
                            }
                        }
                    }
                }
                b = bFinal;
                n = nFinal;
                h = hFinal;
            }


            k = CalcK();
            var s = string.Format("Best fit: {0}, b = {1}, n = {2}, k = {3}, h = {4}, x0 = {5}, y0 = {6}\n", minFit, b, n, k, h, x0, y0);
            for (int i = 0; i < yFit.Length; i++)
            {
                s += string.Format("{0} = {1} ({2})\n", i, Evaluate(i), yFit[i]);
            }
        }
    }

    public float Evaluate(float x)
    {
        return ((y0 + b - h) * Mathf.Exp(-k * Mathf.Pow(x, n)) - b + h);
    }

    /// <summary>
    /// k is chosen so that, with h = 0, the curve reaches exactly 0 at x0, since exp(-k·x0^n)
    /// becomes b/(y0+b). In general Evaluate(0) is y0 and Evaluate(x0) is h·y0/(y0+b). b must stay
    /// positive for the logarithm.
    /// </summary>
    public float CalcK()
    {
        return -Mathf.Log(b / (y0 + b)) / Mathf.Pow(x0, n);
    }
}
