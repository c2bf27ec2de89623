// Stand-in for Smart Localization: only its namespace is imported by src (texts come from the game's own translations).
namespace SmartLocalization { internal static class SmartLocalizationNamespace { } }
