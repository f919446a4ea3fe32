using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace core
{
    /// <summary>
    /// Translates text keys into the current language, from a CSV resource: the first row names the
    /// languages ("KEY,EN,..."), every other row is a key followed by its text in each language.
    /// Fields may be quoted ("a, b" and "" for a quote), and a quoted field may span lines.
    /// </summary>
    /// <remarks>
    /// Text that is not a key as a whole has the keys within it translated, e.g.
    /// "RoundFull 2/3" or "Dir_TopLeftCountOnIt_Corner_1": a key may start at the text's start, after
    /// any character but a letter or '_', or right after another key, and the longest key wins
    /// ("TheWordTurns" before "TheWordTurn").
    /// Languages are numbered by their CSV column, so the first language is 1; language 0 is the key
    /// column itself, which shows every key as it is. A key's text may be empty; a key whose row
    /// stops before the current language's column, and text that is not a key, are returned
    /// unchanged, so any string can be passed through Get. The first
    /// use loads defaultLanguageResourcePath_c in the language saved under the PlayerPrefs key
    /// languagePrefKey_c (1 when none is saved).
    /// </remarks>
    public static class TextByLanguage
    {
        public const string defaultLanguageResourcePath_c = "Language/Language";
        public const string languagePrefKey_c = "CurrentLanguage";
        /// <summary>
        /// Orders an adjective ({0}) and a noun ({1}) for CombineNounAndAdjective.
        /// </summary>
        public const string adjectiveNounFormatKey_c = "Format_AdjectiveNoun";

        private static string[] languageNames_s;
        private static Dictionary<string, string[]> textsByKey_s;
        /// <summary>
        /// Keys set at run time by ForceAddKey; they stand in every language and outlive a reload.
        /// </summary>
        private static readonly Dictionary<string, string> forcedTexts_s = new Dictionary<string, string>();
        private static int currentLanguageIndex;
        /// <summary>
        /// Every key, by its first character, longest first.
        /// </summary>
        private static Dictionary<char, List<string>> keysByFirstChar_s = new Dictionary<char, List<string>>();

        /// <summary>
        /// The CSV column of the current language; 1 is the first language.
        /// </summary>
        public static int currentLanguageIndex_s
        {
            get
            {
                EnsureLoaded();
                return currentLanguageIndex;
            }
        }

        /// <summary>
        /// The current language's name from the CSV header, e.g. "EN"; resource names carry it.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                EnsureLoaded();
                return languageNames_s[currentLanguageIndex];
            }
        }

        /// <summary>
        /// Loads the languages from the CSV at csvResourcePath (a Resources path); the current
        /// language index is kept.
        /// </summary>
        public static void Initialize(string csvResourcePath)
        {
            TextAsset csv = Resources.Load<TextAsset>(csvResourcePath);
            List<shared.CSVLoader.Entry> rows = csv != null ? new shared.CSVLoader().Load(csv) : new List<shared.CSVLoader.Entry>();
            if (rows.Count == 0)
            {
                Logger.Error(string.Format("TextByLanguage found no languages at \"{0}\".", csvResourcePath));
                rows.Add(new shared.CSVLoader.Entry(new[] { "KEY" }));
            }

            languageNames_s = rows[0].contents;
            textsByKey_s = new Dictionary<string, string[]>();
            keysByFirstChar_s = new Dictionary<char, List<string>>();
            for (int i = 1; i < rows.Count; i++)
            {
                if (rows[i].contents[0].Length > 0)
                {
                    textsByKey_s[rows[i].contents[0]] = rows[i].contents;
                    IndexKey(rows[i].contents[0]);
                }
            }
            foreach (string forcedKey in forcedTexts_s.Keys)
            {
                IndexKey(forcedKey);
            }

            if (currentLanguageIndex >= languageNames_s.Length)
            {
                currentLanguageIndex = 0;
            }
        }

        /// <summary>
        /// Switches to the language of that CSV column. An index with no language is ignored.
        /// </summary>
        public static void ChangeLanguage(int languageIndex)
        {
            EnsureLoaded();
            if (languageIndex < 0 || languageIndex >= languageNames_s.Length)
            {
                Logger.Warning(string.Format("TextByLanguage has no language {0}; keeping {1}.", languageIndex, languageNames_s[currentLanguageIndex]));
                return;
            }
            currentLanguageIndex = languageIndex;
        }

        /// <summary>
        /// The text in the current language: a key's own text, else the text with the keys within it
        /// translated.
        /// </summary>
        public static string Get(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }

            EnsureLoaded();
            string text;
            if (TryGetKeyText(key, out text))
            {
                return text;
            }
            return TranslateKeysWithin(key);
        }

        /// <summary>
        /// Adds the key, or replaces its text, in every language.
        /// </summary>
        public static void ForceAddKey(string key, string text)
        {
            if (!forcedTexts_s.ContainsKey(key))
            {
                IndexKey(key);
            }
            forcedTexts_s[key] = text;
        }

        /// <summary>
        /// Translates both words and puts them in the current language's order
        /// (adjectiveNounFormatKey_c; "adjective noun" when it has none).
        /// </summary>
        public static string CombineNounAndAdjective(string noun, string adjective)
        {
            string format = Get(adjectiveNounFormatKey_c);
            if (format == adjectiveNounFormatKey_c)
            {
                format = "{0} {1}";
            }
            return string.Format(format, Get(adjective), Get(noun));
        }

        private static bool TryGetKeyText(string key, out string text)
        {
            if (forcedTexts_s.TryGetValue(key, out text))
            {
                return true;
            }

            string[] texts;
            if (textsByKey_s.TryGetValue(key, out texts) && currentLanguageIndex < texts.Length)
            {
                text = texts[currentLanguageIndex];
                return true;
            }
            text = null;
            return false;
        }

        private static string TranslateKeysWithin(string text)
        {
            StringBuilder output = null;
            int copiedUpTo = 0;
            bool isAfterKey = false;
            int i = 0;
            while (i < text.Length)
            {
                string key = null;
                if (isAfterKey || i == 0 || !(char.IsLetter(text[i - 1]) || text[i - 1] == '_'))
                {
                    key = LongestKeyAt(text, i);
                }

                string keyText;
                if (key != null && TryGetKeyText(key, out keyText))
                {
                    if (output == null)
                    {
                        output = new StringBuilder();
                    }
                    output.Append(text, copiedUpTo, i - copiedUpTo).Append(keyText);
                    i += key.Length;
                    copiedUpTo = i;
                    isAfterKey = true;
                }
                else
                {
                    i++;
                    isAfterKey = false;
                }
            }

            if (output == null)
            {
                return text;
            }
            return output.Append(text, copiedUpTo, text.Length - copiedUpTo).ToString();
        }

        private static string LongestKeyAt(string text, int index)
        {
            List<string> keys;
            if (!keysByFirstChar_s.TryGetValue(text[index], out keys))
            {
                return null;
            }
            foreach (string key in keys)
            {
                if (key.Length <= text.Length - index && string.CompareOrdinal(text, index, key, 0, key.Length) == 0)
                {
                    return key;
                }
            }
            return null;
        }

        private static void IndexKey(string key)
        {
            List<string> keys;
            if (!keysByFirstChar_s.TryGetValue(key[0], out keys))
            {
                keys = new List<string>();
                keysByFirstChar_s[key[0]] = keys;
            }
            if (!keys.Contains(key))
            {
                keys.Add(key);
                keys.Sort((a, b) => b.Length.CompareTo(a.Length));
            }
        }

        private static void EnsureLoaded()
        {
            if (textsByKey_s == null)
            {
                currentLanguageIndex = PlayerPrefs.GetInt(languagePrefKey_c, 1);
                Initialize(defaultLanguageResourcePath_c);
            }
        }
    }
}
