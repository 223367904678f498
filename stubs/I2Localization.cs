// Stand-in for the I2 Localization plug-in: reads the game's terms file (Resources/I2Languages.csv
// next to the program) and gives each term's text in the current language.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static string _language;

        static LocalizationManager()
        {
            Engine.Restarting += () => _language = null;
        }

        /// <summary>
        /// Starts as the device's language when the terms file has it, else English; setting a
        /// language the file lacks changes nothing.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                if (_language == null)
                {
                    string system = Application.systemLanguage.ToString();
                    if (system.StartsWith("Chinese", StringComparison.Ordinal))
                    {
                        system = "Chinese";
                    }
                    _language = Terms.Column(system) > 0 ? system : "English";
                }
                return _language;
            }
            set
            {
                if (Terms.Column(value) > 0)
                {
                    _language = value;
                }
            }
        }

        public static string CurrentRegion
        {
            get { return ""; }
        }
    }

    public static class ScriptLocalization
    {
        /// <summary>
        /// The term's text in the current language; the term itself when the file has no text
        /// for it.
        /// </summary>
        public static string Get(string term)
        {
            if (term == null)
            {
                return "";
            }
            string text = Terms.Text(term, LocalizationManager.CurrentLanguage);
            return string.IsNullOrEmpty(text) ? term : text;
        }
    }

    /// <summary>
    /// The terms file, read once: a header "Key,Language,..." and one row per term.
    /// </summary>
    static class Terms
    {
        static string[] _languages;
        static Dictionary<string, string[]> _rows;

        /// <summary>
        /// The language's column in the rows (1 and up), or -1.
        /// </summary>
        internal static int Column(string language)
        {
            Load();
            return language == null ? -1 : Array.IndexOf(_languages, language);
        }

        internal static string Text(string term, string language)
        {
            int column = Column(language);
            return column > 0 && _rows.TryGetValue(term, out string[] row) && column < row.Length ? row[column] : null;
        }

        static void Load()
        {
            if (_rows != null)
            {
                return;
            }
            _languages = new string[0];
            _rows = new Dictionary<string, string[]>();
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv");
            if (!File.Exists(path))
            {
                Console.WriteLine("[localization] no terms file at " + path);
                return;
            }
            List<string[]> records = Parse(File.ReadAllText(path));
            if (records.Count == 0)
            {
                return;
            }
            _languages = records[0];
            for (int i = 1; i < records.Count; i++)
            {
                string[] row = records[i];
                if (row[0].Length > 0)
                {
                    _rows[row[0]] = row;
                }
            }
        }

        /// <summary>
        /// CSV records: fields split on commas, "..." quoting with "" for a quote, and the two
        /// characters \n inside a field read as a line break.
        /// </summary>
        static List<string[]> Parse(string text)
        {
            List<string[]> records = new List<string[]>();
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : '\n';
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    fields.Add(field.ToString().Replace("\\n", "\n"));
                    field.Clear();
                }
                else if (c == '\n')
                {
                    fields.Add(field.ToString().Replace("\\n", "\n"));
                    field.Clear();
                    if (fields.Count > 1 || fields[0].Length > 0)
                    {
                        records.Add(fields.ToArray());
                    }
                    fields.Clear();
                }
                else if (c != '\r')
                {
                    field.Append(c);
                }
            }
            return records;
        }
    }
}
