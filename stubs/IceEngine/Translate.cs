// Replacement for the maker's engine library (IceEngine), which cannot be had: KEY=Text translation tables.
using System;
using System.Collections.Generic;
using System.IO;

namespace IceEngine
{
    public static class Translate
    {
        static Dictionary<string, string> table = new Dictionary<string, string>();

        public static void Load(string language)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Translations");
            string file = Path.Combine(folder, language + ".txt");
            if (!File.Exists(file))
            {
                file = Path.Combine(folder, "en.txt");
            }
            Dictionary<string, string> loaded = new Dictionary<string, string>();
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int i = line.IndexOf('=');
                    if (i > 0)
                    {
                        loaded[line.Substring(0, i).Trim()] = line.Substring(i + 1).Replace("\\n", "\n");
                    }
                }
            }
            table = loaded;
        }

        public static string String(string key)
        {
            string text;
            return key != null && table.TryGetValue(key, out text) ? text : key;
        }
    }
}
