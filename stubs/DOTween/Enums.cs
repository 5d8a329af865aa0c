// Stand-in for DOTween's enums (DG.Tweening): the ease curves, loop types and rotation modes the game names.
namespace DG.Tweening
{
	/// <summary>Ease curves; Unset means the default (OutQuad for tweens, Linear for sequences).</summary>
	public enum Ease
	{
		Unset,
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InQuad,
		OutQuad,
		InCubic,
		OutCubic,
		InQuart,
		OutQuart,
		InQuint,
		OutQuint,
		InExpo,
		OutExpo,
		OutCirc,
		OutElastic,
		InBack,
		OutBack,
		OutBounce
	}

	/// <summary>How a looping tween starts each new loop.</summary>
	public enum LoopType
	{
		Restart,
		Yoyo
	}

	/// <summary>How DORotate/DOLocalRotate reach their end value.</summary>
	public enum RotateMode
	{
		/// <summary>Shortest way to the end rotation.</summary>
		Fast,
		/// <summary>Euler angles tweened as given, so more than 360 degrees turn fully.</summary>
		FastBeyond360,
		/// <summary>The end value is added to the start rotation around the local axes.</summary>
		LocalAxisAdd
	}
}
