/*
 * Checks the rules beneath the jobs one by one: BigNumber arithmetic, parsing and display, CSV
 * reading, level generation past the sheet, profile loading with malformed entries, steering,
 * prices, polygon colliders, JSON readers, grid geometry and the ticking counter. Some tests call
 * the classes directly; others build a scene from a Save and read the screen or Gameplay.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BigNumbers;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Vectors count as equal within a distance of 1e-3; the failure message prints both.
    /// </summary>
    static void Near(Vector2 expected, Vector2 actual) { Assert.True((expected - actual).magnitude < 1e-3f, $"{expected.x},{expected.y} != {actual.x},{actual.y}"); }

    static JObject Shape(int sides, int gridIdx, string hp, int rotation = 0) =>
        new JObject { ["sides"] = sides, ["gridIdx"] = gridIdx, ["rotation"] = rotation, ["hp"] = hp };

    [Fact]
    public void BigNumber_ArithmeticAndComparison()
    {
        // 1e300 + 1 stays 1e300 because the 1 is far below its precision. 1e300 × 1e100 = 1e400 is
        // beyond a double's range yet is still held, and dividing it back restores 1e300.
        BigNumber big = "1e300";
        Assert.Equal("1e300", (big + 1).ToExpString());
        Assert.Equal("1e300", (1 + big).ToExpString());
        Assert.Equal("2e300", (big + big).ToExpString());
        Assert.True(big - big == 0);
        Assert.Equal("1e400", (big * "1e100").ToExpString());
        Assert.True(big * "1e100" / "1e100" == big);
        Assert.Equal("-2", ((BigNumber)5 - 7).ToString());
        Assert.True(big > "9.99e299" && (BigNumber)"1e-5" < 1 && (BigNumber)(-5) < 3);
        Assert.True((BigNumber)"2e5" == 200000 && (BigNumber)"12.5" >= 12.5 && (BigNumber)1 != 2 && !((BigNumber)3 <= 2));
        // Text that does not parse reads as 0.
        Assert.True((BigNumber)"junk" == 0);
        // Each value must survive a round trip through its exponent string: many digits, 0.1 +
        // 0.2, a negative and a tiny exponent.
        foreach (BigNumber v in new BigNumber[] { "123456789e50", 0.1 + 0.2, -1.5e-7, "7.77e-300", 0 })
        {
            Assert.True((BigNumber)v.ToExpString() == v, v.ToExpString());
        }
    }

    [Fact]
    public void BigNumber_ToStringAndPercent()
    {
        // Three significant digits with suffixes K, M, B and T, then two-letter suffixes that step
        // every 1e3: aa at 1e15, ab at 1e18, and after az at 1e90 comes ba at 1e93. Below 1000 the
        // fraction is dropped, so 16.05 gives 16.
        var cases = new (BigNumber v, string s)[] { (0, "0"), (999, "999"), (1000, "1.00K"), (2500, "2.50K"), (12000, "12.0K"), (123456, "123K"),
            (1.5e6, "1.50M"), (1e9, "1.00B"), (4.2e12, "4.20T"), (1e15, "1.00aa"), (1e18, "1.00ab"), ("1e93", "1.00ba"), (16.05, "16"), (-1500, "-1.50K") };
        foreach (var (v, s) in cases) { Assert.Equal(s, v.ToString()); }
        // Percent stays within 0 to 100: a zero total gives 0, 3 of 2 caps at 100 and a negative
        // part gives 0. 1e300 of 4e300 still gives 25.
        Assert.Equal(25f, BigNumber.Percent(1, 4), 3);
        Assert.Equal(25f, BigNumber.Percent("1e300", "4e300"), 3);
        Assert.Equal(0.5f, BigNumber.Percent(1, 200), 3);
        Assert.Equal(0f, BigNumber.Percent(5, 0));
        Assert.Equal(100f, BigNumber.Percent(3, 2));
        Assert.Equal(0f, BigNumber.Percent(-1, 10));
    }

    [Fact]
    public void CSVSheet_QuotedCommasAndMissingCells()
    {
        // The sheet is written under the test's Resources folder and deleted in finally even when
        // an assert fails.
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", "test-sheet.csv");
        // Row 0 is the header and the blank line is skipped, so A is row 1, B is row 2 and
        // NumberRow is 3. A lookup past the end, below 0, in a missing cell or under an unknown
        // header gives an empty string.
        File.WriteAllText(file, "Name,Cost,Note\r\nA,\"1,500\",x\r\n\r\nB,7\r\n");
        try
        {
            var sheet = new CSVSheet();
            sheet.LoadResource("test-sheet");
            Assert.Equal(3, sheet.NumberRow);
            Assert.Equal("1,500", sheet.GetValue(1, "Cost"));
            Assert.Equal("x", sheet.GetValue(1, "Note"));
            Assert.Equal("7", sheet.GetValue(2, "Cost"));
            Assert.Equal("", sheet.GetValue(2, "Note"));
            Assert.Equal("", sheet.GetValue(3, "Cost"));
            Assert.Equal("", sheet.GetValue(-1, "Cost"));
            Assert.Equal("", sheet.GetValue(1, "Price"));
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void Gameplay_LevelsPastTheSheet()
    {
        // With ActiveShapes empty, a save at level 4 opens level 5 with ten 60-HP boss shapes.
        Begin(Save(level: 4, shapes: new JArray()));
        Assert.StartsWith("Lvl 5 |", Screen);
        Assert.Equal(10, Shapes().Count);
        Assert.All(Shapes(), x => Assert.Equal(("60", true), (x.hp, x.boss)));
        // Level 10 is the sheet's last row; past it HP doubles each level and the shapes cycle through
        // those of levels 2 to 10.
        int[] count = { 0, 1, 3, 5, 8, 10, 12, 14, 17, 20, 23 };
        for (int level = 10; level <= 30; ++level)
        {
            Begin(Save(level: level - 1, shapes: new JArray()));
            Assert.StartsWith($"Lvl {level} |", Screen);
            var shapes = Shapes();
            // Levels past 10 map to 2 + (level − 2) mod 9: level 11 gives 2 (3 shapes), level 19
            // gives 10 (23 shapes) and level 20 gives 2 again.
            Assert.Equal(count[level > 10 ? 2 + (level - 2) % 9 : level], shapes.Count);
            // HP is 2000 × 2^(level − 10): level 12 gives 8000, shown as 8.00K. Every fifth level
            // is a boss level.
            string hp = ((BigNumber)2000 * Math.Pow(2, level - 10)).ToString();
            Assert.All(shapes, x => Assert.Equal((hp, level % 5 == 0), (x.hp, x.boss)));
        }
    }

    [Fact]
    public void Gameplay_LoadProfileBranches()
    {
        // Eight OwnBalls entries instead of seven, three cooldowns and five durations: each
        // malformed array falls back to its default, so Blip stays unowned and no ball is thrown.
        var save = Save(balls: new[] { 3, 2, 2, 2, 2, 2, 2, 2 }, shapes: new JArray(Shape(7, 3, "5e0"), Shape(8, 12, "5e0")));
        save["BoosterCooldowns"] = new JArray(50f, 50f, 50f);
        save["BoosterDurations"] = new JArray(9f, 9f, 9f, 9f, 9f);
        Begin(save);
        Assert.Equal(new[] { 1, 0, 0 }, new[] { G.GetBallLevel(0), G.GetBallLevel(1), G.GetBallLevel(6) });
        Assert.DoesNotContain("ball at", Screen);
        Assert.Equal(new[] { -1f, -1f, -1f, -1f }, G.boosterCooldowns);
        Assert.Equal(new[] { 0f, 0f, 0f, 0f }, G.boosterDurations);
        // The 7-sided shape is logged and dropped; the 8-sided one in cell 12 stays with HP 5.
        Assert.Contains("No shape with 7 sides", Log.ToString());
        Assert.Equal("5", Shapes().Single().hp);

        // A short absence earns nothing and the balls are thrown at once.
        Begin(Save(gold: "4e1", balls: new[] { 1, 1, 0, 0, 0, 0, 0 }, lastTime: Ago(2)));
        string s = Screen;
        Assert.DoesNotContain("ResumePanel", s);
        Assert.Contains("ball at", s);
        Assert.StartsWith("Lvl 1 | gold 40 |", s);
    }

    [Fact]
    public void Gameplay_SteerToShapeWindow()
    {
        NewGame();
        Run("tap 200 800");
        Vector2 tap = new Vector2(-160f, -90f), pos = tap + new Vector2(100f, 0f), toTap = new Vector2(-1f, 0f);
        Vector2 Heading(float deg) => new Vector2(Mathf.Cos(deg * Mathf.Deg2Rad), Mathf.Sin(deg * Mathf.Deg2Rad)) * 500f;
        // Headings up to 80° from the 180° tap direction (100° and 260°) become the unit vector
        // toward the tap. Headings 85° off (95° and 265°) and straight away (0°) pass unchanged.
        foreach (float deg in new[] { 180f, 100f, 260f }) { Near(toTap, G.SteerToShape(pos, Heading(deg))); }
        foreach (float deg in new[] { 95f, 265f, 0f }) { Near(Heading(deg), G.SteerToShape(pos, Heading(deg))); }
        // Steering ends between 1.4 s and 1.5 s after the tap: at 1.4 s a 30°-off heading is still
        // turned, at 1.5 s it is not.
        Run("wait 1.4");
        Near(toTap, G.SteerToShape(pos, Heading(150f)));
        Run("wait 0.1");
        Near(Heading(150f), G.SteerToShape(pos, Heading(150f)));
    }

    [Fact]
    public void ItemEntry_PriceGrowsSevenPercentALevel()
    {
        NewGame();
        Run("click CheatGold", "click CheatGold");
        for (int level = 1; level <= 10; ++level)
        {
            // The shown cost is 9 + level while the price paid is 10 × 1.07^level, so the display
            // drops the fraction: level 10 pays about 19.67 and shows $19.
            Assert.Contains($"hero Tap | Lvl {level} | Atk: {level} | Next Atk: {level + 1} | Cost: ${9 + level} [Buy 0]", Screen);
            BigNumber gold = G.playerGold;
            Run("click Buy 0");
            BigNumber diff = gold - G.playerGold - 10 * Math.Pow(1.07, level);
            Assert.True(diff < 1e-3 && diff > -1e-3);
        }
    }

    [Fact]
    public void UIPolygon_ColliderOutline()
    {
        // A pentagon rotated 90° in cell 0 and an unrotated triangle in cell 24; the short wait
        // runs a frame so the colliders are built.
        Begin(Save(shapes: new JArray(Shape(5, 0, "1e1", 90), Shape(3, 24, "1e1"))));
        Run("wait 0.05");
        // Points lie on radius 30 and each steps 360/sides counter-clockwise from the previous
        // one. The unrotated triangle starts at (-30, 0), the rotated pentagon at (0, -30).
        foreach (var (name, sides, first) in new[] { ("CustomShape_0", 5, new Vector2(0f, -30f)), ("CustomShape_1", 3, new Vector2(-30f, 0f)) })
        {
            var points = GameObject.Find(name).transform.GetChild(0).GetComponent<PolygonCollider2D>().points;
            Assert.Equal(sides, points.Length);
            Assert.All(points, p => Assert.Equal(30f, p.magnitude, 3));
            Near(first, points[0]);
            Near(Utils.Rotate(first, 360f / sides), points[1]);
        }
        var collider = GameObject.Find("CustomShape_1").transform.GetChild(0).GetComponent<PolygonCollider2D>();
        // Redrawing as 4 sides gives a 4-point collider once a frame has run.
        collider.GetComponent<UnityEngine.UI.Extensions.UIPolygon>().DrawPolygon(4);
        Run("wait 0.05");
        Assert.Equal(4, collider.points.Length);
    }

    [Fact]
    public void JsonHelper_TolerantReaders()
    {
        // Readers pull a number out of text ("$12.5" gives 12.5, "Lvl 7" gives 7) and read a JSON
        // number where a string is asked for. A missing key, a null object or text with no number
        // gives the default.
        var j = JObject.Parse(@"{""s"":""$12.5"",""i"":7,""lvl"":""Lvl 7"",""f"":2.5,""n"":""none"",""big"":""id 9000000000"",""b"":true,""c"":""FF8000"",""c2"":""#FF8000"",""c3"":""GG0000""}");
        Assert.Equal("$12.5", JsonHelper.GetString(j, "s"));
        Assert.Equal("7", JsonHelper.GetString(j, "i"));
        Assert.Equal("x", JsonHelper.GetString(j, "missing", "x"));
        Assert.Equal("x", JsonHelper.GetString(null, "s", "x"));
        Assert.Equal(12.5f, JsonHelper.GetFloat(j, "s"));
        Assert.Equal(2.5f, JsonHelper.GetFloat(j, "f"));
        Assert.Equal(4f, JsonHelper.GetFloat(j, "n", 4f));
        Assert.Equal(4f, JsonHelper.GetFloat(j, "missing", 4f));
        Assert.Equal(7, JsonHelper.GetInt(j, "i"));
        Assert.Equal(7, JsonHelper.GetInt(j, "lvl"));
        Assert.Equal(3, JsonHelper.GetInt(j, "n", 3));
        Assert.Equal(3, JsonHelper.GetInt(null, "i", 3));
        // 9000000000 exceeds int, so GetLong must read it whole.
        Assert.Equal(9000000000L, JsonHelper.GetLong(j, "big"));
        Assert.Equal(5L, JsonHelper.GetLong(j, "missing", 5L));
        Assert.True(JsonHelper.GetBool(j, "b") && JsonHelper.GetBool(j, "missing", true));
        // Colors take six hex digits without '#': FF8000 gives red 1, green 128/255 and blue 0. A
        // leading '#' or bad digits give the default.
        Assert.Equal(new Color(1f, 128f / 255f, 0f), JsonHelper.GetColor(j, "c", Color.white));
        foreach (string key in new[] { "c2", "c3", "missing" }) { Assert.Equal(Color.white, JsonHelper.GetColor(j, key, Color.white)); }
    }

    [Fact]
    public void Utils_GridAndGeometry()
    {
        var cells = new List<Vector2> { Vector2.zero };
        // The list passed by ref comes back with exactly 25 cell centres, not 26, so its existing
        // entry is gone. Cells are 500/5 = 100 wide and 440/5 = 88 high, so cell 12 (row 2, column
        // 2) is at (250, 220).
        Utils.GetStartPositions(5, 500f, 440f, ref cells);
        Assert.Equal(25, cells.Count);
        Near(new Vector2(50f, 44f), cells[0]);
        Near(new Vector2(150f, 44f), cells[1]);
        Near(new Vector2(50f, 132f), cells[5]);
        Near(new Vector2(250f, 220f), cells[12]);
        Near(new Vector2(450f, 396f), cells[24]);
        // Rotation is counter-clockwise in degrees.
        Near(new Vector2(0f, 1f), Utils.Rotate(new Vector2(1f, 0f), 90f));
        Near(new Vector2(-2f, -1f), Utils.Rotate(new Vector2(2f, 1f), 180f));
        Vector2 o = Vector2.zero;
        // The test is on the segment, not the whole line. A segment starting inside counts, and so
        // does a zero-length one inside. A segment lying wholly to one side, on a line through the
        // circle, does not.
        Assert.True(Utils.IntersectLineCircle(o, 1f, new Vector2(-2f, 0.5f), new Vector2(2f, 0.5f)));
        Assert.True(Utils.IntersectLineCircle(o, 1f, new Vector2(0.5f, 0f), new Vector2(5f, 0f)));
        Assert.False(Utils.IntersectLineCircle(o, 1f, new Vector2(-2f, 2f), new Vector2(2f, 2f)));
        Assert.False(Utils.IntersectLineCircle(o, 1f, new Vector2(2f, 0f), new Vector2(5f, 0f)));
        Assert.False(Utils.IntersectLineCircle(o, 1f, new Vector2(-5f, 0f), new Vector2(-2f, 0f)));
        Assert.True(Utils.IntersectLineCircle(o, 1f, new Vector2(0.5f, 0f), new Vector2(0.5f, 0f)));
    }

    [Fact]
    public void TextTickCount_ReachesItsTarget()
    {
        NewGame();
        var counter = new GameObject("Counter");
        var text = counter.AddComponent<TextMeshProUGUI>();
        var tick = counter.AddComponent<TextTickCount>();
        int done = 0;
        tick.onCountDone += () => ++done;
        // The text shows 33, 66, then 100, which are 100/3 and 200/3 with the fraction dropped.
        // Later frames keep 100, and onCountDone fires only once.
        tick.StartValueCount(0, 100, 3);
        var seen = new List<string>();
        for (int i = 0; i < 20; ++i) { Engine.Frame(); seen.Add(text.text); }
        Assert.Equal(new[] { "33", "66", "100" }, seen.Distinct());
        Assert.Equal(1, done);
    }
}
