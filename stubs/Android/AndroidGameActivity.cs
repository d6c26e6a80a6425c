// Stand-in for MonoGame's Android activity. The game's view becoming the content means the game is
// on screen: from then on the mouse in its window is the touchscreen, and Escape is the Back key.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Android.Views;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Android.App.Activity
    {
        public override void SetContentView(View view)
        {
            base.SetContentView(view);
            var game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (game != null)
            {
                game.Components.Add(new MouseTouchscreen(game));
                game.Components.Add(new BackKey(game));
            }
        }
    }

    /// <summary>
    /// Feeds a mouse press, drag and release in the game window to the TouchPanel as one touch.
    /// </summary>
    class MouseTouchscreen : GameComponent
    {
        static readonly MethodInfo AddEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
            null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);
        bool _down;

        public MouseTouchscreen(Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            var mouse = Mouse.GetState();
            bool pressed = mouse.LeftButton == ButtonState.Pressed;
            TouchLocationState state;
            if (pressed)
                state = _down ? TouchLocationState.Moved : TouchLocationState.Pressed;
            else if (_down)
                state = TouchLocationState.Released;
            else
                return;
            _down = pressed;
            AddEvent.Invoke(null, new object[] { 1, state, new Vector2(mouse.X, mouse.Y) });
        }
    }

    /// <summary>
    /// The device's Back key: a press of Escape in the game window presses GamePad Back for one
    /// frame, as MonoGame does on Android, through an SDL virtual game controller that MonoGame
    /// opens as GamePad one.
    /// </summary>
    class BackKey : GameComponent
    {
        const string Sdl = "libSDL2-2.0.so.0";
        const int GameController = 1, BackButton = 4;

        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern void SDL_JoystickUpdate();

        readonly IntPtr _joystick;
        bool _escape, _back;

        public BackKey(Game game) : base(game)
        {
            _joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(GameController, 6, 15, 0));
        }

        public override void Update(GameTime gameTime)
        {
            bool escape = Keyboard.GetState().IsKeyDown(Keys.Escape);
            bool back = escape && !_escape;
            _escape = escape;
            if (back == _back)
                return;
            _back = back;
            // Applied at once, so that the next frame reads it whether or not SDL's events are pumped.
            SDL_JoystickSetVirtualButton(_joystick, BackButton, (byte)(back ? 1 : 0));
            SDL_JoystickUpdate();
        }
    }
}
