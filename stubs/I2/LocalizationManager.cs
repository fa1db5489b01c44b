// Stand-in for I2 Localization: terms are looked up in the plain terms file shipped with the game (Terms.txt
// beside the program, one "Term=Text" a line, in English).
using System;
using System.Collections.Generic;
using System.IO;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string> _terms;

        static Dictionary<string, string> Terms
        {
            get
            {
                if (_terms != null) return _terms;
                _terms = new Dictionary<string, string>();
                string path = Path.Combine(AppContext.BaseDirectory, "Terms.txt");
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) _terms[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
                    }
                return _terms;
            }
        }

        /// <summary>The term's text, or null when the file has no such term.</summary>
        public static string GetTermTranslation(string term) => Terms.TryGetValue(term, out string text) ? text : null;

        /// <summary>A blank asset named after the term's text (fonts and the like).</summary>
        public static UnityEngine.Object FindAsset(string name) => new UnityEngine.Font { name = name ?? "" };
    }
}
