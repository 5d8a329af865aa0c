// Stand-in for MiniJSON (MiniJSON): the game imports this namespace but uses nothing from it; the placeholder type lets the
// using compile.
namespace MiniJSON
{
	internal static class NamespacePlaceholder
	{
	}
}
