/*
 * Runs a touch-driven scrolling game with a menu screen and a play screen, chosen by menuScreen.
 * On the menu, a tap on the sound box toggles music and a touch on the start area begins play.
 * During play, holding a touch raises the copter and otherwise it falls, while two obstacles and a
 * bonus scroll left at a growing speed and respawn at random heights on the right. Hitting an
 * obstacle or the screen limits sets gameOver. After 65 more updates, GameOver records the score
 * and resets the positions, and the menu returns.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;


namespace Copter
{

    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont font;
        Texture2D copter, obstacle1, obstacle2, line, objectBonus, start;
        Vector2 position, obstacle1Position, obstacle2Position, objectBonusPosition;
        bool goUp, objectBonusVisible = true;
        int bonus;
        /// <summary>
        /// Grows by acceleration every play update, so after 100 updates it is 11 pixels per
        /// update.
        /// </summary>
        float scrollSpeed = 10.0f;
        float acceleration = 0.01f;
        int speed;
        float distance;
        bool gameOver, playing;
        /// <summary>
        /// Counts updates since gameOver was set and drives the delay before returning to the menu.
        /// </summary>
        int gameOverPaused;
        float lastScore, bestScore;
        Rectangle soundBox;
        Texture2D soundTextOn, soundTextOff;
        bool sound = true;
        Color colorCopter;
        bool menuScreen = true;
        Song song;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // 333333 ticks is about 33.3 ms, so Update runs about 30 times a second and the
            // 65-update pause lasts about 2.2 seconds.
            TargetElapsedTime = TimeSpan.FromTicks(333333);
            InactiveSleepTime = TimeSpan.FromSeconds(1);
            graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft;
        }

        protected override void Initialize()
        {
            goUp = false;
            position = new Vector2(150, 150);
            obstacle1Position = new Vector2(500, 400);
            speed = 7;
            lastScore = 0.0f;
            bestScore = 0.0f;
            obstacle2Position = new Vector2();
            soundBox = new Rectangle(560, 0, 100, 100);
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            copter = Content.Load<Texture2D>("copter");
            obstacle1 = Content.Load<Texture2D>("column");
            obstacle2 = Content.Load<Texture2D>("rooffloor");
            line = Content.Load<Texture2D>("line");
            font = Content.Load<SpriteFont>("text");
            start = Content.Load<Texture2D>("splash");
            objectBonus = Content.Load<Texture2D>("object");
            soundTextOn = Content.Load<Texture2D>("soundOn");
            soundTextOff = Content.Load<Texture2D>("soundOff");
            song = Content.Load<Song>("song");
        }

        protected override void UnloadContent()
        {

        }

        private void GameOver()
        {
            goUp = false;
            // Each rescued bonus is worth 100 points, so a distance of 250.6 with 3 bonuses gives
            // 550.6.
            lastScore = distance + 100 * bonus;

            if (lastScore > bestScore)
            {
                bestScore = lastScore;
            }

            distance = 0;
            bonus = 0;
            scrollSpeed = 10.0f;
 
            colorCopter = Color.White;

            position = new Vector2(150, 150);
            obstacle1Position = new Vector2(500, 400);
            obstacle2Position = new Vector2();
        }

        protected override void Update(GameTime gameTime)
        {
            // The Back button ends the run through the same 65-update countdown as a crash.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                gameOver = true;

            TouchCollection touchCollection = TouchPanel.GetState();

            foreach (TouchLocation tl in touchCollection)
            {

                if (menuScreen)
                {
                    // The sound box bounds are exclusive, and only a Released touch toggles, so
                    // one tap flips the setting once rather than on every update it is held.
                    if (tl.Position.X > soundBox.X && tl.Position.X < (soundBox.X + soundBox.Width) && tl.Position.Y > soundBox.Y && tl.Position.Y < (soundBox.Y + soundBox.Height))
                    {
                        if (tl.State == TouchLocationState.Released)
                        {
                            sound = !sound;
                            if (!sound)
                            {
                                MediaPlayer.Stop();
                                // Clearing playing lets the play loop restart the song once sound
                                // is turned back on.
                                playing = false;
                            }
                        }
                    }
                    else if (tl.Position.X >= 521 && tl.Position.X <= 707 && tl.Position.Y >= 204 && tl.Position.Y <= 273)
                    {
                        menuScreen = false;
                    }
                }
                else
                {
                    // A Moved touch leaves goUp unchanged, so a held finger keeps the copter
                    // climbing until it is lifted.
                    if (tl.State == TouchLocationState.Pressed)
                    {
                        goUp = true;
                    }
                    else if (tl.State == TouchLocationState.Released)
                    {
                        goUp = false;
                    }
                }
            }

            if (!gameOver && !menuScreen)
            {
                #region Playing (game logic)
                scrollSpeed += acceleration;
                // Distance grows by a fixed 0.41 per update whatever the scroll speed, so 100
                // updates add 41 points.
                distance += 0.4f + acceleration;

                if (sound && !playing)
                {
                    playing = true;
                    MediaPlayer.Play(song);
                }

                // An obstacle keeps moving until its right edge reaches 0. It is then placed at
                // the right edge of the back buffer with a random Y between 0 and the buffer
                // height minus a texture height.
                if (obstacle2Position.X + obstacle2.Width > 0)
                {
                    obstacle2Position.X -= scrollSpeed;
                }
                else
                {
                    Random rand2 = new Random();
                    obstacle2Position = new Vector2(graphics.PreferredBackBufferWidth, rand2.Next(graphics.PreferredBackBufferHeight - obstacle1.Height));
                }
                if (goUp)
                {
                    position.Y -= speed;
                }
                else
                {
                    position.Y += speed;
                }

                if (obstacle1Position.X + obstacle1.Width > 0)
                {
                    obstacle1Position.X -= scrollSpeed;
                }
                else
                {
                    Vector2 vector;
                    // Re-rolls the Y while a box the size of the bonus texture at the candidate
                    // point overlaps obstacle2 both vertically and horizontally.
                    do
                    {
                        Random rand = new Random();
                        vector = new Vector2(graphics.PreferredBackBufferWidth, rand.Next(graphics.PreferredBackBufferHeight - obstacle2.Height));
                    } while (!((vector.Y + objectBonus.Height < obstacle2Position.Y) || (vector.Y > obstacle2Position.Y + obstacle2.Height)) && (vector.X <= (obstacle2Position.X + obstacle2.Width)) && ((vector.X + objectBonus.Width) >= obstacle2Position.X));
                    obstacle1Position = vector;
                }

                if (objectBonusPosition.X + objectBonus.Width > 0)
                {
                    objectBonusPosition.X -= scrollSpeed;
                }
                else
                {
                    // Making the bonus visible again on respawn is what lets AddScore count it on
                    // the next pass.
                    objectBonusVisible = true;
                    Vector2 test;
                    // Keeps drawing candidates until one clears both obstacles, using the same
                    // overlap test as the obstacle1 respawn.
                    while (true)
                    {
                        Random rand = new Random();

                        test = new Vector2(graphics.PreferredBackBufferWidth, rand.Next(graphics.PreferredBackBufferHeight - obstacle1.Height));
                        if (!((test.Y + objectBonus.Height < obstacle1Position.Y) || (test.Y > obstacle1Position.Y + obstacle1.Height)) && (test.X <= (obstacle1Position.X + obstacle1.Width)) && ((test.X + objectBonus.Width) >= obstacle1Position.X) )
                        {
                            continue;
                        }
                        if (!((test.Y + objectBonus.Height < obstacle2Position.Y) || (test.Y > obstacle2Position.Y + obstacle2.Height)) && (test.X <= (obstacle2Position.X + obstacle2.Width)) && ((test.X + objectBonus.Width) >= obstacle2Position.X))
                        {
                            continue;
                        }
                        break;

                    }
                    objectBonusPosition = test;
                   
                }
                // The run is lost on a hit with either obstacle, on the copter's top going above
                // 0, or on its bottom passing the top of the lower line. The copter is then tinted
                // red.
                if (CopterPhysics.isColliding(position, obstacle1Position, obstacle1.Width, obstacle1.Height, copter.Width, copter.Height) || CopterPhysics.isColliding(position, obstacle2Position, obstacle2.Width, obstacle2.Height, copter.Width, copter.Height) || position.Y < 0 || position.Y + copter.Height > graphics.PreferredBackBufferHeight - line.Height)
                {
                    colorCopter = Color.Red;
                    gameOver = true;
                }
                else
                {
                    colorCopter = Color.White;
                }

                // This test holds on every update the copter overlaps the bonus. AddScore hides
                // the bonus on the first hit, so it is counted once.
                if (CopterPhysics.isColliding(position, objectBonusPosition, objectBonus.Width, objectBonus.Height, copter.Width, copter.Height))
                {
                    AddScore();
                }
                #endregion
            }
            else if (gameOver)
            {
                gameOverPaused++;
            }
            // The check sits outside the gameOver branch, but only that branch raises the counter,
            // so a reset happens only after a crash or Back.
            if (gameOverPaused >= 65)
            {
                GameOver();
                // GameOver runs first so it can read the finished distance and bonus before
                // gameOver and the counter are cleared.
                gameOver = false;
                menuScreen = true;
                gameOverPaused = 0;
            }

            base.Update(gameTime);
        }

        private void AddScore()
        {
            // Counts the bonus only while it is visible, then hides it.
            if (objectBonusVisible)
            {
                bonus++;
            }
            objectBonusVisible = false;
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();
            if (!menuScreen)
            {
                spriteBatch.Draw(obstacle1, obstacle1Position, Color.Blue);
                spriteBatch.Draw(obstacle2, obstacle2Position, Color.Red);
                spriteBatch.Draw(line, new Vector2(0, 0), Color.Blue);
                spriteBatch.Draw(line, new Vector2(0, graphics.PreferredBackBufferHeight - line.Height), Color.Red);
                if(objectBonusVisible)
                    spriteBatch.Draw(objectBonus, objectBonusPosition, Color.White);
                spriteBatch.Draw(copter, position, colorCopter);
                // The distance is truncated to an int for display and excludes the bonus points
                // added in GameOver.
                spriteBatch.DrawString(font, "Points: " + ((int)distance).ToString() + "         Rescued Soldiers: " + bonus.ToString(), new Vector2(2, graphics.PreferredBackBufferHeight - 70), Color.White);
            }
            else
            {
                // The menu draws the splash stretched to 800 by 480 and the sound box icon for the
                // current setting. The scores use format "00", which rounds and pads, so 7.3 shows
                // as "07" and 550.6 as "551".
                spriteBatch.Draw(start, new Rectangle(0, 0, 800, 480), Color.White);
                spriteBatch.Draw(sound ? soundTextOn : soundTextOff, soundBox, Color.White);
                spriteBatch.DrawString(font, "Best score: " + bestScore.ToString("00") + " | Last score: " + lastScore.ToString("00"), new Vector2(50, 440), Color.White);
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
