/*
 * Static readers that pull typed values out of a Newtonsoft JToken by key, returning the given
 * default when the node or key is missing. The numeric readers take a native integer token
 * directly. Otherwise they parse its text after skipping any characters before the first digit or
 * minus sign, so "Lvl 12" reads as 12.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class JsonHelper {
    public static string GetString(JToken node, string key, string defaultVal = "")
    {
        if (node == null || node[key] == null)
        {
            return defaultVal;
        }
        // A string token is cast to get its raw text; any other token falls back to ToString,
        // which gives JSON text for an object or array.
        if (node[key].Type == JTokenType.String)
        {
            return (string)node[key];
        }
        return node[key].ToString();
    }

    public static float GetFloat(JToken node, string key, float defaultVal = 0f)
    {
        if (node == null || node[key] == null)
        {
            return defaultVal;
        }
        string s = node[key].ToString();
        int i;
        // Skips leading non-numeric text, e.g. "x-3.5" becomes "-3.5"; if no digit or minus sign
        // appears at all, the default is returned.
        for (i = 0; i < s.Length; i++)
        {
            if (char.IsDigit(s[i]) || s[i] == '-')
            {
                break;
            }
        }
        if (i >= s.Length)
        {
            return defaultVal;
        }
        if (i > 0)
        {
            s = s.Substring(i);
        }
        float f = defaultVal;
        float.TryParse(s, out f);
        return f;
    }

    public static int GetInt(JToken node, string key, int defaultVal = 0)
    {
        if (node == null || node[key] == null)
        {
            return defaultVal;
        }
        // A JSON integer is cast straight to int; only other token types go through the text scan
        // below.
        if (node[key].Type == JTokenType.Integer)
        {
            return (int)node[key];
        }
        string s = node[key].ToString();
        int i;
        for (i = 0; i < s.Length; i++)
        {
            if (char.IsDigit(s[i]) || s[i] == '-')
            {
                break;
            }
        }
        if (i >= s.Length)
        {
            return defaultVal;
        }
        if (i > 0)
        {
            s = s.Substring(i);
        }
        int j = defaultVal;
        int.TryParse(s, out j);
        return j;
    }

    public static long GetLong(JToken node, string key, long defaultVal = 0L)
    {
        if (node == null || node[key] == null)
        {
            return defaultVal;
        }
        if (node[key].Type == JTokenType.Integer)
        {
            return (long)node[key];
        }
        string s = node[key].ToString();
        int i;
        for (i = 0; i < s.Length; i++)
        {
            if (char.IsDigit(s[i]) || s[i] == '-')
            {
                break;
            }
        }
        if (i >= s.Length)
        {
            return defaultVal;
        }
        if (i > 0)
        {
            s = s.Substring(i);
        }
        long num = defaultVal;
        long.TryParse(s, out num);
        return num;
    }

    public static bool GetBool(JToken node, string key, bool defaultVal = false)
    {
        if (node == null || node[key] == null)
        {
            return defaultVal;
        }
        // Unlike the numeric readers, there is no text fallback: the token is cast to bool as it
        // is.
        return (bool)node[key];
    }

    public static Color GetColor(JToken node, string key, Color defaultVal)
    {
        string colorText = GetString(node, key, String.Empty);
        // Only a bare six-character hex string is accepted, with no leading # and no alpha;
        // "FF8000" gives r = 1, g = 128/255 ≈ 0.502, b = 0, a = 1.
        if (colorText.Length != 6)
            return defaultVal;
        // A pair that isn't hex makes Byte.Parse throw, which is caught so the default is
        // returned.
        try
        {
            byte r = Byte.Parse(colorText.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = Byte.Parse(colorText.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = Byte.Parse(colorText.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            return new Color(r / 255f, g / 255f, b / 255f, 1f);
        }
        catch (Exception)
        { }
        return defaultVal;
    }
}
