// Stand-in for the Unity engine's audio (UnityEngine, UnityEngine.Audio): AudioSource, AudioListener,
// AudioClip and AudioMixerGroup keep what is set on them; nothing plays, so a source is never playing.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float spatialBlend { get; set; }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

		/// Nothing plays: playback ends as soon as it starts.
		public bool isPlaying => false;

		public void Play()
		{
		}

		public void Stop()
		{
		}
	}

	public sealed class AudioListener : Behaviour
	{
	}

	/// A sound asset with no samples here: its length is 0.
	public sealed class AudioClip : Object
	{
		public float length => 0f;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}
}
