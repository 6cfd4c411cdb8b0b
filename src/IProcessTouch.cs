using Microsoft.Xna.Framework.Input.Touch;

namespace Copter
{
    /// <summary>
    /// Implemented by components that may take a touch; returning true reports it was consumed.
    /// </summary>
    public interface IProcessTouch
    {
        /// <summary>
        /// Processes the touch. If the touch is processed, return true, otherwise false.
        /// </summary>
        /// <param name="touch">The touch.</param>
        /// <returns>Wether the touch is processed or not.</returns>
        bool ProcessTouch(TouchLocation touch);
    }
}
