// Small replacement for the I2 Localization plug-in: terms come from the game's language source, the
// text asset "I2Languages" in Resources (lines of term,English).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string> Terms;

        static LocalizationManager()
        {
            Engine.Cleared += () => Terms = null;
        }

        public static bool TryGetTermTranslation(string Term, out string Translation)
        {
            if (Terms == null)
            {
                Terms = new Dictionary<string, string>();
                TextAsset source = Resources.Load("I2Languages") as TextAsset;
                foreach (string line in source == null ? new string[0] : source.text.Split('\n'))
                {
                    int comma = line.IndexOf(',');
                    if (comma > 0) Terms[line.Substring(0, comma)] = line.Substring(comma + 1).Trim().Replace("\\n", "\n");
                }
            }
            return Terms.TryGetValue(Term ?? string.Empty, out Translation);
        }
    }

    /// <summary>Shows a term's translation in the Text of its object.</summary>
    public class Localize : MonoBehaviour
    {
        public string Term;

        public void SetTerm(string primary)
        {
            Term = primary;
            string translation;
            if (LocalizationManager.TryGetTermTranslation(primary, out translation)) GetComponent<Text>().text = translation;
        }
    }
}
