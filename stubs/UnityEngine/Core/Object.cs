// Stand-in for the Unity engine's Object (UnityEngine): the base of every engine object. A destroyed object compares
// equal to null (==, != and the bool conversion), Instantiate deep-copies a GameObject tree with its components,
// Destroy takes effect at the end of the frame, and the Find functions search the live objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		internal readonly int m_InstanceId = ++s_NextId;
		internal bool m_Destroyed;
		internal string m_Name = "";

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value ?? ""; }

		public int GetInstanceID() { return m_InstanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			if (ReferenceEquals(x, y))
				return true;
			bool xn = IsNull(x), yn = IsNull(y);
			return xn && yn;
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other == null)
				return m_Destroyed;
			Object o = other as Object;
			return !ReferenceEquals(o, null) && this == o;
		}

		public override int GetHashCode() { return m_InstanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		#region Instantiate
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		#endregion

		#region Destroy
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			EngineLoop.s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
		}

		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNull(go))
				return;
			if (go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.m_Scene = SceneManagement.SceneManager.s_DontDestroyScene;
		}
		#endregion

		#region Find
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type) { return FindAll(type).FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object { return FindAll(typeof(T)).Cast<T>().ToArray(); }

		/// <summary>Components on active GameObjects, then live ScriptableObjects, in creation order.</summary>
		static IEnumerable<Object> FindAll(Type type)
		{
			// Only an exact GameObject type yields GameObjects here, so a search for Object or
			// another base type returns components and live assets but no GameObjects. Unity's
			// search by a base type also returns the GameObjects.
			if (typeof(GameObject) == type)
			{
				foreach (GameObject go in EngineLoop.LiveObjects())
					if (go.activeInHierarchy)
						yield return go;
				yield break;
			}
			if (typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Component)))
				foreach (GameObject go in EngineLoop.LiveObjects())
				{
					if (!go.activeInHierarchy)
						continue;
					foreach (Component c in go.m_Components.ToArray())
						if (type.IsInstanceOfType(c) && !c.m_Destroyed)
							yield return c;
				}
			foreach (Object o in EngineLoop.s_Assets.ToArray())
				if (type.IsInstanceOfType(o) && !o.m_Destroyed)
					yield return o;
		}
		#endregion
	}
}
