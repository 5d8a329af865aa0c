// Stand-in for Wooga's Unity framework (Wooga.UnityFramework): the game imports this namespace but uses nothing from it; the placeholder type lets the
// using compile.
namespace Wooga.UnityFramework
{
	internal static class NamespacePlaceholder
	{
	}
}
