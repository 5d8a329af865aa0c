// Stand-in for More Effective Coroutines (MovementEffects): the game imports this namespace but uses nothing from it; the placeholder type lets the
// using compile.
namespace MovementEffects
{
	internal static class NamespacePlaceholder
	{
	}
}
