/*
 * Gathers keyboard and touch input once per frame and answers the game's click, hold, drag, bounds
 * and key queries from a list of gesture samples. Update must run each frame before any query. It
 * rebuilds the list from a default sample of type None, then the drag gestures the touch panel
 * queued, then a synthetic Hold for each pressed or moving touch and a Tap for each released one.
 * Stored positions are raw touch-panel units, and the queries convert to and from layout units
 * with ScaleVector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;

namespace Utilities.Managers
{
    public class InputManager
    {

        /// <summary>
        /// Created when the class is first used. The constructor is private, so Instance is the
        /// only way to reach it.
        /// </summary>
        private static readonly InputManager _instance = new InputManager();
        private MouseState _currentMouseState;
        private MouseState _oldMouseState;

        private KeyboardState _currentKeyState;
        private KeyboardState _oldKeyState;

        public TouchCollection TouchState;
        private Vector2 _originalPosition;
        private Vector2 _scaleVector;

        private bool _isPressed;

        /// <summary>
        /// Raw touch-panel units per layout unit on each axis. It starts at (0,0), so it must be
        /// set before any position query, or the divisions give infinite or NaN results.
        /// </summary>
        public Vector2 ScaleVector
        {
            get { return _scaleVector; }
            set { _scaleVector = value; }
        }


        DateTime _firstPress;

        /// <summary>
        /// Update and EndClick each start it with a default None sample so that Last() has an
        /// element afterwards. Before the first Update it is empty, and Last() would throw.
        /// </summary>
        public List<GestureSample> _gestures = new List<GestureSample>();
        int _holdLength = 800;

        InputManager()
        {
            TouchPanel.EnabledGestures = GestureType.VerticalDrag;
        }

        public static InputManager Instance
        {
            get { return _instance; }
        }



        public void Update()
        {
            _gestures = new List<GestureSample>();
            _gestures.Add(new GestureSample());
            _oldMouseState = _currentMouseState;
            // The mouse state is not read: where the mouse drives the touchscreen, a tap would
            // count twice.
            _oldKeyState = _currentKeyState;
            // Keeping the previous frame's keyboard state lets IsKeyPressed tell a new press from
            // a held key.
            _currentKeyState = Keyboard.GetState();


            if (IsMouseLeftButtonClicked)
                _originalPosition = new Vector2(_currentMouseState.X, _currentMouseState.Y);


            while (TouchPanel.IsGestureAvailable)
            {
                _gestures.Add(TouchPanel.ReadGesture());
                _isPressed = false;
            }

            // Synthetic samples go after the queued gestures, so while a finger touches or was
            // just lifted, Last() is the sample for the final touch location. Example: a finger
            // lifted this frame gives [None, Tap], so IsMouseLeftButtonClicked is true.
            foreach (var t in TouchPanel.GetState())
            {
                if (t.State == TouchLocationState.Pressed || t.State == TouchLocationState.Moved)
                    _gestures.Add(new GestureSample(GestureType.Hold, TimeSpan.Zero, t.Position, t.Position, Vector2.Zero, Vector2.Zero));
                if (t.State == TouchLocationState.Released)
                    _gestures.Add(new GestureSample(GestureType.Tap, TimeSpan.Zero, t.Position, t.Position, Vector2.Zero, Vector2.Zero));
            }

        }



        public bool IsMouseLeftButtonDown
        {
            get { return _currentMouseState.LeftButton == ButtonState.Pressed; }
        }

        public bool IsMouseLeftButtonClicked
        {
            get
            {
                if (_currentMouseState.LeftButton == ButtonState.Pressed &&
                    _oldMouseState.LeftButton == ButtonState.Released)
                    return true;

                // Without a button edge, a click means the newest sample is a Tap, that is, a
                // finger was lifted this frame.
                return _gestures.Last().GestureType == GestureType.Tap;
            }
        }

        /// <summary>
        /// Consumes the click. With only the default sample left, the click, position and bounds
        /// queries see no touch until the next Update.
        /// </summary>
        public void EndClick()
        {

            _oldMouseState = _currentMouseState;
            _gestures.Clear();
            _gestures.Add(new GestureSample());

        }

        public bool IsMouseRightButtonDown
        {
            get { return _currentMouseState.RightButton == ButtonState.Pressed; }
        }

        public bool IsMouseRightButtonClicked
        {
            get
            {
                if (_currentMouseState.RightButton == ButtonState.Pressed &&
                    _oldMouseState.RightButton == ButtonState.Released)
                    return true;

                // The alternative click is a finger that is down or moving, so it stays true on
                // every frame the finger remains on the panel.
                return _gestures.Last().GestureType == GestureType.Hold;
            }
        }

        public Vector2 MousePosition
        {
            // Raw touch position divided by the scale vector, in layout units; with no touch this is
            // the seed sample's position.
            get { return _gestures.Last().Position / _scaleVector; }
        }


        public bool MouseInBounds(Vector2 pos, int width, int height)
        {
            return MouseInBounds(new Rectangle((int)pos.X, (int)pos.Y, width, height));

        }


        public bool MouseInBounds(Rectangle rect)
        {


            // Converts the layout rectangle into raw touch units. Example: scale (2,2) and rect
            // (10,10,50,20) give (20,20,100,40), so a touch at (30,30) is inside.
            rect = new Rectangle((int)(rect.X * _scaleVector.X), (int)(rect.Y * _scaleVector.Y), (int)(rect.Width * _scaleVector.X), (int)(rect.Height * _scaleVector.Y));

            // Any non-None sample counts, not just the newest, so a drag sample inside the
            // rectangle also makes this true.
            foreach (GestureSample g in _gestures)
            {
                if (g.GestureType != GestureType.None)
                    if (rect.Contains((int)g.Position.X, (int)g.Position.Y))
                        return true;
            }
            return false;
        }

        public Vector2 MouseRelativePosition(Vector2 pos)
        {
            pos *= _scaleVector;
            // Example: scale (2,2) turns pos (10,20) into (20,40). A touch at (61,90) then gives
            // offset (41,50), returned as (20.5,25) in layout units.
            if (_gestures.Last().GestureType != GestureType.None)
            {
                GestureSample gesture = _gestures.Last();
                Vector2 offset = new Vector2(((int)gesture.Position.X - pos.X), (int)gesture.Position.Y - pos.Y);

                return offset / _scaleVector;
            }
            return new Vector2(_currentMouseState.X - pos.X, _currentMouseState.Y - pos.Y) / _scaleVector;
        }


        public bool IsFingerHeld()
        {
            foreach (GestureSample g in _gestures)
                if (g.GestureType == GestureType.Hold)
                    return true;
            return false;
        }

        /// <summary>
        /// Sums the deltas of this frame's drag gestures. With only VerticalDrag enabled by the
        /// constructor, X stays 0 unless EnabledGestures is changed.
        /// </summary>
        public Vector2 GetDragVector()
        {
            float xDrag = 0;
            float yDrag = 0;
            foreach (GestureSample g in _gestures)
            {
                if (g.GestureType == GestureType.HorizontalDrag)
                    xDrag += g.Delta.X;
                if (g.GestureType == GestureType.VerticalDrag)
                    yDrag += g.Delta.Y;
            }
            return new Vector2(xDrag, yDrag);

        }

        public void ResetDrag()
        {
            if (IsMouseLeftButtonDown)
            {
                _originalPosition = new Vector2(_currentMouseState.X, _currentMouseState.Y);
            }
        }

        public bool IsKeyHeld(Keys key)
        {
            return _currentKeyState.GetPressedKeys().Contains(key);
        }

        /// <summary>
        /// True only on the first Update after the key goes down, because the key must be absent
        /// from the previous frame's state.
        /// </summary>
        public bool IsKeyPressed(Keys key)
        {
            return IsKeyHeld(key) && !_oldKeyState.GetPressedKeys().Contains(key);
        }


        /// <summary>
        /// Returns the first touching sample's offset from the scaled rectangle's centre, in raw
        /// touch units and not divided back by ScaleVector. A result of (0,0) means either no touch
        /// inside or a touch exactly at the centre.
        /// </summary>
        internal Vector2 GetFromCenterVector(Rectangle rect)
        {
            rect = new Rectangle((int)(rect.X * _scaleVector.X), (int)(rect.Y * _scaleVector.Y), (int)(rect.Width * _scaleVector.X), (int)(rect.Height * _scaleVector.Y));

            foreach (GestureSample g in _gestures)
            {
                if (g.GestureType != GestureType.None)
                    if (rect.Contains((int)g.Position.X, (int)g.Position.Y))
                        return new Vector2(g.Position.X - rect.Center.X, g.Position.Y - rect.Center.Y);
            }
            return new Vector2(0, 0);
        }

    }
}
