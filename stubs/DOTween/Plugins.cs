// Stand-in for DOTween's value plug-ins (DG.Tweening.Plugins): how each kind of value is read, offset and interpolated
// (floats, ints, vectors, colours, alpha only, rotations, punches and shakes).
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Plugins
{
	internal abstract class TweenPlugin<T1, T2>
	{
		/// <summary>The start value for the value the getter reads now.</summary>
		internal abstract T2 FromCurrent(T1 current);

		/// <summary>a offset by b (relative tweens).</summary>
		internal abstract T2 Add(T2 a, T2 b);

		internal virtual void OnStartup(T2 start, T2 end)
		{
		}

		/// <summary>The value at eased progress t (0 = start, 1 = end).</summary>
		internal abstract T1 Evaluate(DOGetter<T1> getter, T2 start, T2 end, float t);

		internal static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		internal static float Snap(float v, bool snapping)
		{
			return snapping ? (float)Math.Round(v) : v;
		}
	}

	internal sealed class FloatPlugin : TweenPlugin<float, float>
	{
		readonly bool snapping;

		internal FloatPlugin(bool snapping)
		{
			this.snapping = snapping;
		}

		internal override float FromCurrent(float current)
		{
			return current;
		}

		internal override float Add(float a, float b)
		{
			return a + b;
		}

		internal override float Evaluate(DOGetter<float> getter, float start, float end, float t)
		{
			return Snap(Lerp(start, end, t), snapping);
		}
	}

	internal sealed class IntPlugin : TweenPlugin<int, int>
	{
		internal override int FromCurrent(int current)
		{
			return current;
		}

		internal override int Add(int a, int b)
		{
			return a + b;
		}

		internal override int Evaluate(DOGetter<int> getter, int start, int end, float t)
		{
			return (int)Math.Round(start + (end - start) * (double)t);
		}
	}

	internal sealed class Vector2Plugin : TweenPlugin<Vector2, Vector2>
	{
		readonly bool snapping;

		internal Vector2Plugin(bool snapping)
		{
			this.snapping = snapping;
		}

		internal override Vector2 FromCurrent(Vector2 current)
		{
			return current;
		}

		internal override Vector2 Add(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x + b.x, a.y + b.y);
		}

		internal override Vector2 Evaluate(DOGetter<Vector2> getter, Vector2 start, Vector2 end, float t)
		{
			return new Vector2(Snap(Lerp(start.x, end.x, t), snapping), Snap(Lerp(start.y, end.y, t), snapping));
		}
	}

	/// <summary>Vector3 values; axis 1 or 2 animates only x or y and leaves the other axes as they are.</summary>
	internal sealed class Vector3Plugin : TweenPlugin<Vector3, Vector3>
	{
		/// <summary>
		/// Only x or y can be animated alone here. DOTween's AxisConstraint also lets z be chosen,
		/// which this stub does not support.
		/// </summary>
		internal const int AllAxes = 0;
		internal const int AxisX = 1;
		internal const int AxisY = 2;

		readonly int axis;
		readonly bool snapping;

		internal Vector3Plugin(int axis, bool snapping)
		{
			this.axis = axis;
			this.snapping = snapping;
		}

		internal override Vector3 FromCurrent(Vector3 current)
		{
			return current;
		}

		internal override Vector3 Add(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		internal override Vector3 Evaluate(DOGetter<Vector3> getter, Vector3 start, Vector3 end, float t)
		{
			if (axis == AxisX)
			{
				Vector3 v = getter();
				v.x = Snap(Lerp(start.x, end.x, t), snapping);
				return v;
			}
			if (axis == AxisY)
			{
				Vector3 v = getter();
				v.y = Snap(Lerp(start.y, end.y, t), snapping);
				return v;
			}
			return new Vector3(Snap(Lerp(start.x, end.x, t), snapping), Snap(Lerp(start.y, end.y, t), snapping), Snap(Lerp(start.z, end.z, t), snapping));
		}
	}

	/// <summary>Colours; alphaOnly tweens the alpha and keeps the colour the getter reads.</summary>
	internal sealed class ColorPlugin : TweenPlugin<Color, Color>
	{
		readonly bool alphaOnly;

		internal ColorPlugin(bool alphaOnly)
		{
			this.alphaOnly = alphaOnly;
		}

		internal override Color FromCurrent(Color current)
		{
			return current;
		}

		internal override Color Add(Color a, Color b)
		{
			return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
		}

		internal override Color Evaluate(DOGetter<Color> getter, Color start, Color end, float t)
		{
			if (alphaOnly)
			{
				Color c = getter();
				c.a = Lerp(start.a, end.a, t);
				return c;
			}
			return new Color(Lerp(start.r, end.r, t), Lerp(start.g, end.g, t), Lerp(start.b, end.b, t), Lerp(start.a, end.a, t));
		}
	}

	/// <summary>Rotations given as Euler angles.</summary>
	internal sealed class RotationPlugin : TweenPlugin<Quaternion, Vector3>
	{
		readonly RotateMode mode;
		Vector3 fastEnd;

		internal RotationPlugin(RotateMode mode)
		{
			this.mode = mode;
		}

		internal override Vector3 FromCurrent(Quaternion current)
		{
			return current.eulerAngles;
		}

		internal override Vector3 Add(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		internal override void OnStartup(Vector3 start, Vector3 end)
		{
			// Fast: each axis turns the short way round (at most 180 degrees).
			fastEnd = new Vector3(start.x + DeltaAngle(start.x, end.x), start.y + DeltaAngle(start.y, end.y), start.z + DeltaAngle(start.z, end.z));
		}

		internal override Quaternion Evaluate(DOGetter<Quaternion> getter, Vector3 start, Vector3 end, float t)
		{
			switch (mode)
			{
				case RotateMode.LocalAxisAdd:
					return Quaternion.Euler(start) * Quaternion.Euler(new Vector3(end.x * t, end.y * t, end.z * t));
				case RotateMode.FastBeyond360:
					return Quaternion.Euler(new Vector3(Lerp(start.x, end.x, t), Lerp(start.y, end.y, t), Lerp(start.z, end.z, t)));
				// WorldAxisAdd also lands here and turns like Fast, whereas DOTween adds that
				// rotation about the world axes.
				default:
					return Quaternion.Euler(new Vector3(Lerp(start.x, fastEnd.x, t), Lerp(start.y, fastEnd.y, t), Lerp(start.z, fastEnd.z, t)));
			}
		}

		static float DeltaAngle(float from, float to)
		{
			float d = (to - from) % 360f;
			if (d > 180f)
			{
				d -= 360f;
			}
			else if (d < -180f)
			{
				d += 360f;
			}
			return d;
		}
	}

	/// <summary>A punch: the value swings towards start + punch and back, vibrato times, dying out to the start value.</summary>
	internal sealed class PunchPlugin : TweenPlugin<Vector3, Vector3>
	{
		readonly int vibrato;
		readonly float elasticity;

		internal PunchPlugin(int vibrato, float elasticity)
		{
			this.vibrato = Math.Max(1, vibrato);
			this.elasticity = Math.Max(0f, Math.Min(1f, elasticity));
		}

		internal override Vector3 FromCurrent(Vector3 current)
		{
			return current;
		}

		internal override Vector3 Add(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		internal override Vector3 Evaluate(DOGetter<Vector3> getter, Vector3 start, Vector3 punch, float t)
		{
			if (t >= 1f)
			{
				return start;
			}
			float swing = (float)Math.Sin(t * vibrato * Math.PI);
			if (swing < 0f)
			{
				swing *= elasticity;
			}
			float k = swing * (1f - t);
			return new Vector3(start.x + punch.x * k, start.y + punch.y * k, start.z + punch.z * k);
		}
	}

	/// <summary>A shake: the value jumps between random offsets within strength, shrinking to the start value at the end.</summary>
	internal sealed class ShakePlugin : TweenPlugin<Vector3, Vector3>
	{
		readonly Vector3[] offsets;
		readonly bool snapping;

		internal ShakePlugin(float duration, Vector3 strength, int vibrato, float randomness, bool snapping)
		{
			this.snapping = snapping;
			int count = Math.Max(2, (int)(Math.Max(1, vibrato) * duration) + 1);
			offsets = new Vector3[count + 1];
			// A fixed seed keeps runs repeatable.
			System.Random random = new System.Random(count);
			double angle = random.NextDouble() * 2.0 * Math.PI;
			for (int i = 0; i < count; i++)
			{
				float decay = 1f - (float)i / count;
				angle += Math.PI + (random.NextDouble() * 2.0 - 1.0) * randomness * Math.PI / 180.0;
				float x = (float)Math.Cos(angle) * strength.x * decay;
				float y = (float)Math.Sin(angle) * strength.y * decay;
				float z = (float)(random.NextDouble() * 2.0 - 1.0) * strength.z * decay;
				offsets[i] = new Vector3(x, y, z);
			}
			offsets[count] = new Vector3(0f, 0f, 0f);
			offsets[0] = new Vector3(0f, 0f, 0f);
		}

		internal override Vector3 FromCurrent(Vector3 current)
		{
			return current;
		}

		internal override Vector3 Add(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		internal override Vector3 Evaluate(DOGetter<Vector3> getter, Vector3 start, Vector3 strength, float t)
		{
			if (t >= 1f)
			{
				return start;
			}
			if (t < 0f)
			{
				t = 0f;
			}
			float f = t * (offsets.Length - 1);
			int i = (int)f;
			float k = f - i;
			Vector3 a = offsets[i];
			Vector3 b = offsets[Math.Min(i + 1, offsets.Length - 1)];
			return new Vector3(Snap(start.x + Lerp(a.x, b.x, k), snapping), Snap(start.y + Lerp(a.y, b.y, k), snapping), Snap(start.z + Lerp(a.z, b.z, k), snapping));
		}
	}
}
