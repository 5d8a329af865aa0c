using UnityEngine;

/// <summary>
/// class that can be used in different projects to achieve different behaviors in the animation of projectile hitting points
/// </summary>
public class FXHitContainerBase : MonoBehaviour
{

	public GameObject GetParticles(GameObject _objectHit)
	{
		return _objectHit;
	}

	public AudioClip GetSoundClip(AudioClip _clipToReturn)
	{
		return _clipToReturn;
	}

	public AudioClip GetSoundClip(AudioClip[] _clipToReturn)
	{
		// The int Random.Range excludes its maximum, so every index can be picked. An empty array
		// throws.
		return _clipToReturn[Random.Range(0, _clipToReturn.Length)];
	}

}
