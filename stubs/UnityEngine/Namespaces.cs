// Stand-in for the Unity engine: namespaces the scripts import without using anything from them
namespace UnityEngine.UI { internal static class UINamespace { } }
namespace UnityEngine.SceneManagement { internal static class SceneManagementNamespace { } }
namespace UnityEngine.EventSystems { internal static class EventSystemsNamespace { } }
namespace UnityEngine.Assertions { internal static class AssertionsNamespace { } }
namespace UnityEditor { internal static class EditorNamespace { } }
