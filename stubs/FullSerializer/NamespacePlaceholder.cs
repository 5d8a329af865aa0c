// Stand-in for FullSerializer (FullSerializer): the game imports this namespace but uses nothing from it; the placeholder type lets the
// using compile.
namespace FullSerializer
{
	internal static class NamespacePlaceholder
	{
	}
}
