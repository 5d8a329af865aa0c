// Stand-in for the Sabresaurus save-system demo (Sabresaurus.SaveSystemDemo): the game imports this namespace but uses nothing from it; the placeholder type lets the
// using compile.
namespace Sabresaurus.SaveSystemDemo
{
	internal static class NamespacePlaceholder
	{
	}
}
