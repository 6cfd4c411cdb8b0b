using System.Reflection;
using Copter;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

/// <summary>
/// Runs a game frame by frame as its program does: SDL's events, then one Update and Draw.
/// Touches go in through the TouchPanel, as the phone's screen (or its stand-in) feeds them.
/// </summary>
public static class GameDriver
{
    static readonly BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
    static int touchId = 1000;

    static object Platform(Game game)
    {
        return typeof(Game).GetField("Platform", Private).GetValue(game);
    }

    public static void Frames(Game game, int count = 1)
    {
        object platform = Platform(game);
        for (int i = 0; i < count; i++)
        {
            platform.GetType().GetMethod("SdlRunLoop", Private).Invoke(platform, null);
            game.RunOneFrame();
        }
    }

    public static void Tap(Game game, Vector2 at)
    {
        PhoneInput.Touch(++touchId, TouchLocationState.Pressed, at);
        Frames(game);
        PhoneInput.Touch(touchId, TouchLocationState.Released, at);
        Frames(game);
    }

    // One finger held down in the middle of the screen, or lifted
    public static void Touch(Game game, TouchLocationState state)
    {
        PhoneInput.Touch(1, state, new Vector2(400, 240));
        Frames(game);
    }

    public static Vector2 Center(Rectangle area)
    {
        return new Vector2(area.Center.X, area.Center.Y);
    }

    public static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, Private | BindingFlags.Public).GetValue(owner);
    }

    public static bool IsExiting(Game game)
    {
        return Field<int>(Platform(game), "_isExiting") > 0;
    }

    public static Color Pixel(Game game, int x, int y)
    {
        var pixel = new Color[1];
        game.GraphicsDevice.GetBackBufferData(new Rectangle(x, y, 1, 1), pixel, 0, 1);
        return pixel[0];
    }
}
