using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out copies of registered prefabs. Copies are not given back to it, so each Get makes a
/// new one.
/// </summary>
public class PoolManager
{
	private static PoolManager s_instance;

	private HashSet<GameObject> m_registered = new HashSet<GameObject>();

	public static PoolManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new PoolManager();
			}
			return s_instance;
		}
	}

	public void Register(GameObject _prefab)
	{
		m_registered.Add(_prefab);
	}

	/// <summary>
	/// Returns component T of a new copy of _prefab placed at _position and _rotation. A prefab
	/// not registered yet is registered first.
	/// </summary>
	public static T Get<T>(GameObject _prefab, Vector3 _position, Quaternion _rotation) where T : Component
	{
		Instance.Register(_prefab);
		GameObject copy = Object.Instantiate(_prefab, _position, _rotation);
		return copy.GetComponent<T>();
	}
}
