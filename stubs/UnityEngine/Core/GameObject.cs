// Stand-in for the Unity engine's GameObject (UnityEngine): a node of a scene holding an ordered list of components
// (the Transform first). AddComponent runs Awake then OnEnable when the object is active; SetActive runs OnEnable /
// OnDisable through the hierarchy; the static Find functions search the live, active objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_Destroying;
		/// <summary>Part of a prefab loaded by Resources: in no scene, its scripts get no messages.</summary>
		internal bool m_IsAsset;
		internal SceneData m_Scene;
		Transform m_Transform;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, Type.EmptyTypes) { }

		public GameObject(string name, params Type[] components)
		{
			m_Name = name ?? "";
			SetTransform(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			m_Scene = SceneManager.s_Active;
			EngineLoop.s_Objects.Add(this);
			foreach (Type t in components)
				if (t != typeof(Transform) && t != typeof(RectTransform))
					AddComponent(t);
		}

		/// <summary>Bare object for Instantiate: no transform, not registered.</summary>
		internal GameObject(bool bare) { }

		internal void SetTransform(Transform t)
		{
			t.m_GameObject = this;
			if (m_Transform != null)
				m_Components[0] = t;
			else
				m_Components.Insert(0, t);
			m_Transform = t;
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }

		public string tag
		{
			get { return m_Tag; }
			// Null or empty becomes "Untagged" and any other string is kept as given, while Unity
			// rejects a tag that is not defined in the project.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		/// <summary>
		/// A plain string comparison, while Unity reports an error for a tag that is not defined in
		/// the project.
		/// </summary>
		public bool CompareTag(string tag) { return m_Tag == tag; }

		#region Activation
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!m_ActiveSelf || m_Destroying || m_Destroyed)
					return false;
				Transform p = m_Transform != null ? m_Transform.parent : null;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
				return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (was != activeInHierarchy)
				EngineLoop.Propagate(this, !was);
		}
		#endregion

		#region Components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAbstract && GetComponent(req) == null && !req.IsAssignableFrom(componentType))
						AddComponent(req);
			if (componentType == typeof(RectTransform))
			{
				if (!(m_Transform is RectTransform))
					m_Transform.ReplaceWith(new RectTransform());
				return m_Transform;
			}
			if (componentType == typeof(Transform))
				return m_Transform;
			Component c = (Component)Cloner.New(componentType);
			c.m_GameObject = this;
			if (componentType.Assembly != typeof(Object).Assembly)
				Cloner.InitSerializedFields(c);
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !m_IsAsset)
			{
				EngineLoop.s_Behaviours.Add(mb);
				if (activeInHierarchy)
					mb.Activate();
			}
			return c;
		}

		internal IEnumerable<Component> Live() { return m_Components.Where(c => !c.m_Destroyed); }

		public T GetComponent<T>() { return Live().OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return Live().FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return Live().OfType<T>().ToArray(); }

		/// <summary>This object and its descendants, depth first, skipping inactive ones unless asked.</summary>
		IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				yield break;
			yield return this;
			foreach (Transform child in m_Transform.m_Children.ToArray())
				foreach (GameObject go in child.gameObject.Descendants(includeInactive))
					yield return go;
		}

		IEnumerable<GameObject> Ancestors(bool includeInactive)
		{
			for (Transform t = m_Transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					yield return t.gameObject;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return Descendants(includeInactive).SelectMany(g => g.Live()).OfType<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Descendants(includeInactive).SelectMany(g => g.Live()).OfType<T>().ToArray(); }
		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive) { return Ancestors(includeInactive).SelectMany(g => g.Live()).OfType<T>().FirstOrDefault(); }
		#endregion

		#region Messages
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		/// <summary>Calls the method on every script of this object; like the engine, nothing is sent to an inactive object.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy)
				return;
			bool received = false;
			foreach (MonoBehaviour mb in Live().OfType<MonoBehaviour>().ToArray())
			{
				MethodInfo m = Messages.Find(mb.GetType(), methodName);
				if (m == null)
					continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				Messages.Call(mb, m, ps.Length == 0 ? null : new[] { value });
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		#endregion

		#region Find
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject root in EngineLoop.LiveObjects().Where(g => g.m_Transform.parent == null && g.name == first && g.activeInHierarchy))
				{
					Transform t = slash < 0 ? root.m_Transform : root.m_Transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
				return null;
			}
			return EngineLoop.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// A tag no live object carries gives an empty array here, while Unity throws for a tag
		/// that is not defined in the project.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineLoop.LiveObjects().Where(g => g.m_Tag == tag && g.activeInHierarchy).ToArray(); }
		#endregion
	}
}
