using UnityEngine;

/// <summary>
/// Resource feedback of the HUD: a burst of the resource's particles at the point where the
/// resource was earned, heading for its counter.
/// </summary>
public class ResourcesParticlesFeedback : MonoBehaviour
{
	public GameObject particlesPrefab;

	public void Launch(ResourceTypes _resource, Vector3 _from, Transform _target, int _quantity)
	{
		if (particlesPrefab == null || _quantity <= 0)
			return;

		ParticleSystemManager.Instance.Emit(particlesPrefab, _from, (_target.position - _from).normalized);
	}
}
