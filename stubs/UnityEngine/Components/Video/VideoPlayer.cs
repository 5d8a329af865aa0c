// Stand-in for the Unity engine's VideoPlayer (UnityEngine.Video): the game only holds references to
// it, so it is a component with nothing to play.
namespace UnityEngine.Video
{
	public sealed class VideoPlayer : Behaviour
	{
	}
}
