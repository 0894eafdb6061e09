using System;
using System.Collections.Generic;
using System.Text;

public static class CSVReader
{
    /// <summary>
    /// Calls onLine once a line, indexed from 0. Fields are split on commas; a field in double quotes may hold
    /// commas, line ends and doubled quotes. "\r\n" and "\n" end lines.
    /// </summary>
    public static void LoadFromString(string csv, Action<int, List<string>> onLine)
    {
        int lineIndex = 0;
        List<string> fields = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < csv.Length; i++)
        {
            char c = csv[i];
            if (quoted)
            {
                if (c != '"')
                {
                    field.Append(c);
                }
                else if (i + 1 < csv.Length && csv[i + 1] == '"')
                {
                    field.Append(c);
                    i++;
                }
                else
                {
                    quoted = false;
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',' || c == '\n')
            {
                fields.Add(field.ToString());
                field.Clear();
                if (c == '\n')
                {
                    onLine(lineIndex++, fields);
                    fields = new List<string>();
                }
            }
            else if (c != '\r' || i + 1 >= csv.Length || csv[i + 1] != '\n')
            {
                field.Append(c);
            }
        }
        if (field.Length > 0 || fields.Count > 0)
        {
            fields.Add(field.ToString());
            onLine(lineIndex, fields);
        }
    }
}
