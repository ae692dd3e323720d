/*
 * Drives the game's routines directly against its private static fields, which Get, Set and Number
 * reach by reflection, and presses keys by calling the window's protected key handlers, so the
 * game's handlers have run before Press returns. The static constructor runs the real entry
 * routine once on a background thread and returns only after the game's loop has stopped, so every
 * test shares one game state. Each test therefore sets the fields it depends on, such as
 * bulletexists or gamewon, before acting. The asserted numbers are traced from shape sizes,
 * paddings and step lengths.
 */
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.SmallBasic.Library;
using Xunit;

/// <summary>
/// Starts the game as the program does, in its window under Xvfb, then ends its loop so that each
/// test steps frames by hand and presses keys through the window's own key events.
/// </summary>
public sealed class GameTests {
    /// <summary>
    /// The game's fields and the stub's form field are all non-public statics, so every lookup
    /// needs these flags.
    /// </summary>
    private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static;

    static GameTests() {
        // Background, so the game's thread cannot keep the test process alive; _Main itself runs
        // the game's loop and does not return on its own.
        new Thread(_SmallBasicProgram._Main) { IsBackground = true }.Start();
        // An unset field holds a default Primitive, whose text reads as "", so this waits for the
        // first frame.
        while (Get("start") == "") {
            Thread.Sleep(10);
        }
        // Marks the game as won so that its loop stops; the wait below confirms it.
        Set("gamewon", "True");
        // Each frame stamps start, so the loop has ended once start stays the same.
        for (var last = ""; last != Get("start"); Thread.Sleep(100)) {
            // Two reads 100 ms apart must match, so frames spaced more than 100 ms apart would end
            // this wait while the loop still ran.
            last = Get("start");
        }
    }

    [Fact]
    public void StartPutsTheBalloonLeftAndThePlayerRightAndCentred() {
        // Both are called again so the positions checked here are fresh, whatever earlier tests
        // moved; with the stub's 640 by 480 window, playerbodyx is 640 - 10 - 60 = 570 and
        // playerbodyy is 240 - 15 = 225.
        _SmallBasicProgram.createballoon();
        _SmallBasicProgram.createplayer();
        Assert.Equal(10, Number("balloonx"));
        Assert.Equal(Number("gw") - 10, Number("playerbodyx") + 60);
        Assert.Equal(Number("gh") / 2, Number("playerbodyy") + 15);
        Assert.Equal(Number("playerbodyx"), Number("playerbarrelx") + 20);
        Assert.Equal(Number("playerbodyy") + 15, Number("playerbarrely") + 7.5m);
    }

    [Fact]
    public void BalloonMovesThreePixelsAFrameAndTurnsBackAtTheBounds() {
        // Lowest top for a 30-pixel balloon above a 10-pixel padding: 480 - 10 - 30 = 440 in the
        // stub's window.
        var bottom = Number("gh") - 10 - 30;
        // A bound overrides a random pick, so each is tried more than once.
        for (var i = 0; i < 10; i++) {
            Set("balloony", 10);
            _SmallBasicProgram.animateballoon();
            Assert.Equal(13, Number("balloony"));
            Set("balloony", bottom);
            _SmallBasicProgram.animateballoon();
            Assert.Equal(bottom - 3, Number("balloony"));
        }
        // The last call above left the balloon heading up, and at 100, clear of both bounds, the
        // test expects it to keep that heading: 100 - 3 = 97.
        Set("balloony", 100);
        _SmallBasicProgram.animateballoon();
        Assert.Equal(97, Number("balloony"));
    }

    [Fact]
    public void UpAndDownMoveThePlayerTwoPixelsAFrameUntilReleased() {
        Set("playerbodyy", 100);
        Press(Keys.Up);
        _SmallBasicProgram.moveplayer();
        Assert.Equal(98, Number("playerbodyy"));
        // The barrel's 15-pixel height stays centred on the 30-pixel body: 98 + 15 - 7.5 = 105.5.
        Assert.Equal(105.5m, Number("playerbarrely"));
        Press(Keys.Down);
        Assert.Equal("True", Get("playermoving"));
        _SmallBasicProgram.moveplayer();
        Assert.Equal(100, Number("playerbodyy"));
        // Releasing the key, even while the body is mid-screen, is what clears playermoving.
        Press(Keys.Down, "OnKeyUp");
        Assert.Equal("False", Get("playermoving"));
    }

    [Fact]
    public void PlayerStepThatWouldReachThePaddingIsDropped() {
        Press(Keys.Up);
        // From 12, one upward step would land on 10, the padding itself, so the step is skipped.
        Set("playerbodyy", 12);
        _SmallBasicProgram.moveplayer();
        Assert.Equal(12, Number("playerbodyy"));
        Press(Keys.Down);
        // One step above the lowest allowed top: 480 - 10 - 30 - 2 = 438, where a downward step of
        // 2 would reach 440.
        var lowest = Number("gh") - 10 - 30 - 2;
        Set("playerbodyy", lowest);
        _SmallBasicProgram.moveplayer();
        Assert.Equal(lowest, Number("playerbodyy"));
    }

    [Fact]
    public void SpaceFiresABulletLeftwardFromTheBarrel() {
        // Earlier tests may leave a bullet in flight, which would block Space.
        Set("bulletexists", "False");
        Press(Keys.Space);
        // The bullet is 10 wide, with its right edge on the barrel's left edge, and 10 tall,
        // centred on the barrel's 15-pixel height.
        Assert.Equal(Number("playerbarrelx"), Number("bulletx") + 10);
        Assert.Equal(Number("playerbarrely") + 7.5m, Number("bullety") + 5);
        _SmallBasicProgram.movebullet();
        // One frame moves the bullet 4.5 pixels left: barrelx - 10 becomes barrelx - 14.5.
        Assert.Equal(Number("playerbarrelx") - 14.5m, Number("bulletx"));
    }

    [Fact]
    public void OneBulletFliesAtATimeAndAMissLetsSpaceFireAgain() {
        Set("bulletexists", "False");
        Press(Keys.Space);
        var first = Get("bullet");
        Press(Keys.Space);
        Assert.Equal(first, Get("bullet"));
        var missed = Number("missedshots");
        // One 4.5-pixel step takes the bullet from 14 to 9.5, which the test expects to count as a
        // miss.
        Set("bulletx", 14);
        _SmallBasicProgram.movebullet();
        Assert.Equal("False", Get("bulletexists"));
        Assert.Equal(missed + 1, Number("missedshots"));
        Press(Keys.Space);
        // The stub names shapes from a counter that only grows, so a new bullet always gets a new
        // name.
        Assert.NotEqual(first, Get("bullet"));
    }

    [Fact]
    public void BulletThatReachesTheBalloonWinsTheGame() {
        Set("gamewon", "False");
        Set("bulletexists", "False");
        Press(Keys.Space);
        // Puts the balloon's centre level with the bullet's: bullety + 5 is the bullet's centre,
        // and 15 is half the balloon's height.
        Set("balloony", Number("bullety") + 5 - 15);
        // The balloon is never animated here, and 200 frames of 4.5 pixels cover 900 pixels, more
        // than the 640-pixel window.
        for (var frame = 0; frame < 200 && Get("gamewon") == "False"; frame++) {
            _SmallBasicProgram.movebullet();
            _SmallBasicProgram.checkbulletballooncollision();
        }
        Assert.Equal("True", Get("gamewon"));
    }

    [Fact]
    public void CollisionMissesNearACornerAndHitsWithinTheBulletsSpan() {
        // At (17, 17) the centres are about 24.04 apart, more than 20, the balloon's half-size 15
        // plus the bullet's 5, though each axis alone is under 20; 19.5 straight along one axis is
        // inside.
        Assert.False(Hits(17, 17));
        Assert.True(Hits(0, 19.5m));
        Assert.True(Hits(19.5m, 0));
    }

    /// <summary>Places the bullet's centre at these offsets from the balloon's centre.</summary>
    private static bool Hits(decimal offsetX, decimal offsetY) {
        // Clears any win left by an earlier call so only this placement decides the result.
        Set("gamewon", "False");
        Set("bulletx", Number("balloonx") + 15 + offsetX - 5);
        Set("bullety", Number("balloony") + 15 + offsetY - 5);
        _SmallBasicProgram.checkbulletballooncollision();
        return Get("gamewon") == "True";
    }

    private static void Press(Keys key, string handler = "OnKeyDown") {
        // The handlers run on the calling thread, not the window's UI thread, so their effects are
        // visible as soon as Invoke returns.
        var window = typeof(GraphicsWindow).GetField("form", Hidden).GetValue(null);
        typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(window, new object[] { new KeyEventArgs(key) });
    }

    private static string Get(string name) {
        // A field that was never set gives "", not null, through Primitive.ToString.
        return typeof(_SmallBasicProgram).GetField(name, Hidden).GetValue(null).ToString();
    }

    private static decimal Number(string name) {
        // Throws for text that is not a number, such as "" or "True", so this is only for numeric
        // fields.
        return decimal.Parse(Get(name), CultureInfo.InvariantCulture);
    }

    private static void Set(string name, Primitive value) {
        // Primitive's implicit conversions let callers pass 10, 98.5m or "False" directly.
        typeof(_SmallBasicProgram).GetField(name, Hidden).SetValue(null, value);
    }
}
