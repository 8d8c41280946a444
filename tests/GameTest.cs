using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays with its own player-prefs file; engine lines (sounds, ads, URLs) are captured.</summary>
public abstract class GameTest : IDisposable
{
    readonly string m_prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
    readonly TextWriter m_stderr = Console.Error;
    protected readonly StringWriter Log = new StringWriter();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", m_prefs);
        Console.SetError(Log);
    }

    public void Dispose()
    {
        Console.SetError(m_stderr);
        File.Delete(m_prefs);
    }

    protected static Gameplay G => Gameplay.Instance;

    /// <summary>A new game: no save.</summary>
    protected void NewGame() { File.Delete(m_prefs); Scene.Build(); }

    /// <summary>Quit and start again with the same save.</summary>
    protected static void Restart() { Engine.Quit(); Scene.Build(); }

    /// <summary>Starts with this saved profile.</summary>
    protected void Begin(JObject profile)
    {
        File.WriteAllText(m_prefs, new JObject { ["Profile"] = profile.ToString() }.ToString());
        Scene.Build();
    }

    protected static JObject Profile => JObject.Parse(PlayerPrefs.GetString("Profile", ""));

    /// <summary>Changes the saved profile while the game is closed, then starts again.</summary>
    protected static void EditSave(Action<JObject> edit)
    {
        Engine.Quit();
        var p = Profile;
        edit(p);
        PlayerPrefs.SetString("Profile", p.ToString());
        Restart();
    }

    protected static string Ago(double minutes) => DateTime.UtcNow.AddMinutes(-minutes).ToString();

    protected static JObject Save(int level = 1, string gold = "0", int[] balls = null, JArray shapes = null, string lastTime = null) => new JObject
    {
        ["PlayerGold"] = gold,
        ["Level"] = level,
        ["OwnBalls"] = new JArray(balls ?? new[] { 1, 0, 0, 0, 0, 0, 0 }),
        ["ActiveShapes"] = shapes ?? Grid(8, "1e1", 12),
        ["BoosterCooldowns"] = new JArray(-1f, -1f, -1f, -1f),
        ["BoosterDurations"] = new JArray(0f, 0f, 0f, 0f),
        ["LastTime"] = lastTime ?? Ago(0),
    };

    /// <summary>Every grid cell but the corners, where a ball could be wedged against the walls: a ball soon hits one.</summary>
    protected static readonly int[] Dense = Enumerable.Range(0, 25).Except(new[] { 0, 4, 20, 24 }).ToArray();

    protected static JArray Grid(int sides, string hp, params int[] cells) => new JArray(cells
        .Select(i => new JObject { ["sides"] = sides, ["gridIdx"] = i, ["rotation"] = 0, ["hp"] = hp }));

    /// <summary>The ball; one thrown straight along a lane between the shapes is steered out by a tap, as a player would.</summary>
    protected static Rigidbody2D Ball()
    {
        var body = UnityEngine.Object.FindObjectOfType<BallController>().rigidbody2D;
        if (Mathf.Abs(body.velocity.x) < 1f || Mathf.Abs(body.velocity.y) < 1f) { Run("tap 360 890"); }
        return body;
    }

    protected static string Run(params string[] commands) => string.Concat(commands.Select(Program.Run));

    protected static string Screen => Program.Run("screen");

    /// <summary>The active shapes: HP text, boss mark, tap point.</summary>
    protected static List<(string hp, bool boss, string at)> Shapes() => Regex.Matches(Screen, @"shape HP (\S+)( \(boss\))?, tap (\d+ \d+)")
        .Select(m => (m.Groups[1].Value, m.Groups[2].Success, m.Groups[3].Value)).ToList();

    protected static int Count(string text, string pattern) => Regex.Matches(text, pattern).Count;

    /// <summary>Waits up to the given game seconds until the condition holds (balls bounce at random).</summary>
    protected static bool Within(float seconds, Func<bool> condition)
    {
        for (float t = 0; t < seconds; t += 0.1f)
        {
            if (condition()) { return true; }
            Run("wait 0.1");
        }
        return condition();
    }

    protected static bool SeenWithin(float seconds, string text) => Within(seconds, () => Screen.Contains(text));
}
