// Stand-in for MonoGame's Android activity. The game's view becoming the content means the game is
// on screen: from then on the mouse in its window is the touchscreen.
using System;
using System.Reflection;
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
                game.Components.Add(new MouseTouchscreen(game));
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
}
