using System.Collections.Generic;
using DRAVOLIN;
using UnityEngine;

/// <summary>
/// Shows particle effects from prefabs. Each prefab gets one copy, made the first time it is
/// cached or shown and kept under the manager across scene loads; showing the effect again moves
/// that copy and restarts it. With force3DSound the copy's sounds are made fully positional.
/// </summary>
public class ParticleSystemManager : Singleton<ParticleSystemManager>
{
	private Dictionary<GameObject, GameObject> m_copies = new Dictionary<GameObject, GameObject>();

	/// <summary>Makes the prefab's copy now, so showing it later does not have to.</summary>
	public void CacheParticleSystem(GameObject _prefab, bool force3DSound = false)
	{
		GameObject copy = GetCopy(_prefab, force3DSound);
		copy.SetActive(false);
	}

	/// <summary>
	/// Shows the effect at _position. _adaptScale is for effects over UI icons; particles draw
	/// nothing here, so the copy keeps the prefab's scale.
	/// </summary>
	public void Emit(GameObject _prefab, Vector3 _position, bool force3DSound = false, bool adaptScale = false)
	{
		Show(_prefab, _position, _prefab.transform.rotation, force3DSound);
	}

	/// <summary>Shows the effect at _position, facing _direction.</summary>
	public void Emit(GameObject _prefab, Vector3 _position, Vector3 _direction, bool force3DSound = false)
	{
		Show(_prefab, _position, Quaternion.LookRotation(_direction), force3DSound);
	}

	public void Play(GameObject _prefab, Vector3 _position, bool force3DSound = false)
	{
		Show(_prefab, _position, _prefab.transform.rotation, force3DSound);
	}

	/// <summary>Shows the effect at _position, facing _direction.</summary>
	public void Play(GameObject _prefab, Vector3 _position, Vector3 _direction, bool force3DSound = false)
	{
		Show(_prefab, _position, Quaternion.LookRotation(_direction), force3DSound);
	}

	private void Show(GameObject _prefab, Vector3 _position, Quaternion _rotation, bool force3DSound)
	{
		if (_prefab == null)
		{
			return;
		}
		GameObject copy = GetCopy(_prefab, force3DSound);
		copy.transform.position = _position;
		copy.transform.rotation = _rotation;
		copy.SetActive(true);
		foreach (ParticleSystem particles in copy.GetComponentsInChildren<ParticleSystem>())
		{
			particles.Stop();
			particles.Play();
		}
		foreach (AudioSource sound in copy.GetComponentsInChildren<AudioSource>())
		{
			sound.Play();
		}
	}

	private GameObject GetCopy(GameObject _prefab, bool force3DSound)
	{
		GameObject copy;
		if (!m_copies.TryGetValue(_prefab, out copy) || copy == null)
		{
			copy = Instantiate(_prefab, transform);
			m_copies[_prefab] = copy;
		}
		if (force3DSound)
		{
			foreach (AudioSource sound in copy.GetComponentsInChildren<AudioSource>(true))
			{
				sound.spatialBlend = 1f;
			}
		}
		return copy;
	}
}
