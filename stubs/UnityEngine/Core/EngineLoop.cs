// Stand-in for the Unity engine's player loop (UnityEngine): the engine's part of running frames, driven by the start
// program and the tests. Keeps the live objects, scripts, coroutines, delayed calls and pending destroys, and runs one
// frame at a time on a fixed time step so runs repeat exactly.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>Stand-in only: plays the engine's part of running frames.</summary>
	public static class EngineLoop
	{
		internal const float FrameTime = 1f / 30f;

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> s_Assets = new List<Object>();
		internal static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<DelayedCall> s_Invokes = new List<DelayedCall>();
		internal static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		/// <summary>Operations finished by the frame loop (scene loads, resource loads, web requests), polled at the start of each frame.</summary>
		internal static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
		static float s_FixedAccumulator;

		/// <summary>One frame: time advances, finished operations complete, Start on what is new, FixedUpdate,
		/// Update, delayed calls and coroutines, the animators' step, LateUpdate, OnGUI, end-of-frame waits, then what was
		/// destroyed goes.</summary>
		public static void Step()
		{
			Time.Advance(FrameTime);
			PollOperations();
			RunStarts();
			s_FixedAccumulator += Time.deltaTime;
			while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				s_FixedAccumulator -= Time.fixedDeltaTime;
				Time.fixedTime += Time.fixedDeltaTime;
				ForEachStarted(m => m.FixedUpdate);
			}
			ForEachStarted(m => m.Update);
			RunInvokes();
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (c.Ready() && !c.m_Owner.m_Destroyed)
					c.Resume();
			Animator.UpdateAll(Time.deltaTime);
			ForEachStarted(m => m.LateUpdate);
			GUI.BeginPass();
			ForEachStarted(m => m.OnGUI);
			GUI.EndPass();
			foreach (Coroutine c in s_Coroutines.Where(c => c.WaitsForEndOfFrame).ToArray())
				if (!c.m_Done && !c.m_Owner.m_Destroyed)
					c.Resume();
			RunDestroys();
			s_Coroutines.RemoveAll(c => c.m_Done);
			s_Objects.RemoveAll(o => o.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}

		/// <summary>Steps until done() holds or maxFrames frames have run; returns the frames run.</summary>
		public static int RunUntil(Func<bool> done, int maxFrames)
		{
			int frames = 0;
			while (frames < maxFrames && !done())
			{
				Step();
				frames++;
			}
			return frames;
		}

		/// <summary>
		/// Stand-in only: the player leaves the game for another app (paused) or comes back to it: the engine's
		/// OnApplicationPause(bool) message reaches every active behaviour.
		/// </summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
			{
				System.Reflection.MethodInfo m = Messages.Find(mb.GetType(), "OnApplicationPause");
				if (m != null && m.GetParameters().Length == 1)
					Messages.Call(mb, m, new object[] { paused });
			}
		}

		/// <summary>
		/// Stand-in only: an empty prefab, as an asset made in the editor would be: in no scene, and its scripts get no
		/// messages until Instantiate copies it. The start program builds the first scene's prefabs with it.
		/// </summary>
		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(true);
			go.m_IsAsset = true;
			go.m_Name = name;
			go.SetTransform(new Transform());
			return go;
		}

		/// <summary>
		/// Stand-in only: wakes a loaded scene's inactive roots as the engine does on a load: every root is in the scene
		/// (FindObjectOfType sees it) before the first Awake runs, then each root wakes in the order given. The start
		/// program builds a scene's roots with it.
		/// </summary>
		public static void ActivateSceneRoots(params GameObject[] roots)
		{
			foreach (GameObject root in roots)
				root.m_ActiveSelf = true;
			foreach (GameObject root in roots)
				Propagate(root, true);
		}

		/// <summary>For tests: destroys every object (DontDestroyOnLoad ones too, and what their OnDisable or
		/// OnDestroy creates), leaves one empty active scene, resets Time and Random and drops PlayerPrefs' in-memory
		/// copy.</summary>
		public static void Reset()
		{
			GameObject[] roots;
			while ((roots = LiveObjects().Where(g => g.transform.parent == null).ToArray()).Length > 0)
				foreach (GameObject go in roots)
					DestroyNow(go);
			foreach (Object o in s_Assets.ToArray())
				DestroyNow(o);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Assets.Clear();
			s_StartQueue.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_PendingDestroy.Clear();
			s_Operations.Clear();
			s_FixedAccumulator = 0f;
			SceneManager.ResetScenes();
			Time.ResetTime();
			Random.InitState(0);
			Input.ResetTap();
			PlayerPrefs.Drop();
			Resources.ClearCache();
			GUI.BeginPass();
			GUI.EndPass();
		}

		internal static IEnumerable<GameObject> LiveObjects() { return s_Objects.Where(o => !o.m_Destroyed).ToArray(); }

		static void ForEachStarted(Func<Messages, System.Reflection.MethodInfo> message)
		{
			int count = s_Behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (mb.m_Started && mb.m_OnEnableCalled && !mb.m_Destroyed)
					Messages.Send(mb, message(Messages.Of(mb.GetType())));
			}
		}

		static void RunStarts()
		{
			while (s_StartQueue.Count > 0)
			{
				MonoBehaviour[] batch = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					mb.m_StartQueued = false;
					if (mb.m_Destroyed || mb.m_Started || !mb.m_OnEnableCalled || DestroyDue(mb))
						continue;
					mb.m_Started = true;
					Messages.Send(mb, Messages.Of(mb.GetType()).Start);
				}
			}
		}

		static void RunInvokes()
		{
			foreach (DelayedCall d in s_Invokes.ToArray())
				if (!d.Run())
					s_Invokes.Remove(d);
		}

		static void PollOperations()
		{
			foreach (AsyncOperation op in s_Operations.ToArray())
				if (op.Poll())
					s_Operations.Remove(op);
		}

		/// <summary>True when the script, its object or a parent is to be destroyed at the end of this frame: as in the
		/// engine, a script destroyed before its first frame (e.g. from its Awake) never gets Start.</summary>
		static bool DestroyDue(MonoBehaviour mb)
		{
			foreach (KeyValuePair<Object, float> p in s_PendingDestroy)
				if (p.Value <= Time.time)
					for (Transform t = mb.transform; t != null; t = t.parent)
						if (p.Key == (Object)mb || p.Key == (Object)t.gameObject)
							return true;
			return false;
		}

		static void RunDestroys()
		{
			List<KeyValuePair<Object, float>> due = s_PendingDestroy.Where(p => p.Value <= Time.time).ToList();
			s_PendingDestroy.RemoveAll(p => p.Value <= Time.time);
			foreach (KeyValuePair<Object, float> p in due)
				DestroyNow(p.Key);
		}

		#region Activation and destruction
		/// <summary>Runs Awake/OnEnable (becoming active) or OnDisable (becoming inactive) through a hierarchy whose
		/// active state in the hierarchy has just changed; inactive objects also lose their coroutines.</summary>
		internal static void Propagate(GameObject go, bool active)
		{
			if (go.m_Destroyed || go.m_IsAsset || go.activeInHierarchy != active)
				return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed)
					continue;
				if (active)
				{
					if (go.activeInHierarchy)
						mb.Activate();
				}
				else
				{
					mb.CallOnDisable();
					StopCoroutines(mb);
				}
			}
			foreach (Transform child in go.transform.m_Children.ToArray())
				if (child.gameObject.m_ActiveSelf)
					Propagate(child.gameObject, active);
		}

		static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in s_Coroutines)
				if (c.m_Owner == mb)
					c.Stop();
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed)
				return;
			GameObject owner = obj as GameObject ?? (obj as Component)?.m_GameObject;
			if (owner != null && owner.m_IsAsset)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.m_Destroying)
					return;
				bool active = go.activeInHierarchy;
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
					g.m_Destroying = true;
				if (active)
					foreach (GameObject g in tree)
						foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
							mb.CallOnDisable();
				foreach (GameObject g in tree)
					foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
						if (mb.m_Awoken && !mb.m_Destroyed)
							Messages.Send(mb, Messages.Of(mb.GetType()).OnDestroy);
				Transform parent = go.transform.parent;
				if (parent != null)
					parent.m_Children.Remove(go.transform);
				go.transform.m_Parent = null;
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_Components)
						Kill(c);
					g.m_Destroyed = true;
				}
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null)
				{
					mb.CallOnDisable();
					if (mb.m_Awoken)
						Messages.Send(mb, Messages.Of(mb.GetType()).OnDestroy);
				}
				if (comp.m_GameObject != null)
					comp.m_GameObject.m_Components.Remove(comp);
				Kill(comp);
				return;
			}
			ScriptableObject so = obj as ScriptableObject;
			if (so != null)
			{
				Messages.Send(so, Messages.Of(so.GetType()).OnDisable);
				Messages.Send(so, Messages.Of(so.GetType()).OnDestroy);
			}
			obj.m_Destroyed = true;
			s_Assets.Remove(obj);
		}

		static void Collect(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.m_Children)
				Collect(child.gameObject, tree);
		}

		static void Kill(Component c)
		{
			c.m_Destroyed = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				mb.m_OnEnableCalled = false;
				StopCoroutines(mb);
			}
		}
		#endregion
	}
}
