/*
 * Plays each job end to end through text commands on a freshly built scene, then checks the screen
 * dump, the captured engine log and the live Gameplay state. A test that needs a mid-game state
 * starts from a Save profile instead of playing up to it. A test that needs a moving ball calls
 * Ball, so a straight throw is steered off the lanes first. Several tests rebuild the scene again
 * partway through with NewGame, Begin or Restart, so each later part starts from the save that
 * call leaves.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each job of JOBS.md, played through the program's commands.</summary>
public class JobTests : GameTest
{
    // Hero 1 bought at the start and its card closed: the ball is thrown.
    static void BuyBlip() { Run("click CheatGold", "click Buy 1", "wait 2.1", "tap 360 100", "wait 0.6"); }

    /// <summary>
    /// A fresh game shows one 10-HP boss at tap point 360 890 and seven heroes. Nova is offered
    /// free, Blip is locked at gold 0, the TapHere tutorial is shown and no LoadingPanel remains.
    /// </summary>
    [Fact]
    public void Job01_NewGame()
    {
        NewGame();
        string s = Screen;
        Assert.StartsWith("Lvl 1 | gold 0 | exp 0%\n", s);
        Assert.Equal(new[] { ("10", true, "360 890") }, Shapes());
        Assert.Contains("hero Tap | Lvl 1 | Atk: 1 | Next Atk: 2 | Cost: $10 [Buy 0]", s);
        Assert.Contains("hero Blip | Next Atk: 1 | Cost: $15 [Buy 1] (locked)", s);
        Assert.Contains("hero Nova | Next Atk: 10 | FREE [Buy 4]", s);
        Assert.Contains("hero Vex | Next Atk: 250 | Cost: $12.0K [Buy 6]", s);
        Assert.Equal(7, Count(s, @"hero \w+ .*Next Atk: "));
        Assert.DoesNotContain("LoadingPanel", s);
        Assert.Contains("tutorial TapHere at 380 820", s);
    }

    [Fact]
    public void Job02_Tap()
    {
        NewGame();
        // Taps beside the shape and below it must miss: HP stays 10 and no boom sound is logged.
        Run("tap 50 890", "tap 360 1200");
        Assert.StartsWith("Lvl 1 | gold 0 | exp 0%\nshape HP 10 (boss)", Screen);
        Assert.DoesNotContain("boom", Log.ToString());
        Run("tap 360 890");
        string s = Screen;
        // One hit of Atk 1 gives gold 1 and exp 10%, one of the ten hits the boss needs.
        Assert.StartsWith("Lvl 1 | gold 1 | exp 10%\nshape HP 9 (boss), tap 360 890\n", s);
        Assert.Contains("explosion at 360 890", s);
        Assert.Contains("hint 1 at 360 890", s);
        Assert.Contains("sound boom", Log.ToString());
    }

    [Fact]
    public void Job03_NextLevel()
    {
        NewGame();
        // Ten hits of 1 clear the 10-HP boss. Level 2 opens with gold 10 and three ordinary 8-HP
        // shapes on distinct tap points.
        for (int i = 0; i < 10; ++i) { Run("tap 360 890"); }
        Assert.StartsWith("Lvl 2 | gold 10 | exp 0%", Screen);
        var shapes = Shapes();
        Assert.Equal(3, shapes.Count);
        Assert.All(shapes, x => Assert.Equal(("8", false), (x.hp, x.boss)));
        Assert.Equal(3, shapes.Select(x => x.at).Distinct().Count());
    }

    [Fact]
    public void Job04_BuyHero()
    {
        // The dense grid of 1e6-HP shapes keeps every shape alive for the whole test and gives the
        // ball something to hit soon.
        Begin(Save(shapes: Grid(8, "1e6", Dense)));
        Assert.Contains("tutorial TapHere", Screen);
        Run("click CheatGold");
        Assert.Contains("tutorial BuyThis", Screen);
        // Blip costs 15, so the 100 from CheatGold leaves 85. The next cost is 15 × 1.07 = 16.05,
        // shown as 16. The card stays up after this first tap; only the tap after the 2 s wait
        // closes it.
        Run("click Buy 1", "tap 360 100");
        string s = Screen;
        Assert.Contains("gold 85 ", s);
        Assert.Contains("panel NewCardPanel: New hero! | Blip | 15 | 1 | + 2", s);
        Assert.Contains("hero Blip | Lvl 1 | Atk: 1 | Next Atk: 2 | Cost: $16", s);
        Assert.DoesNotContain("tutorial", s);
        Assert.DoesNotContain("ball at", s);
        Run("wait 2", "tap 360 100", "wait 0.6");
        s = Screen;
        Assert.DoesNotContain("NewCardPanel", s);
        Assert.Equal(1, Count(s, "ball at"));
        var ball = Ball();
        var gold = G.playerGold;
        Assert.True(Within(20, () => G.playerGold > gold));
        // The ball must stay in the field: x within ±250 and y within 220 of 250.
        Assert.InRange(ball.transform.position.x, -250f, 250f);
        Assert.InRange(ball.transform.position.y, 250f - 220f, 250f + 220f);
    }

    [Fact]
    public void Job05_Upgrade()
    {
        NewGame();
        // Buying Tap level 2 makes the next hit deal 2, which leaves the boss at 8 HP.
        Run("click CheatGold", "click Buy 0", "tap 360 890");
        string s = Screen;
        Assert.Contains("hero Tap | Lvl 2 | Atk: 2 | Next Atk: 3 | Cost: $11 [Buy 0]", s);
        Assert.StartsWith("Lvl 1 | gold 91 |", s);
        Assert.Contains("shape HP 8 (boss)", s);

        // Second part: with 1000 gold and Blip owned, Ball gets the ball moving before the
        // upgrade, so Blip's new hit of 2 shows as a hint within 20 s.
        Begin(Save(gold: "1e3", balls: new[] { 1, 1, 0, 0, 0, 0, 0 }, shapes: Grid(8, "1e6", Dense)));
        Ball();
        Run("click Buy 1");
        s = Screen;
        Assert.Contains("hero Blip | Lvl 2 | Atk: 2 | Next Atk: 3 | Cost: $17", s);
        Assert.Contains("hint Lvl Up at", s);
        Assert.Contains("sound levelUp", Log.ToString());
        Assert.Equal(2, G.GetBallLevel(1));
        Assert.True(SeenWithin(20, "hint 2 at"));
    }

    [Fact]
    public void Job06_RatingReward()
    {
        NewGame();
        // Buy 4 only opens the rating popup, and gold stays 100. Choosing Later and then leaving
        // and regaining focus grants nothing.
        Run("click CheatGold", "click Buy 4");
        string s = Screen;
        Assert.StartsWith("Lvl 1 | gold 100 |", s);
        Assert.Contains("panel RatingPopup: Rate us for a free hero!", s);
        Run("click Later", "focus off", "focus on");
        Assert.DoesNotContain("RatingPopup", Screen);
        Assert.Equal(0, G.GetBallLevel(4));
        Run("click Buy 4", "click Rate");
        Assert.Contains("open market://details?id=com.telsalia.idlealien", Log.ToString());
        // Regaining focus after Rate grants Nova, shows its card and writes it into the profile's
        // OwnBalls.
        Run("focus off", "focus on");
        s = Screen;
        Assert.Contains("panel NewCardPanel: New hero! | Nova | 50 | 10 | + 20", s);
        Assert.Contains("hero Nova | Lvl 1 | Atk: 10 | Next Atk: 20 | Cost: $53", s);
        Assert.DoesNotContain("RatingPopup", s);
        Assert.Equal(1, (int)Profile["OwnBalls"][4]);
        Run("wait 2", "tap 360 100", "wait 0.6");
        Assert.Equal(1, Count(Screen, "ball at"));

        NewGame();
        // When pause off follows Rate instead of focus, Nova is granted with no card and its ball
        // is thrown at once.
        Run("click CheatGold", "click Buy 4", "click Rate", "pause on", "pause off");
        s = Screen;
        Assert.Equal(1, Count(s, "ball at"));
        Assert.DoesNotContain("NewCardPanel", s);
        Assert.Equal(1, G.GetBallLevel(4));
    }

    [Fact]
    public void Job07_ShopTabs()
    {
        NewGame();
        // The log is cleared so that tabSelect can only come from this click. The selected tab
        // shows as locked and the other does not.
        Log.GetStringBuilder().Clear();
        Run("click BoosterTab");
        string s = Screen;
        Assert.Equal(0, Count(s, "hero "));
        Assert.Equal(4, Count(s, @"booster Ready \[\w+ 0\]\n"));
        Assert.Contains("[HeroTab 0]\n", s);
        Assert.Contains("[BoosterTab 0] (locked)", s);
        Assert.Contains("sound tabSelect", Log.ToString());
        Run("click HeroTab");
        s = Screen;
        Assert.Equal(7, Count(s, "hero "));
        Assert.Equal(0, Count(s, "booster "));
    }

    [Fact]
    public void Job08_Boosters()
    {
        NewGame();
        // With the network off, the Tapx10 click plays no ad and starts no booster. The later
        // clicks each need a rewarded video.
        Run("click BoosterTab", "network off", "click Tapx10");
        Assert.Equal(0f, G.boosterDurations[0]);
        Assert.DoesNotContain("ad:", Log.ToString());
        Run("network on", "click Tapx10", "click Goldx2");
        Assert.Contains("ad: rewarded video", Log.ToString());
        Assert.Contains("sound boostEffect", Log.ToString());
        Assert.Contains("booster Active 30s [Tapx10 0] (locked)", Screen);
        // Goldx2 is index 2, and its 120 s cooldown has barely begun.
        Assert.InRange(G.boosterCooldowns[2], 119.9f, 120f);
        Assert.DoesNotContain("error", Log.ToString());
        // One tap of 10 under Tapx10 clears the 10-HP boss at once, and gold reads 20.
        Run("tap 360 890");
        Assert.StartsWith("Lvl 2 | gold 20 |", Screen);

        Begin(Save(balls: new[] { 1, 1, 0, 0, 0, 0, 0 }, shapes: Grid(8, "1e6", Dense)));
        var ball = Ball();
        Assert.Equal(500f, ball.velocity.magnitude, 1);
        // Damagex2 turns Blip's hit of 1 into 2, and Speedx2 doubles the speed from 500 to 1000.
        // Thirty seconds later Speedx2 has run out, the speed is back to 500 and the booster waits
        // out its cooldown.
        Run("click BoosterTab", "click Damagex2", "click Speedx2", "wait 1.2");
        Assert.Equal(1000f, ball.velocity.magnitude, 1);
        Assert.True(SeenWithin(20, "hint 2 at"));
        Run("wait 30");
        Assert.Equal(0f, G.boosterDurations[3]);
        Assert.Equal(500f, ball.velocity.magnitude, 1);
        Assert.Matches(@"booster Ready in \d+s \[Speedx2 0\] \(locked\)", Screen);
    }

    [Fact]
    public void Job09_SaveAndResume()
    {
        NewGame();
        // Hero 1 bought but its card left open: no ball moves. The profile is saved as the last tap changes it.
        Run("click CheatGold", "click Buy 1", "click Buy 0", "tap 360 890", "click BoosterTab", "click Goldx2", "wait 5", "tap 360 890", "wait 0.1");
        // The values are read here so they can be compared after Restart: each must come back no
        // lower and at most 0.2 s higher.
        float duration = G.boosterDurations[2], cooldown = G.boosterCooldowns[2];
        Restart();
        // Two hits of 2 have taken the boss from 10 to 6. After the restart the open card no
        // longer holds back the ball.
        Assert.StartsWith("Lvl 1 | gold 80 |", Screen);
        Assert.Equal(("6", "360 890"), Shapes().Select(x => (x.hp, x.at)).Single());
        Assert.Equal(new[] { 2, 1, 0 }, new[] { G.GetBallLevel(0), G.GetBallLevel(1), G.GetBallLevel(2) });
        Assert.Equal(1, Count(Screen, "ball at"));
        Assert.InRange(G.boosterDurations[2], duration, duration + 0.2f);
        Assert.InRange(G.boosterCooldowns[2], cooldown, cooldown + 0.2f);
    }

    [Fact]
    public void Job10_OfflineEarnings()
    {
        NewGame();
        BuyBlip();
        // Moving LastTime 10 minutes back while the game is closed earns 6. The resume panel
        // shows, and no ball is out until the reward is collected.
        EditSave(p => p["LastTime"] = Ago(10));
        string s = Screen;
        Assert.Contains("panel ResumePanel: Welcome back! You earned | 6", s);
        Assert.DoesNotContain("ball at", s);
        var gold = G.playerGold;
        // CollectX2 plays a rewarded video and pays double, exactly 12, once the coin animation of
        // about 6 s ends.
        Run("click CollectX2");
        Assert.Contains("ad: rewarded video", Log.ToString());
        Assert.Contains("panel RevenuePanel", Screen);
        Run("wait 1");
        Assert.NotNull(Object.FindObjectOfType<RevenueCoin>());
        Run("wait 5.1");
        s = Screen;
        Assert.Contains("panel BonusText: + 12", s);
        Assert.Equal("12", (G.playerGold - gold).ToString());
        Assert.Equal(1, Count(s, "ball at"));

        // Second absence, this time while running: LastTime moves back across a focus loss. Plain
        // Collect plays an interstitial and pays 6.
        Run("focus off");
        PlayerPrefs.SetString("LastTime", Ago(10));
        Run("focus on");
        Assert.Contains("panel ResumePanel: Welcome back! You earned | 6", Screen);
        Run("click Collect", "wait 6.1");
        Assert.Contains("ad: interstitial", Log.ToString());
        Assert.Contains("panel BonusText: + 6", Screen);

        // Upgraded while the reward is pending: the level holds and the ball is thrown once.
        Begin(Save(gold: "1e3", balls: new[] { 1, 3, 0, 0, 0, 0, 0 }, shapes: Grid(8, "1e6", Dense), lastTime: Ago(10)));
        Run("click Buy 1", "click Collect", "wait 6.1");
        Assert.Equal(4, G.GetBallLevel(1));
        Assert.Equal(1, Count(Screen, "ball at"));

        // No ball, nothing earned: no panel.
        NewGame();
        // Only Tap is owned, so the 10-minute absence earns nothing.
        Run("focus off");
        PlayerPrefs.SetString("LastTime", Ago(10));
        Run("focus on");
        Assert.DoesNotContain("ResumePanel", Screen);
    }

    [Fact]
    public void Job11_Cheats()
    {
        NewGame();
        // Two CheatGold clicks give 300 gold.
        Run("click CheatGold", "click CheatGold");
        Assert.StartsWith("Lvl 1 | gold 300 |", Screen);
        BuyBlip();
        Run("click Buy 0", "tap 360 890", "click BoosterTab", "click Tapx10", "click Speedx2");
        Assert.Contains("[Tapx10 0] (locked)", Screen);
        // CheatSkill sets every cooldown to -1, which frees the locked Tapx10.
        Run("click CheatSkill");
        Assert.Equal(new[] { -1f, -1f, -1f, -1f }, G.boosterCooldowns);
        Assert.DoesNotContain("(locked)", Screen.Split('\n').Single(l => l.Contains("[Tapx10 0]")));
        Log.GetStringBuilder().Clear();
        // The log is cleared so the later assert proves CheatReset plays no levelUp. The game then
        // returns to the new-game state, with Tap at level 1, Blip unowned and no booster running.
        Run("click CheatReset");
        string s = Screen;
        Assert.DoesNotContain("levelUp", Log.ToString());
        Assert.StartsWith("Lvl 1 | gold 0 | exp 0%\n", s);
        Assert.Equal(("10", true, "360 890"), Shapes().Single());
        Assert.DoesNotContain("ball at", s);
        Assert.Equal(new[] { 1, 0 }, new[] { G.GetBallLevel(0), G.GetBallLevel(1) });
        Assert.Equal(new[] { 0f, 0f, 0f, 0f }, G.boosterDurations);
    }
}
