/*
 * Draws a full-screen veil whose alpha fades linearly between two values, which lets every screen
 * fade in and out. Activate starts a fade only from Inactive, and Deactivate starts one only from
 * Active. Update advances the fade each frame by elapsed time divided by ChangeTime, switches the
 * state once the end value is crossed, and raises TransitionFinished. Subclasses call base.Update
 * and base.Draw so the fade runs and the veil is drawn over their own content.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace LodeRunner.Screens {
    public class BaseScreen : IScreen {
        /// <summary>
        /// Fade duration in milliseconds, used as the divisor of each frame's alpha step.
        /// </summary>
        int _changeTime = 200;
        /// <summary>
        /// Alpha of the veil: 1 covers the screen fully and 0 leaves it clear.
        /// </summary>
        float _currentTransperancy = 1f;
        float _endTransperancy = 0f;
        float _startTransperancy = 0f;

        ScreenStates _screenState;

        public ScreenStates ScreenState {
            get { return _screenState; }
            set {
                _screenState = value;

                // Overlay leaves a half-alpha veil, and since Update skips Overlay this value
                // holds until another state is set.
                if(_screenState == ScreenStates.Overlay) {
                    _currentTransperancy = 0.5f;
                }
            }
        }

        public int ChangeTime {
            get { return _changeTime; }
            set { _changeTime = value; }
        }

        public virtual void Activate() {
            if(_screenState == ScreenStates.Inactive) {
                // Fade in runs from alpha 1 down to 0. The screen then turns Active and the veil
                // is no longer drawn.
                _startTransperancy = _currentTransperancy = 1f;
                _endTransperancy = 0f;

                _screenState = ScreenStates.Activating;
            }
        }

        public virtual void Deactivate() {
            if(_screenState == ScreenStates.Active) {
                // Fade out runs the other way, from a clear screen to a fully covered one.
                _startTransperancy = _currentTransperancy = 0f;
                _endTransperancy = 1f;

                _screenState = ScreenStates.Deactivating;
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            // Only Activating and Deactivating move the alpha; every other state keeps it fixed.
            if(_screenState == ScreenStates.Inactive ||
                _screenState == ScreenStates.Overlay ||
                _screenState == ScreenStates.Active) {
                return;
            }

            // Step per frame is (end - start) * frame ms / ChangeTime. For example, 1 to 0 over
            // 200 ms with a 16 ms frame gives -1 * 16 / 200 = -0.08.
            float trans = (_endTransperancy - _startTransperancy) * ((float)gameTime.ElapsedGameTime.Milliseconds / _changeTime);

            _currentTransperancy += trans;

            // Activating counts down and Deactivating counts up, so each tests in its own
            // direction; the alpha is not set back to the end value, so it may pass it by part of
            // a step.
            if(_screenState == ScreenStates.Activating) {
                if(_currentTransperancy <= _endTransperancy) {
                    _screenState = ScreenStates.Active;
                    // The state changes before the event is raised, so handlers see the new state
                    // and can start the next fade at once.
                    FireTranstitionFinished();
                }
            } else {
                if(_currentTransperancy >= _endTransperancy) {
                    _screenState = ScreenStates.Inactive;
                    FireTranstitionFinished();
                }
            }
        }

        private void FireTranstitionFinished() {
            if(TransitionFinished != null) {
                TransitionFinished(this, new ScreenTransitionedEventArgs(_screenState));
            }
        }

        public virtual void Draw(SpriteBatch batch)
        {
            // Every state except Active draws the veil, including Inactive at the alpha it last
            // reached.
            if(_screenState != ScreenStates.Active) {
                batch.Draw(Constants.ColorTexture, new Rectangle( 0, 0, 1280, 720), Color.White * _currentTransperancy);
            }
        }

        #region IScreen Members
        public event EventHandler<ScreenTransitionedEventArgs> TransitionFinished;

        public virtual void LoadContent(ContentManager cm){
        }

        public virtual void UnloadContent(ContentManager cm){
        }

        /// <summary>
        /// Determines whether or not the parent ScreenManager composite control should redraw any screens already drawn
        /// </summary>
        public virtual bool NeedsRedraw {
            get { return true; }
        }
        #endregion
    }
    /// <summary>
    /// Carries the state a screen has just reached when TransitionFinished is raised.
    /// </summary>
    public class ScreenTransitionedEventArgs : EventArgs {
        ScreenStates _state;

        public ScreenStates State {
            get { return _state; }
            set { _state = value; }
        }

        public ScreenTransitionedEventArgs(ScreenStates state) {
            _state = state;
        }
    }
}
