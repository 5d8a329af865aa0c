// Stand-in for Doozy UI (Doozy.Engine.UI): the game imports this namespace but uses nothing from it; the placeholder type lets the
// using compile.
namespace Doozy.Engine.UI
{
	internal static class NamespacePlaceholder
	{
	}
}
