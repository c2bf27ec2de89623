// Stand-in for MiniJSON: only its namespace is imported by src (the game's own MiniJSON class is in src/ixreLia/IAPs).
namespace MiniJSON { internal static class MiniJSONNamespace { } }
