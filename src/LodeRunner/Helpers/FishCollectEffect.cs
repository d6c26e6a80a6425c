/*
 * Animates one tile-sheet sprite from a tile's screen position. Each Update moves it, grows its
 * scale toward a target, and fades it out, then marks it finished once its duration has passed.
 * Draw renders the current frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace LodeRunner.Helpers
{
    public class FishCollectEffect : BaseTimeEffect
    {
        int _speed;
        float _scale;
        int _duration;
        int _currentTime;
        Vector2 _direction;
        Vector2 _location;
        float _currentScale = 1;
        float _currentTransparency = 1;

        public FishCollectEffect(TileClass tc, int speed, float scale, Vector2 direction, int duration)
        {
            _tile = tc;
            _speed = speed;
            _direction = direction;
            _direction.Normalize();
            _scale = scale;
            _duration = duration;

            // Starts at the tile's top-left screen pixel; for example, column 2, row 1 with zero
            // offsets gives (120, 60).
            _location = new Vector2(tc.ColNum * Constants.DrawPositions.TileWidth + Constants.DrawPositions.xOffset, tc.RowNum * Constants.DrawPositions.TileHeight + Constants.DrawPositions.yOffset);
        }


        public override void Update(GameTime gm)
        {
            _currentTime += gm.ElapsedGameTime.Milliseconds;

            // The unit direction moves the sprite one pixel per elapsed millisecond.
            _location += (_direction * gm.ElapsedGameTime.Milliseconds);

            // Scale and alpha change linearly with elapsed time. With scale 2 and duration 500 ms,
            // a 16 ms frame adds 0.032 to scale and removes 0.032 from alpha, reaching 2 and 0 at
            // 500 ms.
            var currentScaleStep = (_scale - 1) * ((float)gm.ElapsedGameTime.Milliseconds / _duration);
            _currentScale += currentScaleStep;

            _currentTransparency -= (float)gm.ElapsedGameTime.Milliseconds / _duration;

            if (_currentTime > _duration)
                Finished = true;

            base.Update(gm);
        }

        public override void Draw(SpriteBatch batch)
        {
            batch.Draw(Constants.MapTexture, _location,
                    new Rectangle(5 * Constants.DrawPositions.TileWidth, 0, Constants.DrawPositions.TileWidth, Constants.DrawPositions.TileHeight), 
                    Color.White * _currentTransparency, 0, new Vector2(0,0),
                    _currentScale, SpriteEffects.None, 0);
        }
    }
}
