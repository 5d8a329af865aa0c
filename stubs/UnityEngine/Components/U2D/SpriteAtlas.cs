// Stand-in for the Unity engine's sprite atlases (UnityEngine.U2D): SpriteAtlas is an asset with no content here;
// SpriteAtlasManager.atlasRequested is the event late-bound atlases are requested through (the
// stand-in never raises it: no sprite here waits on an atlas).
using System;
namespace UnityEngine.U2D
{
	public class SpriteAtlas : Object
	{
	}

	public static class SpriteAtlasManager
	{
		public static event Action<string, Action<SpriteAtlas>> atlasRequested;
	}
}
