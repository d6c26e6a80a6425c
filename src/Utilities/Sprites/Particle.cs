/*
 * Each update adds the acceleration to the velocity and clamps its length to maxSpeed. It then
 * tints the particle by how much of its life has passed, counts one update off, and hands movement
 * to Sprite's Update. A particle whose count is zero neither updates nor draws.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Utilities.Sprites
{
    /// <summary>
    /// A sprite that accelerates up to maxSpeed and fades from the initial to the final colour
    /// over duration updates, after which it is no longer active.
    /// </summary>
    public class Particle : Sprite
    {
        private Vector2 _acceleration;
        private float _maxSpeed;
        private int _duration;
        private int _remainingDuration;
        private Color _initialColor;
        private Color _finalColor;

        public Particle(Vector2 location, Texture2D texture, Rectangle initialFrame, Vector2 velocity, Vector2 acceleration,
            float maxSpeed, int duration, Color initialColor, Color finalColor)
            : base(location, texture, initialFrame, velocity)
        {
            _acceleration = acceleration;
            _maxSpeed = maxSpeed;
            // The fixed total and the countdown are both kept, because the fade fraction needs
            // their ratio.
            _duration = _remainingDuration = duration;
            _initialColor = initialColor;
            _finalColor = finalColor;
            TintColor = initialColor;
        }

        public bool IsActive
        {
            get { return _remainingDuration > 0; }
        }

        public override void Update(GameTime gameTime)
        {
            // A zero or negative duration leaves the particle inactive from the start, so the
            // division by _duration below is never reached with zero.
            if (!IsActive)
                return;
            velocity += _acceleration;
            if (velocity.Length() > _maxSpeed)
            {
                // Scaling the unit vector keeps the direction and sets the speed to exactly
                // maxSpeed.
                velocity.Normalize();
                velocity *= _maxSpeed;
            }
            // With a duration of 4, the successive updates lerp at 0, 0.25, 0.5 and 0.75, so the
            // final colour is approached but never drawn.
            TintColor = Color.Lerp(_initialColor, _finalColor, 1f - (float)_remainingDuration / _duration);
            _remainingDuration--;
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (IsActive)
                base.Draw(spriteBatch);
        }
    }
}
