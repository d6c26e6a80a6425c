/*
 * Holds a sprite's texture, position, velocity and drawing settings, moves it by its velocity on
 * each Update, and draws one source rectangle rotated and scaled about that rectangle's centre.
 * The centre offset is half the initial frame's size and is fixed at construction. Center, Draw
 * and DrawOffset all build on it, and AnimatedSprite changes Source while reusing this movement.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Utilities.Sprites
{
    public class Sprite
    {
        public Texture2D Texture;
        private Rectangle _source;
        float rotation;

        protected Vector2
            _centerOffset;

        private SpriteEffects _effects;

        private Color tintColor = Color.White;
        protected Vector2 location = Vector2.Zero;
        protected Vector2 velocity = Vector2.Zero;
        private float _scale = 1.0f;


      

        /// <summary>
        /// The centre offset uses integer halves of initialFrame, so a 33×20 frame gives (16,10).
        /// It is not recomputed when Source later changes size.
        /// </summary>
        public Sprite(Vector2 location, Texture2D texture, Rectangle initialFrame, Vector2 velocity)
        {
            this.location = location;
            Texture = texture;
            this.velocity = velocity;
            _source = initialFrame;
            // we always rotate around the center, so, set it here
            _centerOffset = new Vector2(_source.Width / 2, _source.Height / 2);
        }

        public Vector2 Location
        {
            get { return location; }
            set { location = value; }
        }


        public Vector2 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        public Color TintColor
        {
            get { return tintColor; }
            set { tintColor = value; }
        }

        public float Rotation
        {
            get { return rotation; }
            // Wraps into (−2π, 2π) while keeping the sign, so 7 becomes about 0.717 and −7 about
            // −0.717.
            set { rotation = value % MathHelper.TwoPi; }
        }

        public Rectangle Source
        {
            get { return _source; }
            set { _source = value; }
        }



        public float Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }


        public Vector2 Center
        {
            get { return location + _centerOffset; }
            // Setting Center moves the sprite so that its centre lands there.
            set { location = value - _centerOffset; }
        }




        /// <summary>
        /// Velocity is per second: (100,0) over a 16 ms frame moves the sprite 1.6 units right.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            // Get amount of time since the last update
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Move the sprite by speed, scaled by elapsed time
            location += velocity * elapsed;
        }

        public SpriteEffects Effects
        {
            get { return _effects; }
            set { _effects = value; }
        }


        public virtual void Draw(SpriteBatch spriteBatch)
        {
          
            // Drawing at Center with the centre offset as origin makes rotation and scale pivot on
            // the frame's centre. At scale 1 with no rotation, the top-left corner still lands on
            // Location.
            spriteBatch.Draw(Texture, Center, Source, tintColor, rotation, _centerOffset, _scale, _effects, 0);

        }

        public void DrawOffset(SpriteBatch batch, float offs)
        {
            // Draws shifted left by offs and always unflipped, ignoring Effects.
            batch.Draw(Texture, new Vector2(Center.X - offs, Center.Y), Source, tintColor, rotation, _centerOffset, _scale, SpriteEffects.None, 0);
        }
    }
}
