// Stand-in for the Unity engine's Resources (UnityEngine): loads the assets shipped in the Resources folder beside the
// running assembly (the game's src/Resources/ is copied there). A path is the file's path under Resources without its
// extension, as in the engine. A loaded asset is kept, so loading it again gives the same object; a missing or
// unreadable file loads as null, as the engine does for a missing asset. What ships, and how it reads:
//
// Prefab: <path>.prefab.json, a tree of nodes. Resources.Load(path) / Load<GameObject>(path) gives the prefab's root
// GameObject, Load<SomeComponent>(path) that component on the root, LoadAll<T>(folder) every asset under the folder
// that is (or whose root has) a T. The prefab is an asset: in no scene, not found by the Find functions, never
// updated, never destroyed (Destroy on it is refused, as the engine does) and no Awake/OnEnable run on it;
// Instantiate copies it into the active scene as a live object (Awake/OnEnable, then Start on the next frame).
//   node: { "name": "Root",                 (the root's name defaults to the file's name, a child's to "GameObject")
//           "active": true,                 (optional, default true)
//           "tag": "CityObstacle",          (optional, default "Untagged")
//           "position": [0, 0, 0], "rotation": [0, 0, 0], "scale": [1, 1, 1],   (optional, local; rotation in Euler degrees)
//           "components": [ { "type": "SceneTransition" or "Namespace.TypeName",
//                             "enabled": true,                      (optional, Behaviours)
//                             "fields": { "someField": 3, ... } } ],  (optional)
//           "children": [ node, ... ] }
//   The Transform is implicit ("RectTransform" as a component makes it a RectTransform). A component type is found by
//   its full name, else by its name (the game's Assembly-CSharp first, then the engine's), among the engine objects of
//   the loaded assemblies; an unknown one is skipped with a warning. "fields" are populated by Newtonsoft.Json onto
//   the component after its engine defaults (null strings/arrays/lists/serialisable classes made empty): on the game's
//   classes the public and [SerializeField] fields, on the engine's also their public settable properties
//   (e.g. CanvasGroup "alpha"). A field that holds an engine object (alone, in an array or list, or inside a nested
//   class) names it as:
//     { "$asset": "Folder/Name" }   another asset, loaded with Resources.Load(path, the field's type) (a material,
//                                     a mesh, an audio clip or an animation clip, art that does not ship, is a blank
//                                     one named so);
//     { "$ref": "Child/Grandchild" } the GameObject at that path under this prefab's root ("" is the root), or its
//                                     component of the field's type;
//     null                           nothing.
//   A UnityEvent field (a Button's "onClick", ...) holds the calls the editor wires to it: { "m_PersistentCalls": [
//   { "target": { "$ref": "Path" }, "method": "OnClickX", "argument": "3" } ] } (UnityEngine/UI/Events.cs says how).
// ScriptableObject: <path>.json (or .asset) holding its fields as above ("$asset" allowed), plus an optional
//   "$type": "TypeName" naming its class. With "$type" it loads through Load(path), Load<BaseClass>(path) and
//   LoadAll; without it only through Load<ConcreteClass>(path). Awake and OnEnable run after its fields are set.
// Text: .txt .json .bytes .csv .xml load as TextAsset (a .json with a "$type" loads as that ScriptableObject through
//   Load(path)). Anything else (sprites, textures, audio, materials) does not ship and loads as null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Resources
	{
		const string PrefabExtension = ".prefab.json";
		static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		static readonly AssetResolver s_Resolver = new AssetResolver();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		internal static void ClearCache()
		{
			s_Cache.Clear();
			s_Prefabs.Clear();
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			string dir = Path.GetDirectoryName(Path.Combine(Root, path));
			string file = Path.GetFileName(path);
			if (!Directory.Exists(dir))
				return null;
			return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
				.Where(f => string.Equals(AssetName(f), file, StringComparison.OrdinalIgnoreCase))
				.Select(f => FromFile(f, systemTypeInstance)).FirstOrDefault(a => a != null);
		}

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Root, path ?? "");
			if (!Directory.Exists(dir))
				return new Object[0];
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => FromFile(f, systemTypeInstance)).Where(a => a != null).ToArray();
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest r = new ResourceRequest { m_Asset = Load(path, type) };
			EngineLoop.s_Operations.Add(r);
			return r;
		}

		public static void UnloadAsset(Object assetToUnload) { }

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			EngineLoop.s_Operations.Add(op);
			return op;
		}

		/// <summary>The asset's name: the file name without ".prefab.json" or its last extension.</summary>
		static string AssetName(string file)
		{
			string name = Path.GetFileName(file);
			if (name.EndsWith(PrefabExtension, StringComparison.OrdinalIgnoreCase))
				return name.Substring(0, name.Length - PrefabExtension.Length);
			return Path.GetFileNameWithoutExtension(name);
		}

		static Object FromFile(string file, Type type)
		{
			try
			{
				if (file.EndsWith(PrefabExtension, StringComparison.OrdinalIgnoreCase))
				{
					GameObject prefab = LoadPrefab(file);
					if (type.IsAssignableFrom(typeof(GameObject)))
						return prefab;
					return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
				}
				string key = file + "|" + type.FullName;
				Object asset;
				if (s_Cache.TryGetValue(key, out asset) && asset)
					return asset;
				asset = null;
				string ext = Path.GetExtension(file).ToLowerInvariant();
				if ((ext == ".json" || ext == ".asset") && (type.IsAssignableFrom(typeof(ScriptableObject)) || typeof(ScriptableObject).IsAssignableFrom(type)))
				{
					JObject json = ParseObject(file);
					Type soType = json == null ? null : FindType((string)json["$type"], typeof(ScriptableObject));
					if (soType == null && typeof(ScriptableObject).IsAssignableFrom(type))
						soType = type;
					if (json != null && soType != null && !soType.IsAbstract && soType != typeof(ScriptableObject) && type.IsAssignableFrom(soType))
					{
						Object loaded;
						asset = s_Cache.TryGetValue(file + "|" + soType.FullName, out loaded) && loaded ? loaded : LoadScriptable(file, soType, json);
					}
				}
				if (asset == null && type.IsAssignableFrom(typeof(TextAsset)) && TextExtensions.Contains(ext))
				{
					asset = new TextAsset(File.ReadAllBytes(file));
					asset.name = AssetName(file);
				}
				if (asset != null)
					s_Cache[key] = asset;
				return asset;
			}
			catch (Exception e)
			{
				Debug.LogError("Resources: could not load " + file + ": " + e.Message);
				return null;
			}
		}

		static JObject ParseObject(string file)
		{
			try { return JToken.Parse(File.ReadAllText(file)) as JObject; }
			catch (JsonException) { return null; }
		}

		static JsonSerializer Serializer(GameObject prefab)
		{
			JsonSerializerSettings settings = new JsonSerializerSettings
			{
				ContractResolver = s_Resolver,
				ObjectCreationHandling = ObjectCreationHandling.Replace,
				MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
			};
			settings.Converters.Add(new ReferenceConverter(prefab));
			return JsonSerializer.Create(settings);
		}

		#region ScriptableObject
		/// <summary>Makes the asset (kept as the file's; with no file, an unnamed object that is not kept), sets its
		/// fields, then runs Awake and OnEnable as the engine does on loading one.</summary>
		static ScriptableObject LoadScriptable(string file, Type type, JObject json)
		{
			ScriptableObject so = (ScriptableObject)Cloner.New(type);
			so.m_Name = file == null ? "" : AssetName(file);
			if (type.Assembly != typeof(Object).Assembly)
				Cloner.InitSerializedFields(so);
			if (file != null)
				s_Cache[file + "|" + type.FullName] = so;
			try { Serializer(null).Populate(json.CreateReader(), so); }
			catch (Exception e) { Debug.LogError("Resources: " + (file ?? type.Name) + ": fields of " + type.Name + ": " + e.Message); }
			EngineLoop.s_Assets.Add(so);
			Messages.Send(so, Messages.Of(type).Awake);
			Messages.Send(so, Messages.Of(type).OnEnable);
			return so;
		}

		/// <summary>A new instance of the named class with the given fields (a state behaviour of an animator
		/// controller's data), then Awake and OnEnable; null, with a warning, for a class that is missing.</summary>
		internal static ScriptableObject Instance(string typeName, JObject fields, Type baseType)
		{
			Type type = FindType(typeName, baseType);
			if (type == null)
			{
				Debug.LogWarning("Resources: the class '" + typeName + "' is missing.");
				return null;
			}
			return LoadScriptable(null, type, fields ?? new JObject());
		}
		#endregion

		#region Prefab
		static GameObject LoadPrefab(string file)
		{
			GameObject prefab;
			if (s_Prefabs.TryGetValue(file, out prefab))
				return prefab;
			JObject root = JObject.Parse(File.ReadAllText(file));
			List<KeyValuePair<Component, JObject>> fields = new List<KeyValuePair<Component, JObject>>();
			prefab = BuildNode(root, null, AssetName(file), file, fields);
			s_Prefabs[file] = prefab;
			JsonSerializer serializer = Serializer(prefab);
			foreach (KeyValuePair<Component, JObject> p in fields)
			{
				try { serializer.Populate(p.Value.CreateReader(), p.Key); }
				catch (Exception e) { Debug.LogError("Resources: " + file + ": fields of " + p.Key.GetType().Name + ": " + e.Message); }
			}
			return prefab;
		}

		/// <summary>Builds one node of a prefab (not registered as a live object) with its components and children;
		/// the components' fields are collected to be set once the whole tree exists.</summary>
		static GameObject BuildNode(JObject node, Transform parent, string defaultName, string file, List<KeyValuePair<Component, JObject>> fields)
		{
			GameObject go = new GameObject(true);
			go.m_IsAsset = true;
			go.m_Name = (string)node["name"] ?? defaultName;
			go.m_ActiveSelf = (bool?)node["active"] ?? true;
			go.tag = (string)node["tag"];
			go.SetTransform(new Transform());
			if (parent != null)
			{
				go.transform.m_Parent = parent;
				parent.m_Children.Add(go.transform);
			}
			List<Component> listed = new List<Component>();
			foreach (JObject entry in (node["components"] as JArray ?? new JArray()).OfType<JObject>())
			{
				Type type = FindType((string)entry["type"], typeof(Component));
				if (type == null)
				{
					Debug.LogWarning("Resources: " + file + ": the component type '" + (string)entry["type"] + "' is missing.");
					continue;
				}
				// One added already (the Transform, or through [RequireComponent]) is the listed one.
				Component c = go.m_Components.FirstOrDefault(x => x.GetType() == type && !listed.Contains(x)) ?? go.AddComponent(type);
				listed.Add(c);
				Behaviour b = c as Behaviour;
				if (b != null && entry["enabled"] != null)
					b.m_Enabled = (bool)entry["enabled"];
				JObject f = entry["fields"] as JObject;
				if (f != null)
					fields.Add(new KeyValuePair<Component, JObject>(c, f));
			}
			Transform t = go.transform;
			t.localPosition = Vector(node["position"], Vector3.zero);
			t.localRotation = Quaternion.Euler(Vector(node["rotation"], Vector3.zero));
			t.localScale = Vector(node["scale"], Vector3.one);
			foreach (JObject child in (node["children"] as JArray ?? new JArray()).OfType<JObject>())
				BuildNode(child, go.transform, "GameObject", file, fields);
			return go;
		}

		static Vector3 Vector(JToken v, Vector3 otherwise)
		{
			JArray a = v as JArray;
			return a == null || a.Count < 3 ? otherwise : new Vector3((float)a[0], (float)a[1], (float)a[2]);
		}
		#endregion

		#region Types
		/// <summary>An engine object class by full name, else by name: the game's first, then the engine's, then any.</summary>
		static Type FindType(string name, Type baseType)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			Type found;
			if (!s_Types.TryGetValue(name, out found))
			{
				try { Assembly.Load("Assembly-CSharp"); }
				catch (Exception) { }
				Assembly engine = typeof(Object).Assembly;
				string engineName = engine.GetName().Name;
				Type[] all = AppDomain.CurrentDomain.GetAssemblies()
					.Where(a => !a.IsDynamic && (a == engine || a.GetReferencedAssemblies().Any(r => r.Name == engineName)))
					.SelectMany(TypesOf)
					.Where(t => (t.FullName == name || t.Name == name) && typeof(Object).IsAssignableFrom(t)).ToArray();
				found = all.Where(t => t.FullName == name)
					.Concat(all.Where(t => t.Assembly.GetName().Name == "Assembly-CSharp"))
					.Concat(all.Where(t => t.Assembly == engine))
					.Concat(all).FirstOrDefault();
				s_Types[name] = found;
			}
			return found != null && baseType.IsAssignableFrom(found) ? found : null;
		}

		static IEnumerable<Type> TypesOf(Assembly a)
		{
			try { return a.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
		}
		#endregion

		#region Serialisation
		/// <summary>The fields the engine serialises (public and [SerializeField] ones), engine objects included; on the
		/// engine's own classes also their public settable properties.</summary>
		sealed class AssetResolver : DefaultContractResolver
		{
			const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject)
					&& t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				{
					members.AddRange(t.GetFields(Flags).Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly
						&& !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
					if (t.Assembly == typeof(Object).Assembly)
						members.AddRange(t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
							.Where(p => p.GetSetMethod() != null && p.GetIndexParameters().Length == 0));
				}
				return members;
			}

			/// <summary>A component's fields are set as an object's, also on a Transform (which lists its children).</summary>
			protected override JsonContract CreateContract(Type objectType)
			{
				return typeof(Component).IsAssignableFrom(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				if (member is FieldInfo)
				{
					p.Readable = true;
					p.Writable = true;
					p.Ignored = false; // the engine's serialiser does not know Newtonsoft's [JsonIgnore]
				}
				return p;
			}
		}

		/// <summary>A blank material, mesh or (silent) audio clip standing in for art the data names and that does not ship;
		/// null for other types.</summary>
		static Object Blank(Type type, string name)
		{
			if (type == typeof(Material))
				return Material.Blank(name);
			if (type == typeof(Mesh))
				return new Mesh { name = name };
			if (type == typeof(AudioClip))
				return new AudioClip { name = name };
			if (type == typeof(AnimationClip))
				return new AnimationClip { name = name };
			return null;
		}

		/// <summary>Reads an engine object field: {"$asset": path}, {"$ref": path in the prefab} or null.</summary>
		sealed class ReferenceConverter : JsonConverter
		{
			readonly GameObject m_Prefab;

			internal ReferenceConverter(GameObject prefab) { m_Prefab = prefab; }

			public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

			public override bool CanWrite { get { return false; } }

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				JObject o = JToken.ReadFrom(reader) as JObject;
				if (o == null)
					return null;
				string asset = (string)o["$asset"];
				if (asset != null)
					return Load(asset, objectType) ?? Blank(objectType, Path.GetFileName(asset));
				string path = (string)o["$ref"];
				if (path == null || m_Prefab == null)
					return null;
				Transform t = path.Length == 0 ? m_Prefab.transform : m_Prefab.transform.Find(path);
				if (t == null)
					return null;
				if (objectType.IsAssignableFrom(typeof(GameObject)))
					return t.gameObject;
				return typeof(Component).IsAssignableFrom(objectType) ? t.gameObject.GetComponent(objectType) : null;
			}
		}
		#endregion
	}
}
