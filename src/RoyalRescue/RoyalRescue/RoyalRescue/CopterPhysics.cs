/*
 * Tests whether the copter's box touches an obstacle's box, with edges that exactly meet counting
 * as a touch; Game1 uses it for obstacle hits and bonus pickups.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Copter
{
    public static class CopterPhysics
    {
        public static bool isColliding(Vector2 position, Vector2 obstaclePos, int obstacleWidth, int obstacleHeight, int copterWidth, int copterHeight)
        {
            if (position.X + copterWidth >= obstaclePos.X && position.X <= obstaclePos.X + obstacleWidth)
            {
                // A hit needs the copter's bottom edge or its top edge to lie inside the
                // obstacle's vertical span.
                if ((position.Y + copterHeight >= obstaclePos.Y && position.Y + copterHeight <= obstaclePos.Y + obstacleHeight) || (position.Y >= obstaclePos.Y && position.Y <= obstaclePos.Y + obstacleHeight))
                    return true;
            }
            return false;
        }
    }
}
