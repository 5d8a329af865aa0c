// Stand-in for SimpleJSON (SimpleJSON): the game imports this namespace but uses nothing from it; the placeholder type lets the
// using compile.
namespace SimpleJSON
{
	internal static class NamespacePlaceholder
	{
	}
}
