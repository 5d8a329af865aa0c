using DRAVOLIN;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and its music. Music loops on the manager's own audio source, at the
/// music volume; every other sound gets an audio source of its own, at the sound-effects volume
/// times the volume asked for. A sound belongs to the scene it started in and is removed when
/// it ends (a looping one lasts until its caller stops it), unless it is kept between scenes.
/// The manager itself is kept across scene loads.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	/// <summary>The output group a sound is meant for. MUSIC and Music are music; the rest are sound effects.</summary>
	public enum SoundMangerAudiomixers
	{
		FX,
		SFX,
		UI,
		HUD,
		FX_Master,
		UI_SFX,
		Music,
		Fight,
		ui,
		Ui,
		GameSFX,
		FXS,
		FXCombat,
		DialogueVolume,
		Alert,
		kUIBack,
		kUI,
		Wheel,
		MUSIC,
		INTERFACE_SFX,
		INTERFACE,
		GUI,
		FXSounds,
		CITY_EFFECTS,
		Building,
		ingame,
		VOICES,
		TrainingArena,
		SoundFx,
		Presentation,
		Other,
		NEURON,
		MENU,
		FightersAmbience,
		FIGHTERS,
		Effects_voice,
		COLLECT,
		CITY,
		Buildings,
		BUILDING,
		BUBBLES
	}

	public float defaultFXVolume = 1f;
	public float defaultMusicVolume = 1f;

	private float m_fxVolume;
	private float m_musicVolume;
	private AudioSource m_music;

	private void Awake()
	{
		m_fxVolume = defaultFXVolume;
		m_musicVolume = defaultMusicVolume;
		m_music = gameObject.AddComponent<AudioSource>();
		m_music.loop = true;
		m_music.volume = m_musicVolume;
	}

	/// <summary>Loops _clip as the music; the music already playing is replaced, unless it is the same clip.</summary>
	public void PlayMusic(AudioClip _clip)
	{
		if (m_music.clip == _clip && m_music.isPlaying)
		{
			return;
		}
		m_music.Stop();
		m_music.clip = _clip;
		m_music.volume = m_musicVolume;
		if (_clip != null)
		{
			m_music.Play();
		}
	}

	public float GetMusicVolume()
	{
		return m_musicVolume;
	}

	public void SetMusicVolume(float _volume)
	{
		m_musicVolume = _volume;
		m_music.volume = _volume;
	}

	/// <summary>Sets the volume of the sound effects played from now on.</summary>
	public void SetFXVolume(float _volume)
	{
		m_fxVolume = _volume;
	}

	public AudioSource Play2DSound(AudioClip _clip, SoundMangerAudiomixers _mixer = SoundMangerAudiomixers.FX)
	{
		return Play(_clip, false, Vector3.zero, false, 1f, 1f, _mixer, false);
	}

	public AudioSource Play2DSound(AudioClip _clip, float _pitch, SoundMangerAudiomixers _mixer = SoundMangerAudiomixers.FX)
	{
		return Play(_clip, false, Vector3.zero, false, 1f, _pitch, _mixer, false);
	}

	/// <summary>With _keepBetweenScenes the sound goes on through a scene load (as a scene transition's does).</summary>
	public AudioSource Play2DSound(AudioClip _clip, bool _loop, float _volume, float _pitch, SoundMangerAudiomixers _mixer, bool _keepBetweenScenes = false)
	{
		return Play(_clip, false, Vector3.zero, _loop, _volume, _pitch, _mixer, _keepBetweenScenes);
	}

	public AudioSource Play3DSound(AudioClip _clip, Vector3 _position, SoundMangerAudiomixers _mixer = SoundMangerAudiomixers.FX)
	{
		return Play(_clip, true, _position, false, 1f, 1f, _mixer, false);
	}

	public AudioSource Play3DSound(AudioClip _clip, Vector3 _position, float _pitch, SoundMangerAudiomixers _mixer = SoundMangerAudiomixers.FX)
	{
		return Play(_clip, true, _position, false, 1f, _pitch, _mixer, false);
	}

	/// <summary>A looping sound plays until the caller stops the returned source.</summary>
	public AudioSource Play3DSound(AudioClip _clip, Vector3 _position, bool _loop, float _volume, float _pitch, SoundMangerAudiomixers _mixer)
	{
		return Play(_clip, true, _position, _loop, _volume, _pitch, _mixer, false);
	}

	/// <summary>
	/// Plays _clip on a new audio source: at _position and fully positional for a 3D sound,
	/// not positional for a 2D one. Returns null for a null clip. _pitch is what the caller
	/// asks for; the engine's audio source here has no pitch to set.
	/// </summary>
	private AudioSource Play(AudioClip _clip, bool _is3D, Vector3 _position, bool _loop, float _volume, float _pitch, SoundMangerAudiomixers _mixer, bool _keepBetweenScenes)
	{
		if (_clip == null)
		{
			return null;
		}

		GameObject soundObject = new GameObject(_clip.name);
		if (_keepBetweenScenes)
		{
			soundObject.transform.SetParent(transform, false);
		}
		soundObject.transform.position = _position;

		AudioSource source = soundObject.AddComponent<AudioSource>();
		source.clip = _clip;
		source.loop = _loop;
		source.spatialBlend = _is3D ? 1f : 0f;
		bool isMusic = _mixer == SoundMangerAudiomixers.MUSIC || _mixer == SoundMangerAudiomixers.Music;
		source.volume = _volume * (isMusic ? m_musicVolume : m_fxVolume);
		source.Play();

		if (!_loop)
		{
			Destroy(soundObject, _clip.length);
		}
		return source;
	}
}
