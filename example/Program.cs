using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds the scene, runs the frames and reads the player's commands from standard input,
/// one a line, until quit or the end of input; then saves the player prefs.
/// </summary>
public static class Program
{
    static readonly string[] s_panels = { "NewCardPanel", "ResumePanel", "RatingPopup", "LoadingPanel", "RevenuePanel", "BonusText" };

    public static void Main()
    {
        Scene.Build();
        Console.WriteLine("Commands: tap X Y, click NAME [N], wait SECONDS, focus on|off, pause on|off, network on|off, screen, quit");
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(Run(line));
        }
        Engine.Quit();
    }

    static IEnumerable<GameObject> Active() { return Engine.Objects().Where(g => g.activeInHierarchy); }

    static List<Button> Buttons() { return Active().Select(g => g.GetComponent<Button>()).Where(b => b != null).ToList(); }

    /// <summary>Carries out one command and returns what it prints.</summary>
    public static string Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float Number(int i) { return float.Parse(w[i], CultureInfo.InvariantCulture); }
        bool on = w.Length > 1 && w[1] == "on";
        switch (w.Length == 0 ? "" : w[0])
        {
            case "tap":
                Engine.Tap(new Vector2(Number(1), Number(2)));
                break;
            case "click":
                int n = w.Length > 2 ? (int)Number(2) : 0;
                var button = Buttons().Where(b => b.name == w[1]).Skip(n).FirstOrDefault();
                if (button == null) { return string.Format("no button {0} {1}\n", w[1], n); }
                if (!Engine.Click(button)) { return string.Format("{0} {1} cannot be pressed\n", w[1], n); }
                break;
            case "wait":
                for (int i = (int)Math.Round(Number(1) * 60f); i > 1; --i) { Engine.Frame(); }
                break;
            case "focus":
                Engine.Send("OnApplicationFocus", on);
                break;
            case "pause":
                Engine.Send("OnApplicationPause", on);
                break;
            case "network":
                Application.internetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                break;
            case "screen":
                return Screen();
            case "":
                return "";
            default:
                return "unknown command: " + line + "\n";
        }
        Engine.Frame();
        return "";
    }

    static string Texts(GameObject g)
    {
        var texts = new List<string>();
        for (int i = 0; i < g.transform.childCount; ++i)
        {
            var child = g.transform.GetChild(i).gameObject;
            var t = child.GetComponent<TextMeshProUGUI>();
            if (child.activeInHierarchy && t != null && t.text != "") { texts.Add(t.text); }
        }
        return string.Join(" | ", texts);
    }

    static string Label(Button b, List<Button> all)
    {
        int n = all.Where(x => x.name == b.name).ToList().IndexOf(b);
        return string.Format("[{0} {1}]{2}", b.name, n, b.IsInteractable() ? "" : " (locked)");
    }

    static string At(Transform t)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0:0} {1:0}", t.position.x + UnityEngine.Screen.width / 2, t.position.y + UnityEngine.Screen.height / 2);
    }

    /// <summary>What the player would see; each button under the name and number that click takes.</summary>
    static string Screen()
    {
        var sb = new StringBuilder();
        var buttons = Buttons();
        string Find(string name) { return GameObject.Find(name).GetComponent<TextMeshProUGUI>().text; }
        sb.AppendFormat(CultureInfo.InvariantCulture, "{0} | gold {1} | exp {2:0}%\n", Find("LevelText"), Find("GoldText"), GameObject.Find("ExpFill").GetComponent<Image>().fillAmount * 100f);
        foreach (var g in Active())
        {
            var button = g.GetComponent<Button>();
            if (g.GetComponent<CustomShape>() != null)
            {
                sb.AppendFormat("shape HP {0}{1}, tap {2}\n", Texts(g), g.GetComponent<CustomShape>().IsBoss ? " (boss)" : "", At(g.transform));
            }
            else if (g.GetComponent<BallController>() != null)
            {
                sb.AppendFormat("ball at {0}\n", At(g.transform));
            }
            else if (g.GetComponent<ItemEntry>() != null)
            {
                sb.AppendFormat("hero {0} {1}\n", Texts(g), Label(g.GetComponent<ItemEntry>().itemBuyButton, buttons));
            }
            else if (g.GetComponent<BoosterEntry>() != null)
            {
                sb.AppendFormat("booster {0} {1}\n", Texts(g), Label(g.transform.GetChild(0).GetComponent<Button>(), buttons));
            }
            else if (g.GetComponent<DamageInfo>() != null)
            {
                sb.AppendFormat("hint {0} at {1}\n", g.GetComponent<TextMeshProUGUI>().text, At(g.transform));
            }
            else if (g.name == "Explosion(Clone)")
            {
                sb.AppendFormat("explosion at {0}\n", At(g.transform));
            }
            else if (g.GetComponent<SpriteRenderer>() != null)
            {
                sb.AppendFormat("tutorial {0} at {1}\n", g.name, At(g.transform));
            }
            else if (s_panels.Contains(g.name))
            {
                sb.AppendFormat("panel {0}: {1}{2}\n", g.name, Texts(g), g.GetComponent<TextMeshProUGUI>()?.text);
            }
            else if (button != null && g.transform.parent.GetComponent<ItemEntry>() == null && g.transform.parent.GetComponent<BoosterEntry>() == null)
            {
                sb.AppendLine("button " + Label(button, buttons));
            }
        }
        return sb.ToString();
    }
}
