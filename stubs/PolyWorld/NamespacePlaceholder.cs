// Stand-in for the PolyWorld asset (under a renamed namespace) (RalroRex.PolyWorld): the game imports this namespace but uses nothing from it; the placeholder type lets the
// using compile.
namespace RalroRex.PolyWorld
{
	internal static class NamespacePlaceholder
	{
	}
}
