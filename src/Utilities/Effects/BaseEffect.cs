/*
 * Time-driven sprite effects: a base class holding the enabled flag, the target sprite and a
 * finished event, plus two linear effects that either scale a sprite or slide its source rectangle
 * from a start value to an end value over a set number of milliseconds. Start enables an effect
 * and Update moves it one frame. On reaching the end, an effect snaps to the end value, disables
 * itself and raises EffectFinished. Sprite must be set before Start or Update runs.
 */
using System;
using Microsoft.Xna.Framework;
using Utilities.Sprites;

namespace Utilities.Effects {
    public class BaseEffect {
        protected bool _enabled;
        Sprite _sprite;

        public virtual void Start() {
            _enabled = true;
        }

        public virtual void Stop() {
            _enabled = false;
        }

        public Sprite Sprite {
            get { return _sprite; }
            set { _sprite = value; }
        }

        public virtual void Update(GameTime time)
        {
        }

        /// <summary>
        /// Raised with null event args, so listeners get only the sender.
        /// </summary>
        protected void FireEffectFinished() {
            if(EffectFinished != null) {
                EffectFinished(this, null);
            }
        }

        public event EventHandler EffectFinished;

        public virtual void Reverse() {
        }
    }

    public class ScaleEffect : BaseEffect {
        float _initialScale;
        float _endScale;
        int _timeForChange;
        /// <summary>
        /// True only when the scale grows; equal start and end values count as shrinking.
        /// </summary>
        bool _enlarging;

        public ScaleEffect(float initialScale, float endScale, int TimeForChange) {
            this._initialScale = initialScale;
            this._endScale = endScale;
            this._timeForChange = TimeForChange;

            if(_initialScale < _endScale) {
                _enlarging = true;
            }
        }

        public override void Start() {
            // The sprite jumps to the start scale, so a restart after Reverse begins from the old
            // end.
            this.Sprite.Scale = this._initialScale;

            base.Start();
        }

        public override void Update(GameTime time)
        {
            if(!_enabled) {
                return;
            }

            // Example: scaling from 1 to 2 over 500 ms with a 16 ms frame adds 1 * 16 / 500 =
            // 0.032 per frame.
            float scaleElapsed = (_endScale - _initialScale) *
                ((float)time.ElapsedGameTime.Milliseconds / _timeForChange);

            Sprite.Scale += scaleElapsed;

            if(_enlarging) {
                if(Sprite.Scale >= _endScale) {
                    Sprite.Scale = _endScale;

                    _enabled = false;
                    FireEffectFinished();
                }
            } else {
                if(Sprite.Scale < _endScale) {
                    Sprite.Scale = _endScale;

                    _enabled = false;
                    FireEffectFinished();
                }
            }
        }

        /// <summary>
        /// Swaps the endpoints and the direction without touching the sprite or the enabled flag;
        /// after a finish, Start runs the effect back from the old end.
        /// </summary>
        public override void Reverse() {
            float oldEnd = _endScale;
            _endScale = _initialScale;
            _initialScale = oldEnd;
            _enlarging = !_enlarging;
        }
    }

    public class SlideEffect : BaseEffect {
        float _initialPosition;
        float _endPosition;
        int _timeForChange;
        /// <summary>
        /// True when the end lies below the start, which makes each step negative.
        /// </summary>
        bool _slidingLeft;

        public float EndPosition {
            get { return _endPosition; }
            set { _endPosition = value; }
        }

        public SlideEffect(float initialPosition, float endPosition, int TimeForChange) {
            this._initialPosition = initialPosition;
            this._endPosition = endPosition;
            this._timeForChange = TimeForChange;

            if(_endPosition < _initialPosition) {
                _slidingLeft = true;
            }
        }

        /// <summary>
        /// Unlike ScaleEffect, the source rectangle is not reset, so the slide continues from its
        /// current X.
        /// </summary>
        public override void Start() {
            base.Start();
        }

        public override void Update(GameTime time) {
            if(!_enabled) {
                return;
            }

            // Source.X holds the negated position, so the step is subtracted; the int cast
            // truncates it, so 100 over 1000 ms with 16 ms frames moves 1 px per frame instead of
            // 1.6.
            float positionElapsed = (_endPosition - _initialPosition) * ((float)time.ElapsedGameTime.Milliseconds / _timeForChange);

            Sprite.Source = new Rectangle(Sprite.Source.X - (int)positionElapsed, Sprite.Source.Y, Sprite.Source.Width, Sprite.Source.Height);

            if(_slidingLeft) {
                // Example: sliding from 0 to -200 over 400 ms with 16 ms frames raises X by 8 each
                // frame and stops at 200.
                if(Sprite.Source.X >= -_endPosition) {
                    Sprite.Source = new Rectangle( -(int)_endPosition, Sprite.Source.Y, Sprite.Source.Width, Sprite.Source.Height);

                    _enabled = false;
                    FireEffectFinished();
                }
            } else {
                if(Sprite.Source.X <= -_endPosition) {
                    Sprite.Source = new Rectangle( -(int)_endPosition, Sprite.Source.Y, Sprite.Source.Width, Sprite.Source.Height);

                    _enabled = false;
                    FireEffectFinished();
                }
            }
        }

        /// <summary>
        /// Does nothing, so a slide cannot be reversed through this call.
        /// </summary>
        public override void Reverse() {
        }
    }
}
