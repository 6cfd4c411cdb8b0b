// Stand-in for the phone's touch screen and Back button on a desktop. The left mouse button is one
// finger: pressing, holding and releasing it at the mouse's position are fed into MonoGame's own
// TouchPanel. The Escape key is the Back button: it presses Back on an SDL virtual game controller,
// which MonoGame reads as GamePad Back, once for each press, as the phone reports it.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Copter
{
    public class PhoneInput : GameComponent
    {
        private const string SdlLibrary = "libSDL2-2.0.so.0";
        private const int GameControllerType = 1;
        private const int BackButton = 4;

        [DllImport(SdlLibrary)]
        private static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);

        [DllImport(SdlLibrary)]
        private static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(SdlLibrary)]
        private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        private static readonly MethodInfo addTouchEvent = typeof(TouchPanel).GetMethod("AddEvent",
            BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

        private IntPtr controller;
        private MouseState lastMouse;
        private int touchId;

        public PhoneInput(Game game)
            : base(game)
        {
            game.IsMouseVisible = true;
        }

        public override void Initialize()
        {
            controller = SDL_JoystickOpen(SDL_JoystickAttachVirtual(GameControllerType, 6, 15, 0));
            Game.Window.KeyDown += (sender, e) =>
            {
                if (e.Key == Keys.Escape)
                    PressBack();
            };
            base.Initialize();
        }

        /// <summary>
        /// Feed one touch into the TouchPanel, as the phone's screen does.
        /// </summary>
        public static void Touch(int id, TouchLocationState state, Vector2 position)
        {
            addTouchEvent.Invoke(null, new object[] { id, state, position });
        }

        /// <summary>
        /// Press the Back button; it is released once the game has read it.
        /// </summary>
        public void PressBack()
        {
            SDL_JoystickSetVirtualButton(controller, BackButton, 1);
        }

        public override void Update(GameTime gameTime)
        {
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                SDL_JoystickSetVirtualButton(controller, BackButton, 0);

            MouseState mouse = Mouse.GetState();
            Vector2 position = new Vector2(mouse.X, mouse.Y);
            if (mouse.LeftButton == ButtonState.Pressed && lastMouse.LeftButton == ButtonState.Released)
                Touch(++touchId, TouchLocationState.Pressed, position);
            else if (mouse.LeftButton == ButtonState.Pressed && mouse.Position != lastMouse.Position)
                Touch(touchId, TouchLocationState.Moved, position);
            else if (mouse.LeftButton == ButtonState.Released && lastMouse.LeftButton == ButtonState.Pressed)
                Touch(touchId, TouchLocationState.Released, position);
            lastMouse = mouse;

            base.Update(gameTime);
        }
    }
}
