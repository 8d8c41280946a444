// Stand-in for the JSONObject library: named string fields.
using System;
using System.Collections.Generic;

public class JSONObject
{
    Dictionary<string, string> m_fields = new Dictionary<string, string>();

    public void AddField(string name, string value) { m_fields[name] = value; }

    /// <summary>Sets the string only where the field is there; else calls fail, when one is given.</summary>
    public void GetField(ref string field, string name, Action<string> fail)
    {
        if (m_fields.TryGetValue(name, out var value)) { field = value; }
        else { fail?.Invoke(name); }
    }
}
