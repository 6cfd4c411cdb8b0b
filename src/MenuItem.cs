/*
 * Draws a touchable menu entry as text inside the Destination rectangle and raises Click when a
 * finger that went down inside it is lifted inside it. Update works out the text positions from
 * SpriteFont, Text and ValueText and stores them. Draw renders from those stored positions, so a
 * change to Destination or the font shows only after the next Update. ProcessTouch follows one
 * touch id at a time and sets isPressed, which Draw uses to pick the blue highlight.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Copter
{
    public class MenuItem : DrawableGameComponent, IProcessTouch
    {
        SpriteBatch spriteBatch;

        public MenuItem(Game game, string text)
            : base(game)
        {
            this.Text = text;
        }

        public Rectangle Destination { get; set; }

        public SpriteFont SpriteFont { get; set; }

        public string Text { get; set; }

        public int Offset { get; set; }

        public string ValueText { get; set; }

        public event System.EventHandler Click;

        Vector2 textPosition;
        Vector2 valueTextPosition;
        bool isPressed;
        /// <summary>
        /// Id of the touch that went down inside this item, or null when no touch is being
        /// followed.
        /// </summary>
        int? touchId = null;

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (this.SpriteFont != null)
            {
                // With no value text, the label is centred in both directions; if Text is empty,
                // neither branch runs and the old positions stay.
                if (!string.IsNullOrEmpty(this.Text) && string.IsNullOrEmpty(this.ValueText))
                {
                    Vector2 measured = this.SpriteFont.MeasureString(this.Text);
                    // For example, a Destination of (100,200,300,60) and text measuring 100x20
                    // gives x = 100+(300-100)/2 = 200 and y = 200+(60-20)/2 = 220, truncated to
                    // whole pixels.
                    textPosition = new Vector2((int)(this.Destination.Left + (this.Destination.Width - measured.X) / 2), (int)(this.Destination.Top + (this.Destination.Height - measured.Y) / 2));
                }
                else if (!string.IsNullOrEmpty(this.Text) && !string.IsNullOrEmpty(this.ValueText))
                {
                    Vector2 measured = this.SpriteFont.MeasureString(this.Text);
                    // With a value text, the label is left-aligned and the value starts Offset
                    // pixels to the right. Both use the label's measured height for vertical
                    // centring.
                    textPosition = new Vector2(this.Destination.Left, (int)(this.Destination.Top + (this.Destination.Height - measured.Y) / 2));
                    valueTextPosition = new Vector2(this.Destination.Left + Offset, (int)(this.Destination.Top + (this.Destination.Height - measured.Y) / 2));
                }
            }

            base.Update(gameTime);
        }

        public bool ProcessTouch(TouchLocation touch)
        {
            bool touchHandled = false;
            // Check to see if the touch is contained within the menu option
            bool isContained = this.Destination.Contains((int)touch.Position.X, (int)touch.Position.Y);

            switch (touch.State)
            {
                // A press outside the bounds is not claimed and returns false. A press inside
                // replaces any touch id already stored.
                case TouchLocationState.Pressed:
                    if (isContained)
                    {
                        this.isPressed = true;
                        this.touchId = touch.Id;
                        touchHandled = true;
                    }
                    break;
                case TouchLocationState.Moved:
                    if (this.touchId != null && this.touchId == touch.Id)
                    {
                        // The highlight follows the finger, turning off when it slides out and on
                        // again when it slides back in.
                        this.isPressed = isContained;
                        touchHandled = true;
                    }
                    break;
                case TouchLocationState.Released:
                    // Touches with other ids are ignored, so one finger cannot finish another
                    // finger's press.
                    if (this.touchId != null && this.touchId == touch.Id)
                    {
                        // If we had released the finger within the bounds, trigger the click event.
                        if (isContained && this.Click != null)
                        {
                            this.Click(this, System.EventArgs.Empty);
                        }

                        // The stored id is cleared even when the release is outside the bounds, so
                        // the item is ready for a new press.
                        this.touchId = null;
                        this.isPressed = false;

                        // Tell the main program that we handled the touch action
                        touchHandled = true;
                    }
                    break;
            }

            return touchHandled;
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

            if (this.SpriteFont != null && !string.IsNullOrEmpty(this.Text))
            {
                spriteBatch.DrawString(this.SpriteFont, this.Text, this.textPosition, isPressed ? Color.Blue : Color.White);
            }
            
            if (this.SpriteFont != null && !string.IsNullOrEmpty(this.ValueText))
            {
                spriteBatch.DrawString(this.SpriteFont, this.ValueText, this.valueTextPosition, isPressed ? Color.Blue : Color.White);
            }

            spriteBatch.End();

            base.Draw(gameTime);
        }

        public void enable()
        {
            // Only Visible changes; Enabled is left as it is, so Update keeps running while the
            // item is hidden.
            this.Visible = true;
        }
        
        public void disable()
        {
            this.Visible = false;
        }
    }
}
