// Stand-in for the ad service, Microsoft.Advertising.Mobile.Xna: it shows no ad, never engages
// and consumes no input.
using Microsoft.Xna.Framework;

namespace Microsoft.Advertising.Mobile.Xna
{
    public enum RotationMode
    {
        Rotate0
    }

    public class Ad
    {
        public bool Visible { get; set; }

        public bool Engaged { get { return false; } }
    }

    public class AdManager : GameComponent
    {
        public AdManager(Game game, string applicationId)
            : base(game)
        {
        }

        public bool TestMode { get; set; }

        public bool InputConsumed { get { return false; } }

        public Ad CreateAd(string adUnitId, Rectangle area, RotationMode rotationMode, bool visible)
        {
            return new Ad { Visible = visible };
        }
    }
}
