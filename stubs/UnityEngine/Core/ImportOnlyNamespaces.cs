// Stand-in for engine namespaces the game only imports (UnityEngine.Assertions, UnityEngine.Profiling,
// UnityEngine.UI.Extensions): a using directive needs the namespace to hold a type, so each has one internal placeholder.
// (UnityEngine.SocialPlatforms holds ILocalUser, see Social.cs.)
namespace UnityEngine.Assertions { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Profiling { internal static class NamespacePlaceholder { } }
namespace UnityEngine.UI.Extensions { internal static class NamespacePlaceholder { } }
