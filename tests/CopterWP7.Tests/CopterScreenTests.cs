/*
 * Drives CopterScreen through its menu, a round, pause, Back and its saved settings, one frame at
 * a time, and reads its private fields and back-buffer pixels to check each outcome. Each test
 * starts with no saved settings file, builds the game with a PhoneInput component, and feeds taps
 * and held touches through GameDriver. Menu taps land on the centre of a MenuItem's Destination,
 * found by the item's field name, so renaming such a field or moving an item means changing the
 * tests too. Parallel runs are switched off because the tests share the settings file, the static
 * TouchPanel and the console.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Copter;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;
using static GameDriver;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a new instance for each test, so the constructor's delete runs before every one,
/// and Dispose frees whichever game the last Start made.
/// </summary>
public class CopterScreenTests : IDisposable
{
    /// <summary>
    /// Values of the private gameState field for the menu and for a running round.
    /// </summary>
    const int Menu = 1, Play = 2;
    CopterScreen game;
    PhoneInput input;

    public CopterScreenTests()
    {
        // Removes any saved settings so each test begins from the defaults and can check whether a
        // tap wrote the file.
        IsolatedStorageFile.GetUserStoreForApplication().DeleteFile("copter_settings.xml");
    }

    public void Dispose()
    {
        game?.Dispose();
    }

    // The game as its Program joins it, started and showing the menu
    void Start()
    {
        // Disposing first lets a test call Start twice, where the second game must read what the
        // first one saved.
        game?.Dispose();
        game = new CopterScreen();
        input = new PhoneInput(game);
        game.Components.Add(input);
        // Two frames run before any check so the menu has been updated and drawn, since tests read
        // pixels right after.
        Frames(game, 2);
    }

    void TapMenu(string menu)
    {
        // Taps the centre of the named item's Destination rectangle, pressing in one frame and
        // releasing in the next.
        Tap(game, Center(Field<MenuItem>(game, menu).Destination));
    }

    void FlyUntilCrash()
    {
        // After a single press and release no finger is held, so the copter sinks until it
        // crashes, and the 200-frame cap keeps a broken game from looping forever.
        Touch(game, TouchLocationState.Pressed);
        Touch(game, TouchLocationState.Released);
        for (int i = 0; i < 200 && !Field<bool>(game, "crashed"); i++)
            Frames(game);
        Assert.True(Field<bool>(game, "crashed"));
    }

    [Fact]
    public void StartsAndDrawsTheMenu()
    {
        Start();

        Assert.Equal(Menu, Field<int>(game, "gameState"));
        // The pixel at (5, 5) must have the menu's background colour.
        Assert.Equal(new Color(0x66, 0xFF, 0x66), Pixel(game, 5, 5));
    }

    [Fact]
    public void PlaysARoundUntilTheCrash()
    {
        Start();
        TapMenu("playMenu");
        Assert.Equal(Play, Field<int>(game, "gameState"));
        Assert.False(Field<MenuItem>(game, "playMenu").Visible);

        // Held for five frames (one in Touch, four more) the copter must rise above row 240 and
        // the distance must start counting, and after release it must drop back down.
        Touch(game, TouchLocationState.Pressed);
        Frames(game, 4);
        int climbed = Field<int>(game, "copterY");
        Assert.True(climbed < 240);
        Assert.True(Field<int>(game, "distance") > 0);
        Touch(game, TouchLocationState.Released);
        Frames(game, 4);
        Assert.True(Field<int>(game, "copterY") > climbed);

        FlyUntilCrash();
        // Once crashed, three more frames must leave the distance unchanged and show the crash
        // colour at an offset of (30, 15) from the copter's position.
        int distance = Field<int>(game, "distance");
        Frames(game, 3);
        Assert.Equal(distance, Field<int>(game, "distance"));
        Assert.Equal(new Color(0xC0, 0x20, 0x20), Pixel(game, Field<int>(game, "copterX") + 30, Field<int>(game, "copterY") + 15));
        // The best score is checked both in memory and as reloaded from storage, so it must
        // already be saved by these checks.
        Assert.Equal(distance, game.settings.BestScore);
        Assert.Equal(distance, CopterSettings.Load().BestScore);

        // Fifty frames after the crash the game must be back on the menu with Play shown again.
        Frames(game, 50);
        Assert.Equal(Menu, Field<int>(game, "gameState"));
        Assert.True(Field<MenuItem>(game, "playMenu").Visible);
    }

    [Fact]
    public void PauseStopsTheRoundAndResumesIt()
    {
        Start();
        TapMenu("playMenu");
        // Press and release so the round is under way before the pause tap.
        Touch(game, TouchLocationState.Pressed);
        Touch(game, TouchLocationState.Released);

        // A tap at (780, 460) pauses, and the distance read after the tap's two frames must not
        // move in five more, while the screen centre shows the paused colour.
        Tap(game, new Vector2(780, 460));
        int distance = Field<int>(game, "distance");
        Frames(game, 5);
        Assert.Equal(distance, Field<int>(game, "distance"));
        Assert.Equal(new Color(0x80, 0x60, 0x20), Pixel(game, 400, 240));

        // The same point resumes, and the tap's own two frames must already add distance.
        Tap(game, new Vector2(780, 460));
        Assert.True(Field<int>(game, "distance") > distance);
        Assert.NotEqual(new Color(0x80, 0x60, 0x20), Pixel(game, 400, 240));
    }

    [Fact]
    public void BackgroundCyclesAndTheNextRoundIsDrawnOnIt()
    {
        Start();
        var menu = Field<MenuItem>(game, "backgroundMenu");
        // Each tap moves to the next background, wrapping from 3 back to 1, and saves it at once,
        // as the reload shows.
        foreach (var (value, text) in new[] { (2, "Rock cave"), (3, "Ice cave"), (1, "Classic") })
        {
            TapMenu("backgroundMenu");
            Assert.Equal(text, menu.ValueText);
            Assert.Equal(value, CopterSettings.Load().Background);
        }

        // From Classic one tap gives Rock cave, whose colour the next round must show at (5, 5).
        TapMenu("backgroundMenu");
        TapMenu("playMenu");
        Assert.Equal(new Color(0x70, 0x50, 0x40), Pixel(game, 5, 5));
    }

    [Fact]
    public void SpeedCyclesAndChangesHowFastTheDistanceCounts()
    {
        Start();
        var menu = Field<MenuItem>(game, "speedMenu");
        foreach (var (value, text) in new[] { (2, "Fast"), (3, "Crazy"), (1, "Normal") })
        {
            TapMenu("speedMenu");
            Assert.Equal(text, menu.ValueText);
            Assert.Equal(value, CopterSettings.Load().Speed);
        }

        // Two taps from Normal give Crazy (3), and the counter is added after Play so it counts
        // only updates from the press on.
        TapMenu("speedMenu");
        TapMenu("speedMenu");
        TapMenu("playMenu");
        var counter = new UpdateCounter(game);
        game.Components.Add(counter);
        Touch(game, TouchLocationState.Pressed);
        Frames(game, 4);
        // At Crazy each update adds 2, and counting updates rather than frames keeps the check
        // exact: 5 updates must give a distance of 10.
        Assert.Equal(2 * counter.Updates, Field<int>(game, "distance"));
    }

    [Fact]
    public void OtherAppsSearchesTheMarketplace()
    {
        Start();
        var stdout = Console.Out;
        var console = new StringWriter();
        Console.SetOut(console);
        TapMenu("otherMenu");
        Console.SetOut(stdout);

        Assert.Contains("Applications \"Sample Game Studio\"", console.ToString());
    }

    [Fact]
    public void BackReturnsToTheMenuAndOnTheMenuEndsTheGame()
    {
        Start();
        TapMenu("playMenu");
        Touch(game, TouchLocationState.Pressed);

        // PressBack holds the virtual Back button until PhoneInput sees it pressed and lets it go,
        // so two frames give one Back, which during a round must return to the menu without
        // exiting.
        input.PressBack();
        Frames(game, 2);
        Assert.Equal(Menu, Field<int>(game, "gameState"));
        Assert.True(Field<MenuItem>(game, "playMenu").Visible);
        Assert.False(IsExiting(game));

        // A second Back, now on the menu, must start the exit.
        input.PressBack();
        Frames(game);
        Assert.True(IsExiting(game));
    }

    [Fact]
    public void SettingsLastToTheNextStart()
    {
        Start();
        // One tap each sets background and speed to 2, and a crash sets a best score, so the
        // second Start must bring back all three, along with the menu texts and the score line.
        TapMenu("backgroundMenu");
        TapMenu("speedMenu");
        TapMenu("playMenu");
        FlyUntilCrash();
        int best = game.settings.BestScore;

        Start();
        Assert.Equal((2, 2, best), (game.settings.Background, game.settings.Speed, game.settings.BestScore));
        Assert.Equal("Rock cave", Field<MenuItem>(game, "backgroundMenu").ValueText);
        Assert.Equal("Fast", Field<MenuItem>(game, "speedMenu").ValueText);
        Assert.Contains("BEST: " + best, Field<System.Text.StringBuilder>(game, "scoreText").ToString());
    }

    [Fact]
    public void ATapThatMissesEveryMenuItemDoesNothing()
    {
        Start();
        // The point (50, 100) lies on no menu item, so the state stays Menu and no settings file
        // is written.
        Tap(game, new Vector2(50, 100));

        Assert.Equal(Menu, Field<int>(game, "gameState"));
        Assert.False(IsolatedStorageFile.GetUserStoreForApplication().FileExists("copter_settings.xml"));
    }

    [Fact]
    public void SettingsLoadDefaultsWhenNothingIsSaved()
    {
        var settings = CopterSettings.Load();

        // With no file saved, Load must give Classic, the low speed and a best score of 0.
        Assert.Equal((CopterScreen.BACKGROUND_CLASSIC, CopterScreen.SPEED_LOW, 0), (settings.Background, settings.Speed, settings.BestScore));
    }

    [Fact]
    public void MenuItemClicksOnlyWhenItsOwnTouchIsReleasedInside()
    {
        // The item gets null for its first argument and a 100 by 50 area at the origin, and every
        // touch is at row 20, inside it, with only x changing.
        var item = new MenuItem(null, "Play") { Destination = new Rectangle(0, 0, 100, 50) };
        int clicks = 0;
        item.Click += (sender, e) => clicks++;
        Func<int, TouchLocationState, int, bool> touch = (id, state, x) => item.ProcessTouch(new TouchLocation(id, state, new Vector2(x, 20)));

        // released inside
        Assert.True(touch(1, TouchLocationState.Pressed, 10));
        // ProcessTouch returns true for a touch it follows, and releasing inside the area with the
        // same id clicks once.
        Assert.True(touch(1, TouchLocationState.Released, 90));
        Assert.Equal(1, clicks);

        // slides out and is released outside
        touch(2, TouchLocationState.Pressed, 10);
        // A touch that slides to x 150, out of the area, is still followed but gives no click when
        // released there.
        Assert.True(touch(2, TouchLocationState.Moved, 150));
        Assert.True(touch(2, TouchLocationState.Released, 150));
        Assert.Equal(1, clicks);

        // another touch's id
        touch(3, TouchLocationState.Pressed, 10);
        // A release under an id the item never saw pressed is not taken and does not click.
        Assert.False(touch(4, TouchLocationState.Released, 10));
        Assert.Equal(1, clicks);
    }

    class UpdateCounter : GameComponent
    {
        /// <summary>
        /// Counts each Update call the game makes on this component after it is added.
        /// </summary>
        public int Updates;

        public UpdateCounter(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            Updates++;
        }
    }
}
