using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A comma separated sheet from a text resource. Row 0 is the header; a quoted field may hold commas.
/// </summary>
public class CSVSheet
{
    private List<string[]> m_rows = new List<string[]>();

    public int NumberRow { get { return m_rows.Count; } }

    public void LoadResource(string name)
    {
        m_rows = new List<string[]>();
        foreach (string line in Resources.Load<TextAsset>(name).text.Split('\n'))
        {
            if (line.Trim().Length == 0) { continue; }
            List<string> fields = new List<string>();
            string field = "";
            bool quoted = false;
            foreach (char c in line.TrimEnd('\r'))
            {
                if (c == '"') { quoted = !quoted; }
                else if (c == ',' && !quoted) { fields.Add(field); field = ""; }
                else { field += c; }
            }
            fields.Add(field);
            m_rows.Add(fields.ToArray());
        }
    }

    public string GetValue(int row, string header)
    {
        if (row < 0 || row >= m_rows.Count) { return ""; }
        int col = Array.IndexOf(m_rows[0], header);
        return col < 0 || col >= m_rows[row].Length ? "" : m_rows[row][col];
    }
}
