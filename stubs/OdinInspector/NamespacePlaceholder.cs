// Stand-in for Odin Inspector (Sirenix.OdinInspector): the game imports this namespace but uses nothing from it; the placeholder type lets the
// using compile.
namespace Sirenix.OdinInspector
{
	internal static class NamespacePlaceholder
	{
	}
}
