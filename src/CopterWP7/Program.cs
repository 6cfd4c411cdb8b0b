/*
 * Runs the game with mouse-driven touches and Escape as Back, then disposes it.
 */
namespace Copter
{
    public static class Program
    {
        static void Main()
        {
            using (var game = new CopterScreen())
            {
                game.Components.Add(new PhoneInput(game));
                game.Run();
            }
        }
    }
}
