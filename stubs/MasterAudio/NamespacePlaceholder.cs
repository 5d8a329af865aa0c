// Stand-in for MasterAudio (DarkTonic.MasterAudio): the game imports this namespace but uses nothing from it; the placeholder type lets the
// using compile.
namespace DarkTonic.MasterAudio
{
	internal static class NamespacePlaceholder
	{
	}
}
