using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using System.Text;
using Microsoft.Advertising.Mobile.Xna;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;


namespace Copter
{
    /// <summary>
    /// A simple copter game. The game is a simple cave althought the background
    /// of the cave can vary. The images can be a classic cave as we used to in the old days
    /// It can be rock cave or ice cave.
    /// The main goal of the game is to move along the cave. The game is complete when the 
    /// copter skids on the cave's edges.
    /// 
    /// It is possible to play the game at 3 different speeds:
    /// - low - for the regular is-it mode
    /// - medium - for the guy that want to be a little bit more challenged
    /// - high - when your horoscope told you to be crazy
    /// </summary>
    public class CopterScreen : Microsoft.Xna.Framework.Game
    {
        // Used to set the speed so we can adapt the speed in the future
        public const int SPEED_LOW = 1;
        /// <summary>
        /// These values are saved as integers in the settings file, so changing them changes the
        /// meaning of stored settings.
        /// </summary>
        public const int SPEED_MEDIUM = 2;
        public const int SPEED_HIGH = 3;

        // Used to set the background image of the cave
        public const int BACKGROUND_CLASSIC = 1;
        /// <summary>
        /// These are also saved as integers in the settings file, and the menu cycles Classic, Rock
        /// cave, Ice cave in this numeric order.
        /// </summary>
        public const int BACKGROUND_CAVE = 2;
        public const int BACKGROUND_ICE = 3;

        private const int GAME_STATE_MENU = 1;
        private const int GAME_STATE_PLAY = 2;

        /// <summary>
        /// The number of the blocks that we are going to keep in a circular list
        /// </summary>
        private const int BLOCK_NUM = 32;
        /// <summary>
        /// A magic number used to scale the objects so we can run them on different
        /// resolutions
        /// </summary>
        private const int SIZE_NUM = 800;  //480x800
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;

        private SpriteFont scoreFont;
        private SpriteFont menuFont;
        private SpriteFont playFont;

        private Viewport viewport;

        /// <summary>
        /// Store the block of the cave in a circular list
        /// </summary>
        private Block[] cave = new Block[BLOCK_NUM];
        /// <summary>
        /// Store the copter's trail in a circular list
        /// </summary>
        private int[] trail = new int[BLOCK_NUM];

        /// <summary>
        /// The settings of the game - store the game elements and the user's
        /// sores
        /// </summary>
        public CopterSettings settings;

		/// <summary>
		/// Define the menus for the game
		/// </summary>
		private MenuItem playMenu;
        private MenuItem backgroundMenu;
        private MenuItem speedMenu;
        private MenuItem otherMenu;

        private int gameState;

        // The current height and width of the display - this will help us support 
        // a lot of resolutions
        private int gheight = 0;
        private int gwidth = 0;

        private int copterX = 160;
        /// <summary>
        /// These are base sizes in pixels. Initialize multiplies both in place by the screen
        /// scalar, so after that they hold the scaled size.
        /// </summary>
        private int copterWidth = 67;
        private int copterHeight = 34;
        /// <summary>
        /// A variable to hold the global index of the upper body of the cave
        /// for example if it held the value 17 it means that cave[17] 
        /// is the most upper block of the cave
        /// </summary>
        private int cavePosition = 0;
        /// <summary>
        /// The next slot of trail to write, always 0 to BLOCK_NUM - 1.
        /// </summary>
        private int trailPosition = 0;

        /// <summary>
        /// The height of blocks
        /// </summary>
        private int blockHeight = 0;
        /// <summary>
        /// The width of each block
        /// </summary>
        private int blockWidth = 0;

        private bool crashed = false;
        /// <summary>
        /// The top edge of the copter - this indicates the height of the copter
        /// </summary>
        private int copterY = 0;

        /// <summary>
        /// The score. Draw also derives the horizontal scroll of the cave and background from it.
        /// </summary>
        private int distance = 0;

        /// <summary>
        /// True if we need to go down vertically, false if we need to go up
        /// </summary>
        private bool direction = false;

        /// <summary>
        /// The length of each level i.e. the number of blocks that we need to wait
        /// until we transfer the level
        /// </summary>
        private int length;

        /// <summary>
        /// Pixels the cave's upper edge moves per generated block during the current segment; it
        /// can be negative.
        /// </summary>
        private int stepSize = 0;

        /// <summary>
        /// The size of the cave itself
        /// </summary>
        private int caveHeight = 0;

        /// <summary>
        /// Basic images fot the copter
        /// We also added images of the copter falling up. It is an optimization - this is a bit
        /// faster than rotating the regular images
        /// </summary>
        private Texture2D copterBmp;
        private Texture2D copterUpBmp;
        private Texture2D copter1Bmp;
        private Texture2D copter1UpBmp;
        private Texture2D copter2Bmp;
        private Texture2D copter2UpBmp;
        private Texture2D copterCrashBmp;

        /// <summary>
        /// A small cloud behind the copter
        /// </summary>
        private Texture2D cloudBmp;

        /// <summary>
        /// Images of the pause and resume play buttons
        /// </summary>
        private Texture2D playBmp;
        private Texture2D pauseBmp;
        private Texture2D pausedMsgBmp;

        /// <summary>
        /// Textures of the cave background
        /// </summary>
        private Texture2D rockCaveBmp;
        private Texture2D iceCaveBmp;

        private Color backgroundColor = new Color(0x66, 0xFF, 0x66);
        private Color backgroundIColor = new Color(0x5C, 0xE6, 0x5C);

        /// <summary>
        /// A 1x1 white texture that Draw tints with its colour argument to paint solid rectangles
        /// of any colour and size.
        /// </summary>
        private RenderTarget2D tinyTexture;

        // The rectangle used to draw the background and cave - we prefer to save this as a global
        // variable so we can save time operating the new operator
        private Rectangle rect;
        private Rectangle bkgndRect;
        private Rectangle copterRect;
        /// <summary>
        /// Index into copterArr or copterUpArr, always 0 to 3.
        /// </summary>
        private int copterIndx;

        private bool initialized = false;
        private bool paused = false;

        /// <summary>
        /// A simulated clock advanced by a fixed amount in each playing Update, not read from
        /// gameTime. The climb and fall speeds are computed from it.
        /// </summary>
        private long nowtime = 0;

        private Random generator = new Random();

        /// <summary>
        /// This indicates the counter of the game - how much time the user cant
        /// move the copter
        /// </summary>
        private int crashCounter = 0;

        private Vector2 scoreVector;
        private StringBuilder scoreText = new StringBuilder();

        private AdManager adManager;
        private Ad bannerAd;

        /// <summary>
        /// variable that are used for the animation of the copter - saved
        /// as global variables so we can improve performance
        /// </summary>
        private float showRatio = 1.0f;
        private Texture2D[] copterArr = new Texture2D[4];
        private Texture2D[] copterUpArr = new Texture2D[4];

        /// <summary>
        /// -1 means inactive. After the first touch exactly one of the two is 0, marking whether
        /// the copter climbs or falls. Both at -1 means the round waits for a touch.
        /// </summary>
        private long gasStartTime = -1;
        private long noGasStartTime = -1;
        public CopterScreen()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.IsFullScreen = true;
            Content.RootDirectory = "Content";
            adManager = new AdManager(this, "YOUR_APPLICATION_ID");
            adManager.TestMode = false;
            Components.Add(adManager);
            // Landscape only, so the viewport width is the longer side.
            graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;

            // We used the graphic setting in order to scale the game
            graphics.PreferredBackBufferWidth = SIZE_NUM;
            graphics.PreferredBackBufferHeight = 480;

            // Set the frame rate of the device
            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            // 333333 ticks of 100 ns is about 33.3 ms, or 30 updates per second. Movement in
            // Update is counted per frame, so changing this changes how fast the game plays.
            TargetElapsedTime = TimeSpan.FromTicks(333333); //30 FPS
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // The viewport size read here drives every layout value. It must be set before
            // resetGame and before LoadContent calls initMenus.
            viewport = graphics.GraphicsDevice.Viewport;
            gwidth = viewport.Width;
            gheight = viewport.Height;
            bkgndRect = new Rectangle(0, 0, gwidth, gheight);
            copterRect = new Rectangle();
            rect = new Rectangle();

            scoreVector = new Vector2(10, gheight - 30);

            // Settings must be loaded before resetGame and initMenus, which read the best score,
            // speed and background.
            settings = CopterSettings.Load();
            gameState = GAME_STATE_MENU;

            // The scalar of the bitmaps. Why on earth did we choose a magic number of 480x800?
            float scalar = (gheight + gwidth) / (SIZE_NUM + 0.0f);
            // The scalar is 1.6 at 800x480, since (480 + 800) / 800 = 1.6, so the copter becomes
            // 107x54 pixels. The sizes are scaled in place, so this must run only once.
            copterWidth = (int)Math.Floor(copterWidth * scalar);
            copterHeight = (int)Math.Floor(copterHeight * scalar);

            // Holds an empty list of the cave - we have to make sure not to create more objects inside
            // the main part of the game
            for (int i = 0; i < cave.Length; i++)
            {
                // Blocks are created once here and only re-initialised afterwards, so resetGame
                // must run after this loop.
                cave[i] = new Block();
            }
            // Start a new game only after preparing all the list of all those variables
            resetGame();

            // This must run before base.Initialize, which calls LoadContent, whose initMenus uses
            // these menu items.
            buildMenus();

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
			// Create a new SpriteBatch, which can be used to draw textures.
			// We will use this spriteBatch to draw all of our images
			spriteBatch = new SpriteBatch(GraphicsDevice);

            scoreFont = Content.Load<SpriteFont>(@"ScoreFont");
            menuFont = Content.Load<SpriteFont>(@"MenuFont");
            playFont = Content.Load<SpriteFont>(@"PlayFont");

            // Load the Bitmaps from the resources using the content load 
            copterBmp = Content.Load<Texture2D>(@"copter");
            copterUpBmp = Content.Load<Texture2D>(@"copterup");
            copter1Bmp = Content.Load<Texture2D>(@"copter1");
            copter1UpBmp = Content.Load<Texture2D>(@"copter1up");
            copter2Bmp = Content.Load<Texture2D>(@"copter2");
            copter2UpBmp = Content.Load<Texture2D>(@"copter2up");
            copterCrashBmp = Content.Load<Texture2D>(@"coptercrash");

            cloudBmp = Content.Load<Texture2D>(@"cloud");

            playBmp = Content.Load<Texture2D>(@"play_btn");
            pauseBmp = Content.Load<Texture2D>(@"pause_btn");
            pausedMsgBmp = Content.Load<Texture2D>(@"paused");

            rockCaveBmp = Content.Load<Texture2D>(@"rockcave");
            iceCaveBmp = Content.Load<Texture2D>(@"icecave");

            // The copter's images is a cycle list - so we have 4 images of the copter
            // moving very fast to simulate the helicopter animation
            copterArr[0] = copterBmp;
            copterArr[1] = copter1Bmp;
            copterArr[2] = copter2Bmp;
            // Slot 3 repeats copter1, so the animation plays 0, 1, 2, 1 and loops back smoothly to
            // the first image.
            copterArr[3] = copter1Bmp;

            // We are using another list to hold the copter's animation list when 
            // the copter is going up
            copterUpArr[0] = copterUpBmp;
            copterUpArr[1] = copter1UpBmp;
            copterUpArr[2] = copter2UpBmp;
            copterUpArr[3] = copter1UpBmp;

            // This needs the fonts loaded above and the menus built in Initialize.
            initMenus();

            // We have a tiny texture that we are using which is very small - the renderer has a nice optimization for images that have the same texture
            // we are going to use it to paint the white background of the cave
            tinyTexture = new RenderTarget2D(GraphicsDevice,1,1);
            GraphicsDevice.SetRenderTarget(tinyTexture);
            GraphicsDevice.Clear(Color.White);
            GraphicsDevice.SetRenderTarget(null);

            bannerAd = adManager.CreateAd("YOUR_AD_UNIT_ID", new Rectangle(0, 0, GraphicsDevice.Viewport.Bounds.Width, 80), RotationMode.Rotate0, false);
        }

		/// <summary>
		/// Start a new game
		/// </summary>
		public void resetGame()
        {
            // We use an array to hold the copter animation on the screen
            for (int i = 0; i < trail.Length; i++)
            {
                // -1 marks an empty trail slot, and Draw stops drawing clouds at the first one.
                trail[i] = -1;
            }
            // At 800 wide with a 107 pixel copter: 800 / 3 = 266 in integer division, minus 64.2,
            // floors to 201.
            copterX = (int)Math.Floor(gwidth / 3 - copterWidth*0.6);
            // The +1 makes the 32 blocks cover the whole width despite integer division. At 800
            // wide, 800 / 32 + 1 = 26, and 32 * 26 = 832.
            blockWidth = gwidth / cave.Length + 1;
            trailPosition = 0;

            copterY = gheight / 2;
            crashed = false;
            distance = 0;
            gasStartTime = -1;
            noGasStartTime = -1;
            int caveEdge = 40;
            // At a height of 480 this gives 480 - 80 = 400 pixels of open cave at the start;
            // Update shrinks it over time.
            caveHeight = gheight - 2 * caveEdge;

            // The obstacle height, 96 pixels at a height of 480.
            blockHeight = gheight / 5;
			cavePosition = 0;

            // Each cave instance has an edge (the height of the cave), block (the y position of the block)

            for (int i = 0; i < cave.Length; i++)
            {
                // Every block gets the same 40 pixel top edge, no obstacle (-1) and the full cave
                // height.
                cave[i].init(caveEdge, -1, caveHeight);
            }

            // Update flips this whenever it starts a new segment.
            direction = generator.NextDouble() > 0.5;
            paused = false;

            // One StringBuilder is reused instead of building a new string each frame.
            scoreText.Remove(0, scoreText.Length);
            scoreText.AppendFormat("DISTANCE: {0}   BEST: {1}", distance, settings.BestScore);

            // The show ratio - if the screen is very wide we want to behave as if the game was moving faster and draw
            // a little bit faster. We would have like to do more improvements and support better screen resolutions therefore
            // we have a complex algorithm to update the speed of moving the background
            showRatio = 600.0f / gwidth;
        }

		/// <summary>
		/// Start a new game
		/// </summary>
		public void newGame()
        {
            resetGame();
        }

        /// <summary>
        /// Save the settings
        /// </summary>
        public void saveState()
        {
            settings.Save();
        }

        /// <summary>
        /// Return the point that
        /// indicates the distance to the end of the cave
        /// when a user finishes
        /// </summary>
        /// <returns>The distance 0 - no score yet </returns>
        public int getBestScore()
        {
            return settings.BestScore;
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
			// Allows the game to exit - we use the back button as exiting the game
			GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);            
            // Get the state of the buttons of the game
            GamePadButtons gamePadButtons = gamePadState.Buttons;

			// This is the back button in the screen 
			if (gamePadButtons.Back == ButtonState.Pressed)
            {
                // pressing the back on the main menu is closing the game, outside the game
                // we just restart the game menu
                if (gameState == GAME_STATE_MENU)
                    Exit();
                else
                {
                    // Back during play returns to the menu but leaves the round as it is. Only the
                    // Play menu starts a new game.
                    gameState = GAME_STATE_MENU;
                    playMenu.enable();
                    backgroundMenu.enable();
                    speedMenu.enable();
                    otherMenu.enable();
                    bannerAd.Visible = true;
                    crashCounter = 0;
                }
            }

            // We need to listen to the touch screen so we can be aware of any touches
            TouchCollection touchCollection = TouchPanel.GetState();
            // While the ad is engaged or has taken the input, nothing else runs this frame, so the
            // game is frozen. The back button is handled before this check.
            if(bannerAd.Engaged)
            {
                base.Update(gameTime);
                return;
            }
            if(adManager.InputConsumed)
            {
                base.Update(gameTime);
                return;
            }
            foreach (TouchLocation tl in touchCollection)
            {
                bool touchConsumed = false;
                // Go all over the entries and find if there is a component that can receive the touch messages
                foreach (IGameComponent component in Components)
                {
                    // Menu components receive touches only while the menu is shown.
                    if (component is IProcessTouch touchable && gameState == GAME_STATE_MENU && touchable.ProcessTouch(tl))
                    {
                        touchConsumed = true;
                        break;
                    }
                }
                if (!touchConsumed && gameState == GAME_STATE_PLAY)
                {
                    int x = (int)tl.Position.X;
                    int y = (int)tl.Position.Y;
                    // While paused, touches outside the 75x75 pause corner end the frame. The
                    // button is drawn 40x40, but its hit area is 75x75.
                    if (paused && x < gwidth - 75 && y < gheight - 75)
                    {
                        base.Update(gameTime);
                        return;
                    }
                    // Only the Pressed state toggles, so holding a finger on the button flips
                    // pause once.
                    if (x >= gwidth - 75 && y >= gheight - 75 && tl.State == TouchLocationState.Pressed)
                    {
                        paused = !paused;
                        base.Update(gameTime);
                        return;
                    }

                    if (tl.State == TouchLocationState.Pressed)
                    {
                        // This restarts the climb clock. With nowtime at 10, the first climb step
                        // is 0 pixels. When several touches arrive in one frame, the last one
                        // decides.
                        gasStartTime = 0;
                        nowtime = gasStartTime + 10;
                        noGasStartTime = -1;
                    }
                    else if (tl.State == TouchLocationState.Released)
                    {
                        // Releasing starts the fall clock the same way, 10 units in.
                        gasStartTime = -1;
                        noGasStartTime = 0;
                        nowtime = noGasStartTime + 10;
                    }
                }
            }

            // This is checked after touch handling so the pause button can still resume.
            if(paused)
            {
                base.Update(gameTime);
                return;
            }
            // In case that we are not rolling a gas or moving down we cant continue this moves. We have
            // to wait until the user start touching the screen
            if(gasStartTime == -1 && noGasStartTime == -1)
            {
                base.Update(gameTime);
                return;
            }
            if(crashed)
            {
                // crashCounter counts only frames in play after the crash. 50 frames at 30 per
                // second is about 1.7 seconds before the menu returns. The best score was already
                // saved on the crash frame.
                if (gameState == GAME_STATE_PLAY && ++crashCounter == 50)
                {
                    gameState = GAME_STATE_MENU;
                    playMenu.enable();
                    backgroundMenu.enable();
                    speedMenu.enable();
                    otherMenu.enable();
                    bannerAd.Visible = true;
                    crashCounter = 0;

                }
                base.Update(gameTime);
                return;
            }

            // We added more speed modes, so now we can update the distance
            // for the speed levels. 
            distance += settings.Speed == SPEED_LOW || settings.Speed == SPEED_MEDIUM ? 1 : 2;

            // If the speed is medium we will skip every forth score - we will just
            // promote the score by one
            if (settings.Speed == SPEED_MEDIUM && distance % 4 == 3)
                distance += 1;

            // One entry is stored per playing frame, holding the height before this frame's move;
            // the index wraps at BLOCK_NUM.
            trail[trailPosition++] = copterY;
            if (trailPosition == BLOCK_NUM)
            {
                trailPosition = 0;
            }

            // We have to choose the speed of the copter. If it hold gas then he is going to climb very fast and if we are 
            // not pushing he is going down
            if (gasStartTime != -1)
            {
                // Climb speed grows with the time held and is capped at 6 pixels per frame. At low
                // speed nowtime goes 10, 60, 110, giving 0, 1, 2 pixels, and the cap is reached at
                // 310, the seventh frame.
                int speed = (int)Math.Floor((nowtime - gasStartTime) / 50.0);
                copterY -= Math.Min(speed, 6);
            }
            else
            {
                // Falling ramps up faster and is capped at 9. At low speed, nowtime 10, 60, 110
                // gives 0, 2, 3 pixels per frame.
                int speed = (int)Math.Floor((nowtime - noGasStartTime) / 30.0);
                copterY += Math.Min(speed, 9);
            }
            // A larger step per frame makes the climb and fall ramp up sooner, so the ramp is
            // quickest at low speed.
            nowtime += settings.Speed == SPEED_LOW ? 50 : settings.Speed == SPEED_MEDIUM ? 40 : 30;

            // In order to change direction we need to skip every second step, because we need to make sure that the game is acceptable
            if ((settings.Speed == SPEED_LOW || settings.Speed == SPEED_MEDIUM) && distance % 2 == 0 || settings.Speed == SPEED_HIGH)
            {
                // At low and medium speed the cave advances one block only when distance is even;
                // at high speed it advances every frame. prvBlock is the newest block, wrapping to
                // the last slot when cavePosition is 0.
                Block prvBlock = cave[cavePosition == 0 ? cave.Length - 1 : cavePosition - 1];
                if(length == 0)
                {
                    direction = !direction;
                    int edge = (int)Math.Floor(direction ? generator.NextDouble() * prvBlock.edge + 5 : generator.NextDouble() * (gheight - prvBlock.height - 10));
                    // Each segment is 7 to 16 blocks long.
                    length = (int)Math.Floor(generator.NextDouble() * 10) + 7;
                    // We don't want to change the distance too quickly so we better divide it into small steps
                    stepSize = (edge - prvBlock.edge) / length;
                    // The cave narrows one pixel per segment and stops once caveHeight -
                    // blockHeight reaches copterHeight. At 800x480 that floor is 96 + 54 = 150.
                    if (caveHeight - blockHeight > copterHeight)
                        caveHeight--;
                }
                int newEdge = prvBlock.edge + stepSize;

                // We need to randomize the blocks as well so we can have nice boundaries everywhere
                int newBlock = -1;
                // Obstacles appear only when distance is a multiple of 17, 19 or 23. At high speed
                // distance is always even, so obstacles come at multiples of 46.
                if (distance % (settings.Speed == SPEED_LOW ? 17 : settings.Speed == SPEED_MEDIUM ? 19 : 23) == 0)
                {
                    // The obstacle's top falls between 10 pixels above the new edge and gheight -
                    // blockHeight + 10 pixels below it. It can therefore overlap or pass the cave
                    // walls, and Draw clamps the pieces it draws.
                    newBlock = (int)(newEdge - 10 + generator.NextDouble() * (gheight - blockHeight + 20));
                }
                length--;
                // This overwrites the oldest slot and advances, so cavePosition then points at the
                // oldest block, which Draw puts in the leftmost column.
                cave[cavePosition++].init(newEdge, newBlock, caveHeight);
                if (cavePosition == BLOCK_NUM)
                {
                    cavePosition = 0;
                }
            }

			// Test if the copter crashed
			// Notice - we are not checking colusion bases on pixels. This can feel a bit strange
			// when a user crashes although he didn't get close to the block, but we asume that
			// it will not be so apparent
			for (int i = copterX / blockWidth; i < (copterX + copterWidth) / blockWidth && !crashed; i++)
            {
                // The loop tests columns from copterX / blockWidth up to, but not including,
                // (copterX + copterWidth) / blockWidth. That is 7 to 10 for x 201, width 107,
                // block 26. The + 1 reads the block that Draw places one column to the right of
                // column i.
                Block c = cave[(cavePosition + i + 1) % cave.Length];
                // Touching a wall exactly counts as a crash.
                if (copterY <= c.edge || copterY + copterHeight >= c.edge + c.height)
                    crashed = true;
                else if(c.block != -1)
                {
                    // A crash occurs when the copter's top or bottom edge lies inside the
                    // obstacle's vertical span, ends included.
                    if ((copterY >= c.block && copterY <= c.block + blockHeight) || (copterY + copterHeight >= c.block && copterY + copterHeight <= c.block + blockHeight))
                    {
						crashed = true;
                    }
                }
            }
            // This runs only on the crash frame, since later frames leave through the crashed
            // branch above.
            if(crashed && distance > settings.BestScore)
            {
                settings.BestScore = distance;
                // Save the state of the game
                saveState();
            }
			scoreText.Remove(0, scoreText.Length);
            scoreText.AppendFormat("DISTANCE: {0}   BEST: {1}", distance, settings.BestScore);
            base.Update(gameTime);
		}

        /// <summary>
        /// We need to make sure that we don't create too much objects when we are drawing, so we
        /// are going to use a global rectable that we can update and send to the screen
        /// </summary>
        /// <param name="x">The x position</param>
        /// <param name="y">The y position</param>
        /// <param name="w">The width of the rect</param>
        /// <param name="h">The height of the rect</param>
        /// <returns>A shared rectangle that can be used to stretch hide the image</returns>
        private Rectangle createRectF(int x, int y, int w, int h)
        {
            // Rectangle is a struct, so the caller gets a copy. Reusing the field does not alter a
            // rectangle already passed to Draw.
            rect.X = x;
            rect.Y = y;
            rect.Width = w;
            rect.Height = h;
            return rect;
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Clear the screen
            GraphicsDevice.Clear(Color.CornflowerBlue);

            // Start drawing the elements
            spriteBatch.Begin();
            // When we are not running a menu we need to draw the background. The background is for the cave has a repeatable scanning and also allows 
            // us to move it in a nice way. Once the background of the cave has ended we need to start the image from the start.
            // We have to find the correct location to start the image.
            int caveBgMove = 0;
            if(settings.Speed == SPEED_LOW)
            {
                // At low speed the cave steps one block per two frames. On odd distances the
                // columns shift half a block (13 pixels at width 26) so scrolling looks
                // continuous.
                caveBgMove = (distance % 2) * blockWidth / 2;
            }
            else if(settings.Speed == SPEED_MEDIUM)
            {
                // Update never leaves a medium-speed distance at 3 mod 4, so only remainders 0, 1
                // and 2 occur here. They give shifts of 0, two thirds and one third of a block.
                caveBgMove = distance % 4 == 1 ? blockWidth * 2 / 3 : distance % 4 == 2 ? blockWidth / 3 : 0;
            }
            else
            {
                // At high speed the cave advances a whole block every frame, so no sub-block shift
                // is needed.
                caveBgMove = 0;
            }
            // The position of the evelation 
            int offsetXOfCave = (int)((Math.Floor(distance / 2.0) * blockWidth + caveBgMove) * showRatio);

            // Offsets repeat every 1200 source pixels. The 600x356 window starting at the offset
            // is stretched over the whole screen.
            offsetXOfCave = offsetXOfCave % 1200;
            // Check the various cave backgrounds
            if (settings.Background == BACKGROUND_CAVE)
                spriteBatch.Draw(rockCaveBmp, bkgndRect, createRectF(offsetXOfCave, 0, 600, 356), Color.White);
            else if(settings.Background == BACKGROUND_ICE)
                spriteBatch.Draw(iceCaveBmp, bkgndRect, createRectF(offsetXOfCave, 0, 600, 356), Color.White);
            else
            {
                // Paint the background for the regular background
                spriteBatch.Draw(tinyTexture, bkgndRect, backgroundColor);
            }
            // When we are in the menu we need to cover the game so the user's won't see the cave behind
            // once he get to the screen
            if (gameState == GAME_STATE_MENU)
            {
                // This covers the band between y 40 and gheight - 40 in black while the menu is
                // shown.
                spriteBatch.Draw(tinyTexture, createRectF(0, 40, gwidth, gheight - 80), Color.Black);
            }
            else if (gameState == GAME_STATE_PLAY)
            {
                // Go all over the cave blocks and holes, All the cave is made of blocks. Each block has a top and a bottom and a standing block

                // When we have holes we can have block and one standing block in the middle  or two standing blocks above and below the hole
                // because of the way that the movement of the hole is done in our cave
                for (int i = 0; i < cave.Length; i++)
                {
                    Block b = cave[(i + cavePosition) % BLOCK_NUM];
                    // Subtracting caveBgMove slides the columns left between cave steps. Column 0
                    // holds the oldest block.
                    int x = i * blockWidth - caveBgMove;
                    int y = b.edge;
                    // Check if there is a hole in the cave at this point - in this case we don't want to draw the middle 
                    // block in a full length therefore we are going to draw two blocks 
                    if (b.block != -1)
                    {
                        // draw the upper part for the block
                        int y1 = b.block;
                        // The black rectangles are the open tunnel, so an obstacle shows as
                        // undrawn background between the two pieces. Math.Max keeps a height at
                        // zero when the obstacle extends past the edge or the bottom of the gap.
                        spriteBatch.Draw(tinyTexture, createRectF(x, b.edge, blockWidth, Math.Max(0, y1 - y)), Color.Black);

                        // And the bottom part
                        int y2 = y1 + blockHeight;
                        spriteBatch.Draw(tinyTexture, createRectF(x, y2, blockWidth, Math.Max(0, b.edge + b.height - y2)), Color.Black);
                    }
                    else
                    {
                        // regular block
                        spriteBatch.Draw(tinyTexture, createRectF(x, b.edge, blockWidth, b.height), Color.Black);
                    }
                    // In case that we are in the classic mode, then we use a nice optimization so we can use a regular image that can fit
                    // any screen resolution with a nice gap in the cell
                    if (settings.Background == BACKGROUND_CLASSIC)
                    {
                        // In classic mode only, a 1 pixel black line is drawn at each column's
                        // right edge over the full height.
                        spriteBatch.Draw(tinyTexture, createRectF(x + blockWidth -1, 0, 1, gheight), Color.Black);
                    }
                }

                // Check if the copter crashed and paint it accordingly
                if (crashed)
                {
                    spriteBatch.Draw(copterCrashBmp, createRectF(copterX,copterY,copterWidth,copterHeight), Color.White);
                }
                else 
				// check if we can push the copter up or if we are just falling (we are saving an expensive images
				// Rotation usually leads to a slower game
				if (noGasStartTime == -1)
                {
                    // special case when particular copter is moving up
                    spriteBatch.Draw(copterUpArr[copterIndx], createRectF(copterX, copterY, copterWidth, copterHeight), Color.White);
                }
                else
                {
                    // Move the copter down
                    spriteBatch.Draw(copterArr[copterIndx], createRectF(copterX, copterY, copterWidth, copterHeight), Color.White);
                }
                // The copter has 4 standing images. 
                copterIndx = (++copterIndx) % copterArr.Length;

                // Draw the cloud trails behind the copter image - draw them all the way down to the start of the screen
				// Notice that the cloud has a white background which is bad, but there's nothing that we can do because
				// this is a JPEG image
				// The image is a cycling list so we are starting from the top trailPosition of the list until we get
				// to the beginning of the screen
				int t = trailPosition == 0 || (trailPosition >= trail.Length) ? trail.Length - 1 : trailPosition - 1;
                // This walks backwards from the newest trail entry, drawing at most 15 clouds 12
                // pixels apart to the left, one per recorded frame. It stops at an empty (-1)
                // slot.
                for (int i = 0; i < 15 && trail[t] != -1; t = (t == 0 ? trail.Length - 1 : t - 1), i++)
                {
                    spriteBatch.Draw(cloudBmp, createRectF(copterX - i * 12, trail[t] + 10, 12, 12), Color.White);
                }
            }

            // Draw the score in the left bottom corner
            spriteBatch.DrawString(scoreFont, scoreText, scoreVector, settings.Background == BACKGROUND_CLASSIC? Color.Blue : settings.Background == BACKGROUND_CAVE ? Color.White : Color.Black);

            // Paint the play and push button in the right hand
            if (paused)
                spriteBatch.Draw(playBmp, createRectF(gwidth - 40, gheight - 40, 40, 40), Color.White);
            else
                spriteBatch.Draw(pauseBmp, createRectF(gwidth - 40, gheight - 40, 40, 40), Color.White);

            // When paused, draw the paused sign in the middle of the screen
            if(paused)
            {
                spriteBatch.Draw(pausedMsgBmp, createRectF(gwidth / 2 - 100, gheight / 2 - 35, 200, 78), Color.White);
            }

            spriteBatch.End();

            base.Draw(gameTime);
        }


		/// <summary>
		/// Create the components that are responsible for creating the menu for the game
		/// </summary>
		public void buildMenus()
        {
            playMenu = new MenuItem(this, "Play");
            playMenu.Click += OnPlayMenuClick;
            Components.Add(playMenu);

            backgroundMenu = new MenuItem(this, "Background");
            backgroundMenu.Click += OnBackgroundMenuClick;
            Components.Add(backgroundMenu);

            speedMenu = new MenuItem(this, "Speed");
            speedMenu.Click += OnSpeedMenuClick;
            Components.Add(speedMenu);

			otherMenu = new MenuItem(this, "Other Apps");
			otherMenu.Click += OnOtherMenuClick;
			Components.Add(otherMenu);
		}

		/// <summary>
		/// Position the meny items
		/// </summary>
		public void initMenus()
        {
            // The constant nad menu textures are initiaizied here so we can evalate the size of the text properly
            int items = 4;
            playMenu.SpriteFont = playFont;
            Vector2 measure = menuFont.MeasureString(playMenu.Text);
            // Rows are 1.5 times the text height. The four items are stacked from gheight / 2 - 2h
            // so they sit around the vertical centre.
            int h = (int)(1.5 * measure.Y);
            int w = (int)(measure.X + 20);
            playMenu.Destination = new Rectangle(gwidth / 2 - w / 2, gheight / 2 - (h * items) / 2, w, h);

            backgroundMenu.SpriteFont = menuFont;
            speedMenu.SpriteFont = menuFont;

            measure = menuFont.MeasureString(backgroundMenu.Text);
            Vector2 measure2 = menuFont.MeasureString("Rock cave");
            h = (int)(1.5 * measure.Y);
            // The width leaves room for the label, the value text measured as "Rock cave", and 40
            // pixels of padding. Offset l is the label width plus 30.
            w = (int)(measure.X + measure2.X + 40);
            int l = (int)(measure.X + 30);

            backgroundMenu.Destination = new Rectangle(gwidth / 2 - w / 2, gheight / 2 - (h * (items / 2)) + h, w, h);
            backgroundMenu.Offset = l;
            backgroundMenu.ValueText = settings.Background == BACKGROUND_CLASSIC ? "Classic" : settings.Background == BACKGROUND_CAVE ? "Rock cave" : "Ice cave";

            speedMenu.Destination = new Rectangle(gwidth / 2 - w / 2, gheight / 2 - (h * (items / 2)) + h * 2, w, h);
            speedMenu.ValueText = settings.Speed == SPEED_LOW ? "Normal" : settings.Speed == SPEED_MEDIUM ? "Fast" : "Crazy";
            speedMenu.Offset = l;

            // This is the same constants as the menu items
            otherMenu.SpriteFont = menuFont;
            otherMenu.Destination = new Rectangle(gwidth / 2 - w / 2, gheight / 2 - (h * (items / 2)) + h * 3, w, h);

        }

		/// <summary>
		/// This function starts a new game
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnPlayMenuClick(object sender, EventArgs e)
        {
            // Menus are disabled and the ad hidden before the new round starts.
            gameState = GAME_STATE_PLAY;
            playMenu.disable();
            backgroundMenu.disable();
            speedMenu.disable();
            otherMenu.disable();
            bannerAd.Visible = false;
            newGame();
        }

		/// <summary>
		/// Update the speed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnSpeedMenuClick(object sender, EventArgs e)
        {
            // This cycles Normal, Fast, Crazy, and any other stored value goes back to Normal. The
            // choice is saved at once.
            settings.Speed = settings.Speed == SPEED_LOW ? SPEED_MEDIUM : settings.Speed == SPEED_MEDIUM ? SPEED_HIGH : SPEED_LOW;
            speedMenu.ValueText = settings.Speed == SPEED_LOW ? "Normal" : settings.Speed == SPEED_MEDIUM ? "Fast" : "Crazy";
            saveState();
        }

        void OnBackgroundMenuClick(object sender, EventArgs e)
        {
            // Backgrounds follow the same cycle, with any unknown value falling back to Classic,
            // and the choice is saved at once.
            settings.Background = settings.Background == BACKGROUND_CLASSIC ? BACKGROUND_CAVE : settings.Background == BACKGROUND_CAVE ? BACKGROUND_ICE : BACKGROUND_CLASSIC;
            backgroundMenu.ValueText = settings.Background == BACKGROUND_CLASSIC ? "Classic" : settings.Background == BACKGROUND_CAVE ? "Rock cave" : "Ice cave";
            saveState();
        }

		/// <summary>
		/// Navigate to other apps of the company - we are using the search API for this. There is also a shopping API, however
		/// it might send the user to a specific page which might not be as enjoyable
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnOtherMenuClick(object sender, EventArgs e)
        {
			MarketplaceSearchTask marketplaceSearchTask = new MarketplaceSearchTask();

			marketplaceSearchTask.ContentType = MarketplaceContentType.Applications;
			marketplaceSearchTask.SearchTerms = "Sample Game Studio";

			marketplaceSearchTask.Show();
		}

	}
}
