/*
 * Animates a Sprite by moving its Source rectangle across frames laid side by side in the
 * texture's first row, with frame n starting at x = n × frame width. It begins stopped: Start
 * loops a frame range and the Stop overloads freeze it. Movement from the base Update continues
 * either way.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Utilities.Sprites
{
    public class AnimatedSprite : Sprite
    {

        private bool _stopped;
        public AnimatedSprite(Vector2 location, Texture2D texture, Rectangle initialFrame, Vector2 velocity)
            : base(location, texture, initialFrame, velocity)
        {
            _stopped = true;

        }

        public void Start(int initialFrame, int endFrame)
        {
            _stopped = false;
            _currentFrame = _startFrame = initialFrame;
            _endFrame = endFrame;
            Source = new Rectangle(_currentFrame * Source.Width, 0, Source.Width, Source.Height);

        }


        public void Stop(int stopFrame)
        {
            Source = new Rectangle(stopFrame * Source.Width, 0, Source.Width, Source.Height);
            _stopped = true;

        }
        public void Stop()
        {
            _stopped = true;
        }
        int _currentFrame, _currentFrameTime, _frameTime, _startFrame, _endFrame;

        public int FrameTime
        {
            get { return _frameTime; }
            set { _frameTime = value; }
        }

        public override void Update(GameTime gameTime)
        {
            if (!_stopped)
            {
                _currentFrameTime += gameTime.ElapsedGameTime.Milliseconds;
                // Advances only when the accumulated time exceeds FrameTime, and drops the
                // remainder. Example: FrameTime 100 with 16 ms updates advances on the seventh
                // update (112 ms).
                if (_currentFrameTime > _frameTime)
                {
                    _currentFrameTime = 0;
                    _currentFrame++;
                    // Start's range is inclusive: after endFrame the loop returns to the start
                    // frame.
                    if (_currentFrame > _endFrame)
                    {
                        _currentFrame = _startFrame;
                    }
                    Source = new Rectangle(_currentFrame * Source.Width, 0, Source.Width, Source.Height);

                }
            }

            base.Update(gameTime);
        }
    }
}
