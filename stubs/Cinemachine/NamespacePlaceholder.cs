// Stand-in for Cinemachine (Cinemachine): the game imports this namespace but uses nothing from it; the placeholder type lets the
// using compile.
namespace Cinemachine
{
	internal static class NamespacePlaceholder
	{
	}
}
