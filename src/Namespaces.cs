// Namespaces that src only imports; a namespace exists in C# only when it holds a type.
namespace Utils { static class NamespaceMarker {} }
namespace GameLogic { static class NamespaceMarker {} }
namespace AssemblyCSharp { static class NamespaceMarker {} }
namespace List { static class NamespaceMarker {} }
namespace ixreLia.Utilities { static class NamespaceMarker {} }
namespace ixreLia.ServerProxy.DataManager { static class NamespaceMarker {} }
namespace ixreLia.Extensions { static class NamespaceMarker {} }
