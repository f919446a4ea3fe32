/*
 * Scans the text once, keeping one flag for being inside quotes. Characters build the current
 * field, a comma moves that field into the row's list, and a line break hands both to EndRow.
 * EndRow stores the row and empties both for the next one.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace shared
{
    /// <summary>
    /// Reads comma-separated text into rows of fields. A field in double quotes may hold commas,
    /// line breaks and doubled quotes (""). Empty lines are skipped; the header row, if any, is
    /// returned like any other.
    /// </summary>
    public class CSVLoader
    {
        public class Entry
        {
            public string[] contents;

            public Entry(string[] contents)
            {
                this.contents = contents;
            }
        }

        public List<Entry> Load(TextAsset textAsset)
        {
            return Load(textAsset.text);
        }

        public List<Entry> Load(string text)
        {
            List<Entry> entries = new List<Entry>();
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool isQuoted = false;
            // Set by any character, comma or quote, so a blank line adds no row, while a line
            // holding only "" gives one empty field and a line holding only "," gives two.
            bool hasContent = false;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (isQuoted)
                {
                    // Inside quotes a doubled quote is one literal quote and the second is
                    // skipped: "a""b" reads as a"b.
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        // A closing quote only leaves quoted mode; characters after it join the
                        // same field.
                        isQuoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    isQuoted = true;
                    hasContent = true;
                }
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    field.Length = 0;
                    hasContent = true;
                }
                else if (c == '\n' || c == '\r')
                {
                    EndRow(entries, fields, field, hasContent);
                    hasContent = false;
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                }
                else
                {
                    field.Append(c);
                    hasContent = true;
                }
            }
            // Flushes a last row with no line break after it; an unclosed quote simply runs to the
            // end of the text.
            EndRow(entries, fields, field, hasContent);
            return entries;
        }

        private static void EndRow(List<Entry> entries, List<string> fields, StringBuilder field, bool hasContent)
        {
            if (hasContent)
            {
                fields.Add(field.ToString());
                entries.Add(new Entry(fields.ToArray()));
            }
            fields.Clear();
            field.Length = 0;
        }
    }
}
