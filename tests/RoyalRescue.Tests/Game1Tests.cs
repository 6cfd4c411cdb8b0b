/*
 * Checks Game1 from its menu through a round, the rescue bonus, the sound switch and Back, driving
 * it frame by frame through GameDriver and reading its private fields and back-buffer pixels.
 * xUnit builds a new class instance for each test, so each test gets a new game with PhoneInput,
 * and Dispose frees it. The start button and the sound box are hit at fixed screen points, so
 * moving either on screen means changing StartButton or SoundBox. After a crash or Back the tests
 * wait 65 or 66 frames, the delay they expect before the menu shows the score.
 */
using System;
using Copter;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static GameDriver;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Game1Tests : IDisposable
{
    /// <summary>
    /// Screen points inside the start button and the sound box on the menu.
    /// </summary>
    static readonly Vector2 StartButton = new Vector2(614, 238), SoundBox = new Vector2(610, 50);
    Game1 game;
    PhoneInput input;

    // The game as its Program joins it, started and showing the menu
    public Game1Tests()
    {
        // Stops any song a previous test left playing, so MediaPlayer.State reflects only this
        // game.
        MediaPlayer.Stop();
        game = new Game1();
        input = new PhoneInput(game);
        game.Components.Add(input);
        Frames(game, 2);
    }

    public void Dispose()
    {
        game.Dispose();
    }

    float Score()
    {
        // Distance plus 100 for each rescued soldier, the value that lastScore and bestScore must
        // match to three decimal places.
        return Field<float>(game, "distance") + 100 * Field<int>(game, "bonus");
    }

    [Fact]
    public void StartsAndDrawsTheMenu()
    {
        Assert.True(Field<bool>(game, "menuScreen"));
        Assert.Equal(new Color(0x20, 0x30, 0x50), Pixel(game, 5, 5));
    }

    [Fact]
    public void ATouchOnTheStartButtonStartsARound()
    {
        Tap(game, StartButton);

        Assert.False(Field<bool>(game, "menuScreen"));
        Assert.False(Field<bool>(game, "gameOver"));
    }

    [Fact]
    public void FliesAndCrashesAndTheMenuShowsTheScore()
    {
        Tap(game, StartButton);
        // Three held frames after the press must lift the copter above y 150, three free frames
        // must drop it again, and the scroll speed must already exceed 10.
        Touch(game, TouchLocationState.Pressed);
        Frames(game, 3);
        float climbed = Field<Vector2>(game, "position").Y;
        Assert.True(climbed < 150);
        Touch(game, TouchLocationState.Released);
        Frames(game, 3);
        Assert.True(Field<Vector2>(game, "position").Y > climbed);
        Assert.True(Field<float>(game, "scrollSpeed") > 10);

        // Left alone, the copter must crash within 100 frames and turn red.
        for (int i = 0; i < 100 && !Field<bool>(game, "gameOver"); i++)
            Frames(game);
        Assert.True(Field<bool>(game, "gameOver"));
        float score = Score();
        Assert.Equal(Color.Red, Field<Color>(game, "colorCopter"));

        // Sixty-five frames after the crash the menu must show this score as both last and best.
        Frames(game, 65);
        Assert.True(Field<bool>(game, "menuScreen"));
        Assert.Equal(score, Field<float>(game, "lastScore"), 3);
        Assert.Equal(score, Field<float>(game, "bestScore"), 3);

        // a lower score leaves the best as it is
        Tap(game, StartButton);
        // Back right after a start ends the round with a smaller score, which must not replace the
        // best.
        input.PressBack();
        Frames(game, 66);
        Assert.True(Field<float>(game, "lastScore") < score);
        Assert.Equal(score, Field<float>(game, "bestScore"), 3);
    }

    [Fact]
    public void FlyingIntoSoldiersRescuesEachOnce()
    {
        // soldierStart is the bonus count when the current soldier appeared, and lastX is the
        // soldier's x in the previous frame.
        int soldierStart = 0, touchingAfterRescue = 0;
        float lastX = float.MaxValue;
        bool up = false;
        for (int i = 0; i < 2000 && Field<int>(game, "bonus") < 2; i++)
        {
            if (Field<bool>(game, "menuScreen"))
            {
                Tap(game, StartButton);
                soldierStart = 0;
                continue;
            }
            Vector2 soldier = Field<Vector2>(game, "objectBonusPosition"), copter = Field<Vector2>(game, "position");
            int bonus = Field<int>(game, "bonus");
            // The soldier's x jumping right means a new soldier has entered, and each soldier may
            // raise the bonus by at most 1 however long the copter touches it.
            if (soldier.X > lastX)
                soldierStart = bonus;
            lastX = soldier.X;
            Assert.True(bonus - soldierStart <= 1);
            // Frames where the copter still overlaps an already rescued soldier are counted, and
            // the test needs at least one so the single-rescue rule is really exercised.
            if (bonus > soldierStart && !Field<bool>(game, "gameOver") && CopterPhysics.isColliding(copter, soldier, 30, 40, 67, 34))
                touchingAfterRescue++;

            // Holds the finger while the copter is more than 3 pixels below the soldier and lifts
            // it otherwise, sending a touch only when that choice changes.
            if (copter.Y > soldier.Y + 3 != up)
            {
                up = !up;
                // Touches go straight to the TouchPanel here because the Frames call below already
                // runs the frame.
                PhoneInput.Touch(1, up ? TouchLocationState.Pressed : TouchLocationState.Released, new Vector2(400, 240));
            }
            Frames(game);
        }
        Assert.Equal(2, Field<int>(game, "bonus"));
        Assert.True(touchingAfterRescue > 0);
    }

    [Fact]
    public void TheSoundBoxFlipsTheSoundAndARoundWithSoundPlaysTheSongUntilItIsSwitchedOff()
    {
        // With sound off, the box shows its off colour and a round starts with no song playing.
        Tap(game, SoundBox);
        Assert.False(Field<bool>(game, "sound"));
        Assert.Equal(new Color(0xA0, 0x30, 0x30), Pixel(game, 610, 50));
        Tap(game, StartButton);
        Assert.NotEqual(MediaState.Playing, MediaPlayer.State);

        // Back and 66 frames return to the menu, and with sound switched on the next round must
        // play the song.
        input.PressBack();
        Frames(game, 66);
        Tap(game, SoundBox);
        Assert.True(Field<bool>(game, "sound"));
        Assert.Equal(new Color(0x30, 0xA0, 0x30), Pixel(game, 610, 50));
        Tap(game, StartButton);
        Assert.Equal(MediaState.Playing, MediaPlayer.State);

        input.PressBack();
        Frames(game, 66);
        // Switching sound off on the menu must stop the song at once, and switching it on again
        // lets the next round play it.
        Tap(game, SoundBox);
        Assert.NotEqual(MediaState.Playing, MediaPlayer.State);
        Tap(game, SoundBox);
        Tap(game, StartButton);
        Assert.Equal(MediaState.Playing, MediaPlayer.State);
    }

    [Fact]
    public void BackEndsTheRoundAsACrashDoes()
    {
        // Back three frames into a round ends it as a crash does: gameOver within two frames, and
        // the score is kept as lastScore once the menu returns.
        Tap(game, StartButton);
        Frames(game, 3);
        input.PressBack();
        Frames(game, 2);
        Assert.True(Field<bool>(game, "gameOver"));
        float score = Score();

        Frames(game, 65);
        Assert.True(Field<bool>(game, "menuScreen"));
        Assert.Equal(score, Field<float>(game, "lastScore"), 3);
    }

    [Fact]
    public void ATapOnTheMenuOutsideTheStartButtonAndTheSoundBoxDoesNothing()
    {
        // The point (300, 300) hits neither target, so the menu stays and sound keeps its default
        // of on.
        Tap(game, new Vector2(300, 300));

        Assert.True(Field<bool>(game, "menuScreen"));
        Assert.True(Field<bool>(game, "sound"));
    }

    [Fact]
    public void CollidingIsOverlappingAcrossAndAtTheCoptersTopOrBottom()
    {
        // The obstacle is fixed at (100, 100) with the same sizes, and only the copter's position
        // changes between cases.
        Func<float, float, bool> copterAt = (x, y) => CopterPhysics.isColliding(new Vector2(x, y), new Vector2(100, 100), 40, 120, 67, 34);

        Assert.True(copterAt(80, 200));   // its top inside the obstacle
        Assert.True(copterAt(80, 80));    // its bottom inside the obstacle
        Assert.False(copterAt(20, 150));  // apart across, before it
        Assert.False(copterAt(150, 150)); // apart across, after it
        Assert.False(copterAt(80, 50));   // apart, above it
        Assert.False(copterAt(80, 230));  // apart, below it
    }
}
