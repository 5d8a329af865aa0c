// Stand-in for the Unity engine's object copying behind Object.Instantiate (UnityEngine). A GameObject (or a component's
// GameObject) is copied with its whole child tree and every component; the copies' fields are filled as the engine's
// serialisation would: on the game's classes the public and [SerializeField] fields of serialisable types (plain
// [Serializable] classes, arrays and lists copied by value), on the engine stand-ins every field; event listeners added
// at run time are not carried over. A field pointing at an object inside the copied tree points at its copy; any other
// reference is kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_Engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> s_Plain = new Dictionary<Type, bool>();

		/// <summary>A new instance the way the engine makes one: through the parameterless constructor when there is one.</summary>
		internal static object New(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (srcRoot == null)
			{
				Object copy = (Object)New(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.m_Name = original.name + "(Clone)";
				if (copy is ScriptableObject)
				{
					EngineLoop.s_Assets.Add(copy);
					Messages.Send(copy, Messages.Of(copy.GetType()).Awake);
					Messages.Send(copy, Messages.Of(copy.GetType()).OnEnable);
				}
				return copy;
			}
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(srcRoot, map, pairs);
			root.m_Name = srcRoot.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, map);

			Transform rt = root.transform, st = srcRoot.transform;
			if (parent != null)
			{
				rt.m_Parent = parent;
				parent.m_Children.Add(rt);
			}
			else
				root.m_Scene = SceneManager.s_Active;
			if (position.HasValue)
			{
				rt.position = position.Value;
				rt.rotation = rotation.Value;
			}
			else if (worldSpace || parent == null)
			{
				rt.position = st.position;
				rt.rotation = st.rotation;
			}
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				MonoBehaviour mb = p.Value as MonoBehaviour;
				if (mb != null)
					EngineLoop.s_Behaviours.Add(mb);
			}
			if (root.activeInHierarchy)
				EngineLoop.Propagate(root, true);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(true);
			map[src] = go;
			go.m_Name = src.m_Name;
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_ActiveSelf = src.m_ActiveSelf;
			foreach (Component c in src.m_Components.Where(c => !c.m_Destroyed))
			{
				Component copy = (Component)New(c.GetType());
				copy.m_GameObject = go;
				map[c] = copy;
				Transform ct = copy as Transform;
				if (ct != null)
				{
					go.SetTransform(ct);
					ct.m_LocalRotation = c.transform.m_LocalRotation;
					ct.m_LocalScale = c.transform.m_LocalScale;
					ct.m_LocalPosition = c.transform.m_LocalPosition;
				}
				else
					go.m_Components.Add(copy);
				Behaviour b = c as Behaviour;
				if (b != null)
					((Behaviour)copy).m_Enabled = b.m_Enabled;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			EngineLoop.s_Objects.Add(go);
			foreach (Transform child in src.transform.m_Children)
			{
				GameObject cc = CopyTree(child.gameObject, map, pairs);
				cc.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(cc.transform);
			}
			return go;
		}

		/// <summary>
		/// What the engine's serialiser gives a new script's serialised fields: a null string becomes "", a null array
		/// or list an empty one, a null engine value class (AnimationCurve, Gradient...) or plain [Serializable] class a
		/// new instance (the plain class's own fields likewise, to a depth of
		/// 7, as the engine limits it).
		/// </summary>
		internal static void InitSerializedFields(object o, int depth = 0)
		{
			if (depth > 7)
				return;
			foreach (FieldInfo f in Fields(o.GetType()))
			{
				Type t = f.FieldType;
				if (f.GetValue(o) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType || t.IsAbstract)
					continue;
				object v;
				if (t.IsArray)
					v = Array.CreateInstance(t.GetElementType(), 0);
				else if (IsEngineType(t))
					v = New(t);
				else if (t == typeof(string))
					v = "";
				else
				{
					v = New(t);
					if (!(v is IList))
						InitSerializedFields(v, depth + 1);
				}
				f.SetValue(o, v);
			}
		}

		#region Field copying
		/// <summary>Fields to copy, from the class down to (not including) the engine's own base classes.</summary>
		static FieldInfo[] Fields(Type t)
		{
			FieldInfo[] fields;
			if (s_Fields.TryGetValue(t, out fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type k = t; k != null && k != typeof(object) && !IsCoreBase(k); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(Flags))
				{
					if (f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					if (k.Assembly == s_Engine ? true : IsSerialized(f))
						list.Add(f);
				}
			fields = list.ToArray();
			s_Fields[t] = fields;
			return fields;
		}

		static bool IsCoreBase(Type k)
		{
			return k == typeof(Object) || k == typeof(Component) || k == typeof(Behaviour) || k == typeof(MonoBehaviour)
				|| k == typeof(Transform) || k == typeof(GameObject) || k == typeof(ScriptableObject);
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
				return false;
			return IsSerializable(f.FieldType);
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEngineType(t))
				return true;
			return !t.IsInterface && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !IsFramework(t);
		}

		/// <summary>The engine's own types (not the other stand-ins that share this assembly).</summary>
		static bool IsEngineType(Type t)
		{
			return t.Assembly == s_Engine && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
		}

		static bool IsFramework(Type t)
		{
			string n = t.Assembly.GetName().Name;
			return n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard" || n.StartsWith("Newtonsoft");
		}

		/// <summary>Value types without references inside are copied as they are.</summary>
		static bool IsPlain(Type t)
		{
			bool plain;
			if (s_Plain.TryGetValue(t, out plain))
				return plain;
			s_Plain[t] = true;
			plain = t.IsPrimitive || t.IsEnum || t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.All(f => f.FieldType.IsValueType && IsPlain(f.FieldType));
			s_Plain[t] = plain;
			return plain;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v is Delegate)
				return v is Delegate ? null : v;
			Type t = v.GetType();
			object copy;
			if (v is Object)
				return map.TryGetValue(v, out copy) ? copy : v;
			if (t.IsValueType)
			{
				if (IsPlain(t))
					return v;
				object boxed = v;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(boxed, CopyValue(f.GetValue(v), map));
				return boxed;
			}
			if (map.TryGetValue(v, out copy))
				return copy;
			if (t.IsArray)
			{
				Array src = (Array)v;
				Array a = Array.CreateInstance(t.GetElementType(), src.Length);
				map[v] = a;
				for (int i = 0; i < src.Length; i++)
					a.SetValue(CopyValue(src.GetValue(i), map), i);
				return a;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(HashSet<>)))
			{
				object c = Activator.CreateInstance(t);
				map[v] = c;
				MethodInfo add = t.GetMethod("Add");
				foreach (object item in (IEnumerable)v)
					if (!(item is Delegate))
						add.Invoke(c, new[] { CopyValue(item, map) });
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary d = (IDictionary)Activator.CreateInstance(t);
				map[v] = d;
				foreach (DictionaryEntry e in (IDictionary)v)
					d[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
				return d;
			}
			if (t.Assembly == s_Engine || (t.IsDefined(typeof(SerializableAttribute), false) && !IsFramework(t)))
			{
				copy = New(t);
				map[v] = copy;
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}
		#endregion
	}
}
