// Stand-in for the Unity engine's UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode). Scenes are loaded by
// name; their files are engine data and are not written here, so a loaded scene holds what code creates in it (for
// example from a sceneLoaded handler). A load happens at the start of the next frame: a Single load destroys every
// object not kept by DontDestroyOnLoad, then activeSceneChanged and sceneLoaded fire, then the
// OnLevelWasLoaded message reaches every behaviour that has woken, active or hidden since. The start is in scene "Splash".
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	internal sealed class SceneData
	{
		static int s_NextHandle;
		internal readonly int m_Handle = ++s_NextHandle;
		internal readonly string m_Name;
		internal readonly int m_BuildIndex;
		internal bool m_Loaded = true;

		internal SceneData(string name, int buildIndex)
		{
			m_Name = name;
			m_BuildIndex = buildIndex;
		}
	}

	public struct Scene
	{
		readonly SceneData m_Data;

		internal Scene(SceneData data) { m_Data = data; }

		public int handle { get { return m_Data != null ? m_Data.m_Handle : 0; } }
		public string name { get { return m_Data != null ? m_Data.m_Name : null; } }
		public int buildIndex { get { return m_Data != null ? m_Data.m_BuildIndex : -1; } }
		public bool IsValid() { return m_Data != null; }

		public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
		public override bool Equals(object other) { return other is Scene && (Scene)other == this; }
		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		const string FirstScene = "Splash";
		static readonly List<string> s_BuildOrder = new List<string> { FirstScene };
		static readonly List<SceneData> s_Loaded = new List<SceneData>();
		static readonly List<SceneOperation> s_Queue = new List<SceneOperation>();
		internal static SceneData s_Active;
		internal static readonly SceneData s_DontDestroyScene = new SceneData("DontDestroyOnLoad", -1);

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		static SceneManager() { ResetScenes(); }

		internal static void ResetScenes()
		{
			s_Loaded.Clear();
			s_Queue.Clear();
			s_Active = new SceneData(FirstScene, 0);
			s_Loaded.Add(s_Active);
		}

		/// <summary>Build index of a scene: "Splash" is 0, the others are numbered as they are first named.</summary>
		static int BuildIndex(string name)
		{
			int i = s_BuildOrder.IndexOf(name);
			if (i < 0)
			{
				s_BuildOrder.Add(name);
				i = s_BuildOrder.Count - 1;
			}
			return i;
		}

		public static Scene GetActiveScene() { return new Scene(s_Active); }

		public static Scene GetSceneByName(string name) { return new Scene(s_Loaded.FirstOrDefault(s => s.m_Name == name)); }

		public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(sceneBuildIndex); }

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= s_BuildOrder.Count)
			{
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded.");
				return null;
			}
			return LoadSceneAsync(s_BuildOrder[sceneBuildIndex], LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			SceneOperation op = new SceneOperation(sceneName, mode, null);
			s_Queue.Add(op);
			EngineLoop.s_Operations.Add(op);
			return op;
		}

		static void Unload(SceneData d)
		{
			foreach (GameObject go in EngineLoop.LiveObjects().Where(g => g.transform.parent == null && g.m_Scene == d).ToArray())
				EngineLoop.DestroyNow(go);
			s_Loaded.Remove(d);
			d.m_Loaded = false;
			Raise(() => sceneUnloaded?.Invoke(new Scene(d)));
		}

		/// <summary>Calls an event's handlers, logging an exception as the engine does.</summary>
		static void Raise(Action raise)
		{
			try { raise(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		sealed class SceneOperation : AsyncOperation
		{
			readonly string m_Name;
			readonly LoadSceneMode m_Mode;
			readonly SceneData m_Unload;

			internal SceneOperation(string name, LoadSceneMode mode, SceneData unload)
			{
				m_Name = name;
				m_Mode = mode;
				m_Unload = unload;
			}

			/// <summary>Scene operations run one at a time, in order; a load waits at 0.9 while activation is not allowed.</summary>
			internal override bool Poll()
			{
				if (s_Queue.Count == 0 || s_Queue[0] != this)
					return false;
				if (m_Unload == null && !allowSceneActivation)
				{
					progress = 0.9f;
					return false;
				}
				s_Queue.RemoveAt(0);
				if (m_Unload != null)
				{
					Unload(m_Unload);
					if (s_Active == m_Unload && s_Loaded.Count > 0)
						SetActive(s_Loaded[0]);
				}
				else
				{
					if (m_Mode == LoadSceneMode.Single)
						foreach (SceneData d in s_Loaded.ToArray())
							Unload(d);
					SceneData scene = new SceneData(m_Name, BuildIndex(m_Name));
					s_Loaded.Add(scene);
					if (m_Mode == LoadSceneMode.Single)
					{
						Time.LevelLoaded();
						SetActive(scene);
					}
					Raise(() => sceneLoaded?.Invoke(new Scene(scene), m_Mode));
					if (m_Mode == LoadSceneMode.Single)
						SendLevelWasLoaded(scene.m_BuildIndex);
				}
				Finish();
				return true;
			}

			/// <summary>The engine's OnLevelWasLoaded(int) message, once a scene is loaded, to every behaviour that has woken,
			/// on an active object or on one hidden since (a kept HUD or map hides its root outside its scene and shows it
			/// again on this message).</summary>
			static void SendLevelWasLoaded(int buildIndex)
			{
				foreach (MonoBehaviour mb in EngineLoop.LiveObjects().SelectMany(g => g.Live()).OfType<MonoBehaviour>().Where(b => b.m_Awoken).ToArray())
				{
					System.Reflection.MethodInfo m = Messages.Find(mb.GetType(), "OnLevelWasLoaded");
					if (m != null && m.GetParameters().Length == 1)
						Messages.Call(mb, m, new object[] { buildIndex });
				}
			}

			static void SetActive(SceneData scene)
			{
				SceneData old = s_Active;
				s_Active = scene;
				Raise(() => activeSceneChanged?.Invoke(new Scene(old), new Scene(scene)));
			}
		}
	}
}
