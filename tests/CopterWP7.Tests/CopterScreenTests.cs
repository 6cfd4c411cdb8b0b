using Copter;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CopterScreenTests
{
    [Fact]
    public void StartsAndDrawsTheMenu()
    {
        using (var game = new CopterScreen())
        {
            game.RunOneFrame();

            var pixel = new Color[1];
            game.GraphicsDevice.GetBackBufferData(new Rectangle(5, 5, 1, 1), pixel, 0, 1);
            Assert.Equal(new Color(0x66, 0xFF, 0x66), pixel[0]);
        }
    }
}
