// Stand-in for DOTween's ease equations (DG.Tweening.Core): maps a tween's linear progress 0..1 to its eased progress.
using System;

namespace DG.Tweening.Core
{
	internal static class EaseCurve
	{
		const float BackOvershoot = 1.70158f;

		/// <summary>Eased progress for linear progress t (0..1); Back and Elastic curves may leave 0..1 on the way.</summary>
		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InSine:
					return 1f - (float)Math.Cos(t * Math.PI / 2.0);
				case Ease.OutSine:
					return (float)Math.Sin(t * Math.PI / 2.0);
				case Ease.InOutSine:
					return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
				case Ease.InQuad:
					return t * t;
				// DOTween resolves Unset to its configured default ease, OutQuad unless changed,
				// but this stub always uses OutQuad.
				case Ease.Unset:
				case Ease.OutQuad:
					return 1f - (1f - t) * (1f - t);
				case Ease.InCubic:
					return t * t * t;
				case Ease.OutCubic:
					return 1f - Pow(1f - t, 3);
				case Ease.InQuart:
					return Pow(t, 4);
				case Ease.OutQuart:
					return 1f - Pow(1f - t, 4);
				case Ease.InQuint:
					return Pow(t, 5);
				case Ease.OutQuint:
					return 1f - Pow(1f - t, 5);
				case Ease.InExpo:
					return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * t - 10.0);
				case Ease.OutExpo:
					return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
				case Ease.OutCirc:
					return (float)Math.Sqrt(Math.Max(0.0, 1.0 - (t - 1.0) * (t - 1.0)));
				case Ease.OutElastic:
					if (t <= 0f) return 0f;
					if (t >= 1f) return 1f;
					return (float)(Math.Pow(2.0, -10.0 * t) * Math.Sin((t * 10.0 - 0.75) * (2.0 * Math.PI / 3.0)) + 1.0);
				case Ease.InBack:
					return (BackOvershoot + 1f) * t * t * t - BackOvershoot * t * t;
				case Ease.OutBack:
					{
						float u = t - 1f;
						return 1f + (BackOvershoot + 1f) * u * u * u + BackOvershoot * u * u;
					}
				case Ease.OutBounce:
					return OutBounce(t);
				// Eases with no case here, such as InOutQuad or InBounce, come out linear in this
				// stub, whereas DOTween gives each its own curve.
				default:
					return t;
			}
		}

		static float Pow(float v, int n)
		{
			float r = 1f;
			for (int i = 0; i < n; i++)
			{
				r *= v;
			}
			return r;
		}

		static float OutBounce(float t)
		{
			const float n = 7.5625f;
			const float d = 2.75f;
			if (t < 1f / d)
			{
				return n * t * t;
			}
			if (t < 2f / d)
			{
				t -= 1.5f / d;
				return n * t * t + 0.75f;
			}
			if (t < 2.5f / d)
			{
				t -= 2.25f / d;
				return n * t * t + 0.9375f;
			}
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}
	}
}
