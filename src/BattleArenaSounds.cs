/*
 * Holds the arena's crowd and ambience sources and an entry jingle, reached through a static
 * Instance that Awake sets and OnDestroy clears.
 */
using UnityEngine;

public class BattleArenaSounds : MonoBehaviour
{
	public AudioSource crowd;

	public AudioSource ambience;

	public AudioClip enterJingle;

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	public void StopCrowd()
	{
		// The crowd object is deactivated rather than the source stopped, and a missing crowd is
		// skipped.
		if (crowd != null)
		{
			crowd.gameObject.SetActive(false);
		}
	}

	public void PlayArenaJingle()
	{
		SoundManager.Instance.Play2DSound(enterJingle, SoundManager.SoundMangerAudiomixers.Music);
	}

	public static BattleArenaSounds Instance
	{
		get;
		private set;
	}
}
