using Copter;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Game1Tests
{
    [Fact]
    public void StartsAndDrawsTheMenu()
    {
        using (var game = new Game1())
        {
            game.Components.Add(new PhoneInput(game));
            game.RunOneFrame();

            var pixel = new Color[1];
            game.GraphicsDevice.GetBackBufferData(new Rectangle(5, 5, 1, 1), pixel, 0, 1);
            Assert.Equal(new Color(0x20, 0x30, 0x50), pixel[0]);
        }
    }
}
