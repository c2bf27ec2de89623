// Stand-in for Smart Localization: only imported by src; texts come from the game's own translations, so a key reads as itself.
namespace SmartLocalization
{
    public class LanguageManager
    {
        public static LanguageManager Instance { get; } = new LanguageManager();

        public string GetTextValue(string key)
        {
            return key;
        }
    }
}
