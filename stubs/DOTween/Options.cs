// Stand-in for DOTween's plug-in options (DG.Tweening.Plugins.Options): the third type argument of TweenerCore.
namespace DG.Tweening.Plugins.Options
{
	public struct FloatOptions
	{
	}

	public struct VectorOptions
	{
	}

	public struct ColorOptions
	{
	}

	public struct QuaternionOptions
	{
	}

	public struct NoOptions
	{
	}
}

namespace DG
{
	// SkillCombatInfo.cs imports the bare DG namespace; this placeholder makes that using compile.
	internal static class NamespacePlaceholder
	{
	}
}
