// Stand-in for DOTween's shortcut extensions (DG.Tweening: ShortcutExtensions and the UI/sprite modules): tweens built
// straight on engine objects, with the object as the tween's target (so DOKill and DOTween.Kill(target) find them).
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		#region Transform

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.Create<Vector3, Vector3, VectorOptions>(() => target.position, x => target.position = x, endValue, duration, new Vector3Plugin(Vector3Plugin.AllAxes, snapping), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.Create<Vector3, Vector3, VectorOptions>(() => target.localPosition, x => target.localPosition = x, endValue, duration, new Vector3Plugin(Vector3Plugin.AllAxes, snapping), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.Create<Vector3, Vector3, VectorOptions>(() => target.localPosition, x => target.localPosition = x, new Vector3(endValue, 0f, 0f), duration, new Vector3Plugin(Vector3Plugin.AxisX, snapping), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.Create<Vector3, Vector3, VectorOptions>(() => target.localPosition, x => target.localPosition = x, new Vector3(0f, endValue, 0f), duration, new Vector3Plugin(Vector3Plugin.AxisY, snapping), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Create<Vector3, Vector3, VectorOptions>(() => target.localScale, x => target.localScale = x, endValue, duration, new Vector3Plugin(Vector3Plugin.AllAxes, false), target);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
		{
			return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
		}

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return DOTween.Create<Quaternion, Vector3, QuaternionOptions>(() => target.rotation, x => target.rotation = x, endValue, duration, new RotationPlugin(mode), target);
		}

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return DOTween.Create<Quaternion, Vector3, QuaternionOptions>(() => target.localRotation, x => target.localRotation = x, endValue, duration, new RotationPlugin(mode), target);
		}

		/// <summary>Punches the scale towards scale + punch and back, vibrato times, ending at the start scale.</summary>
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			TweenerCore<Vector3, Vector3, VectorOptions> t = DOTween.Create<Vector3, Vector3, VectorOptions>(() => target.localScale, x => target.localScale = x, punch, duration, new PunchPlugin(vibrato, elasticity), target);
			t.easeType = Ease.Linear;
			return t;
		}

		/// <summary>Shakes the position by up to strength, ending where it started.</summary>
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false)
		{
			TweenerCore<Vector3, Vector3, VectorOptions> t = DOTween.Create<Vector3, Vector3, VectorOptions>(() => target.position, x => target.position = x, strength, duration, new ShakePlugin(duration, strength, vibrato, randomness, snapping), target);
			t.easeType = Ease.Linear;
			return t;
		}

		#endregion

		#region RectTransform

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return DOTween.Create<Vector2, Vector2, VectorOptions>(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, new Vector2Plugin(snapping), target);
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return DOTween.Create<Vector2, Vector2, VectorOptions>(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration, new Vector2Plugin(snapping), target);
		}

		#endregion

		#region Colour and alpha

		public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return DOTween.Create<float, float, FloatOptions>(() => target.alpha, x => target.alpha = x, endValue, duration, new FloatPlugin(false), target);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
		{
			return DOTween.Create<Color, Color, ColorOptions>(() => target.color, x => target.color = x, new Color(0f, 0f, 0f, endValue), duration, new ColorPlugin(true), target);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
		{
			return DOTween.Create<Color, Color, ColorOptions>(() => target.color, x => target.color = x, endValue, duration, new ColorPlugin(false), target);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return DOTween.Create<Color, Color, ColorOptions>(() => target.color, x => target.color = x, new Color(0f, 0f, 0f, endValue), duration, new ColorPlugin(true), target);
		}

		/// <summary>Fades the material's main colour ("_Color").</summary>
		public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration)
		{
			return DOTween.Create<Color, Color, ColorOptions>(() => target.color, x => target.color = x, new Color(0f, 0f, 0f, endValue), duration, new ColorPlugin(true), target);
		}

		/// <summary>Tweens the material's main colour ("_Color").</summary>
		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration)
		{
			return DOTween.Create<Color, Color, ColorOptions>(() => target.color, x => target.color = x, endValue, duration, new ColorPlugin(false), target);
		}

		/// <summary>Tweens a float property of the material's shader.</summary>
		public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, string property, float duration)
		{
			// DOTween's DOFloat returns null when the material has no such property, logging a
			// warning when logging allows; this stub makes no HasProperty check and always builds
			// the tween.
			return DOTween.Create<float, float, FloatOptions>(() => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration, new FloatPlugin(false), target);
		}

		#endregion

		#region Other components

		public static TweenerCore<float, float, FloatOptions> DOFieldOfView(this Camera target, float endValue, float duration)
		{
			return DOTween.Create<float, float, FloatOptions>(() => target.fieldOfView, x => target.fieldOfView = x, endValue, duration, new FloatPlugin(false), target);
		}

		public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.Create<float, float, FloatOptions>(() => target.value, x => target.value = x, endValue, duration, new FloatPlugin(snapping), target);
		}

		#endregion

		#region Control by target

		/// <summary>Kills the tweens on this component (completing them first when complete is true); returns how many.</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		/// <summary>Kills the tweens on this material (completing them first when complete is true); returns how many.</summary>
		public static int DOKill(this Material target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		#endregion
	}
}
