// Stand-in for I2 Localization (I2.Loc): the game imports this namespace but uses nothing from it; the placeholder type lets the
// using compile.
namespace I2.Loc
{
	internal static class NamespacePlaceholder
	{
	}
}
