// Stand-in for I2 Localization's I2.Loc.LocalizationManager: terms from the tab-separated TextAsset Resources/I2Languages.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static partial class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        public static event OnLocalizeCallback OnLocalizeEvent;

        private const string TermsResource = "I2Languages";
        private const string PrefsKey = "I2 Language";

        private static List<string> codes;
        private static Dictionary<string, string[]> terms;
        private static string currentCode;
        internal static readonly List<Localize> ActiveLocalizers = new List<Localize>();

        static LocalizationManager()
        {
            EngineLoop.OnReset += () =>
            {
                terms = null;
                ActiveLocalizers.Clear();
            };
        }

        public static string CurrentLanguageCode
        {
            get
            {
                Load();
                return currentCode;
            }
            set
            {
                Load();
                if (value == null || !codes.Contains(value) || value == currentCode)
                {
                    return;
                }
                currentCode = value;
                PlayerPrefs.SetString(PrefsKey, value);
                foreach (Localize localize in ActiveLocalizers.ToArray())
                {
                    localize.OnLocalize();
                }
                OnLocalizeEvent?.Invoke();
            }
        }

        public static string GetTermTranslation(string term)
        {
            Load();
            string[] row;
            if (term == null || !terms.TryGetValue(term, out row))
            {
                return term;
            }
            string text = Cell(row, codes.IndexOf(currentCode));
            return string.IsNullOrEmpty(text) ? Cell(row, Math.Max(0, codes.IndexOf("en"))) : text;
        }

        private static string Cell(string[] row, int column)
        {
            return column >= 0 && column < row.Length ? row[column] : null;
        }

        private static void Load()
        {
            if (terms != null)
            {
                return;
            }
            codes = new List<string>();
            terms = new Dictionary<string, string[]>();
            TextAsset asset = Resources.Load<TextAsset>(TermsResource);
            string[] lines = asset == null ? new string[0] : asset.text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string[] cells = lines[i].TrimEnd('\r').Split('\t');
                if (i == 0)
                {
                    for (int c = 1; c < cells.Length; c++)
                    {
                        codes.Add(cells[c].Trim());
                    }
                }
                else if (cells[0].Length > 0)
                {
                    var row = new string[cells.Length - 1];
                    for (int c = 1; c < cells.Length; c++)
                    {
                        row[c - 1] = cells[c].Replace("\\n", "\n");
                    }
                    terms[cells[0]] = row;
                }
            }
            string saved = PlayerPrefs.GetString(PrefsKey, "");
            currentCode = codes.Contains(saved) ? saved : codes.Count > 0 ? codes[0] : "en";
        }
    }
}
