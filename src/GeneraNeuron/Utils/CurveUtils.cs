/*
 * Provides easing curves that remap a progress value t, normally in 0 to 1, to an eased value,
 * plus hyperbolic functions and their inverses built from Exp and Log. ApplyCurve picks one easing
 * method by enum value. The in-out variants split t at 0.5 and scale the two halves, and BounceIn
 * and BounceInOut are both built from BounceOut.
 */
using System;
using UnityEngine;

namespace GeneraNeuron.Utils
{
    public sealed class CurveUtils
    {
        /// <summary>
        /// Selects the easing used by ApplyCurve; kNone has no case there and falls through to the
        /// default, which returns t unchanged.
        /// </summary>
        public enum CurveType
        {
            kNone,
            kCubicIn,
            kCubicOut,
            kCubicInOut,
            kSineIn,
            kSineOut,
            kSineInOut,
            kExpoIn,
            kExpoOut,
            kExpoInOut,
            kBounceIn,
            kBounceOut,
            kBounceInOut,
            kSmoothstep,
        }

        public static float ApplyCurve(CurveType curveType, float t)
        {
            switch (curveType)
            {
                case CurveType.kCubicIn:
                    return CubicIn(t);
                case CurveType.kCubicOut:
                    return CubicOut(t);
                case CurveType.kCubicInOut:
                    return CubicInOut(t);
                case CurveType.kSineIn:
                    return SineIn(t);
                case CurveType.kSineOut:
                    return SineOut(t);
                case CurveType.kSineInOut:
                    return SineInOut(t);
                case CurveType.kExpoIn:
                    return ExpoIn(t);
                case CurveType.kExpoOut:
                    return ExpoOut(t);
                case CurveType.kExpoInOut:
                    return ExpoInOut(t);
                case CurveType.kBounceIn:
                    return BounceIn(t);
                case CurveType.kBounceOut:
                    return BounceOut(t);
                case CurveType.kBounceInOut:
                    return BounceInOut(t);
                case CurveType.kSmoothstep:
                    return Smoothstep(t);
                // Reached for kNone and for any integer cast to CurveType outside the named cases,
                // giving linear output.
                default:
                    return t;
            }
        }

        public static float CubicIn(float t)
        {
            return t * t * t;
        }

        public static float CubicOut(float t)
        {
            // Shifts t so the cube runs from -1 to 0; for t=0.5, f=-0.5 and the result is
            // -0.125+1=0.875.
            var f = t - 1;
            return f * f * f + 1;
        }

        public static float CubicInOut(float t)
        {
            // Both halves meet at t=0.5: the first gives 4*0.125=0.5, and the second, with f=-1,
            // gives 0.5*-1+1=0.5.
            if (t < 0.5f)
            {
                return 4f * t * t * t;
            }
            else
            {
                var f = (2f * t - 2f);
                return 0.5f * f * f * f + 1;
            }
        }

        public static float SineIn(float t)
        {
            // The phase shift makes t=0 give sin(-π/2)+1=0 and t=1 give sin(0)+1=1.
            return Mathf.Sin((t - 1f) * Mathf.PI * 0.5f) + 1f;
        }

        public static float SineOut(float t)
        {
            return Mathf.Sin(t * Mathf.PI * 0.5f);
        }

        public static float SineInOut(float t)
        {
            return 0.5f * (1f - Mathf.Cos(t * Mathf.PI));
        }

        // Mathf.Pow(2, 10 * (t - 1)) == Mathf.Exp(6.931471805599453 * (t - 1))
        public static float ExpoIn(float t)
        {
            // t=0 is returned directly because the formula there gives 2^-10, about 0.001, not 0.
            return (t == 0f) ? t : Mathf.Pow(2f, 10f * (t - 1f));
        }

        // Mathf.Pow(2, -10 * t) == Mathf.Exp(-6.931471805599453 * t)
        public static float ExpoOut(float t)
        {
            // Likewise t=1 is returned as 1, since 1-2^-10 falls short of it.
            return (t == 1f) ? t : 1f - Mathf.Pow(2f, -10f * t);
        }

        public static float ExpoInOut(float t)
        {
            // Both ends are pinned for the same reason as in ExpoIn and ExpoOut; each half then
            // covers 0 to 0.5 of the output.
            if (t == 0f || t == 1f)
            {
                return t;
            }

            if (t < 0.5f)
            {
                return 0.5f * Mathf.Pow(2f, (20f * t) - 10f);
            }
            else
            {
                return -0.5f * Mathf.Pow(2f, (-20f * t) + 10f) + 1f;
            }
        }

        public static float BounceIn(float t)
        {
            // Mirrors BounceOut in both axes, so t=0 maps to 1-BounceOut(1).
            return 1f - BounceOut(1f - t);
        }

        public static float BounceOut(float t)
        {
            // Four parabolic arcs chosen by thresholds on t. The first grows from 0 (t=0.2 gives
            // 7.5625*0.04=0.3025), and the last at t=1 gives 10.8-20.52+10.72=1.
            if (t < 0.363636362f)
            {
                return 7.5625f * t * t;
            }
            else if (t < 0.727272749f)
            {
                return 9.075f * t * t - 9.9f * t + 3.4f;
            }
            else if (t < 0.899999976f)
            {
                return 12.0664825f * t * t - 19.6354561f * t + 8.89806175f;
            }
            else
            {
                return 10.8f * t * t - 20.52f * t + 10.72f;
            }
        }

        public static float BounceInOut(float t)
        {
            // Each half squeezes t into 0 to 1 and halves the output, so t=0.5 takes the second
            // branch and gives 0.5*BounceOut(0)+0.5=0.5.
            if (t < 0.5f)
            {
                return 0.5f * BounceIn(t * 2f);
            }
            else
            {
                return 0.5f * BounceOut(t * 2f - 1f) + 0.5f;
            }
        }

        public static float Sinh(float t)
        {
            return (Mathf.Exp(t) - Mathf.Exp(-t)) / 2f;
        }

        public static float Asinh(float t)
        {
            return Mathf.Log(t + Mathf.Sqrt(t * t + 1));
        }

        public static float Cosh(float t)
        {
            return (Mathf.Exp(t) + Mathf.Exp(-t)) / 2f;
        }

        public static float Acosh(float t)
        {
            // For t below 1 the square-root argument is negative, and Mathf.Sqrt returns NaN.
            return Mathf.Log(t + Mathf.Sqrt(t * t - 1));
        }

        public static float Tanh(float t)
        {
            // For |t| beyond about 88, one float exponential overflows to infinity and the ratio
            // becomes NaN; the double overload below reaches far larger |t|.
            float g = Mathf.Exp(t);
            float h = Mathf.Exp(-t);

            return (g - h) / (g + h);
        }

        public static float Atanh(float t)
        {
            // Defined for -1<t<1; t=1 divides by zero and t=-1 takes the log of zero.
            return Mathf.Log((1f + t) / (1f - t)) / 2f;
        }

        public static double Tanh(double t)
        {
            double g = Math.Exp(t);
            double h = Math.Exp(-t);

            return (g - h) / (g + h);
        }

        public static double Atanh(double t)
        {
            return Math.Log((1 + t) / (1 - t)) / 2;
        }

        public static float Smoothstep(float t)
        {
            // Cubic 3t²-2t³ with zero slope at both ends; t=0.5 gives 0.25*2=0.5.
            return t * t * (3f - 2f * t);
        }

    }
}
