using UnityEngine;

namespace DRAVOLIN
{
	/// <summary>
	/// One component of type T for the whole game: the one already in the scene, or else one made
	/// on a new GameObject that is kept across scene loads. Reached as Instance or instance.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T s_instance;

		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = FindObjectOfType<T>();
					if (s_instance == null)
					{
						GameObject go = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(go);
						s_instance = go.AddComponent<T>();
					}
				}
				return s_instance;
			}
		}

		public static T instance
		{
			get
			{
				return Instance;
			}
		}
	}
}
