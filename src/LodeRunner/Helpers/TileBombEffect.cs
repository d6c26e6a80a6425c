/*
 * Timed map effects that GameManager updates each frame and removes once Finished is set.
 * TileBombEffect marks a tile with HasBomb and clears the flag after 4000 ms, ending early if
 * something else clears it first. TileBreakEffect hides the tile's layer 0, sets Full to false and
 * throws debris particles. It then runs breaking, broken and restoring phases before making the
 * tile full again, and whenever it finishes it passes the tile to PlayerManager.CheckDeath.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
namespace LodeRunner.Helpers
{
    public class BaseTimeEffect
    {
        public bool Finished { get { return _finished; } set { _finished = value; } }
        public TileClass Tile { get { return _tile; } }
        protected TileClass _tile;
        private bool _finished;

        public virtual void Update(GameTime gm)
        {

        }
        public virtual void Draw(SpriteBatch batch)
        {

        }
    }
    public class TileBombEffect : BaseTimeEffect
    {
        private const int _StayTime = 4000;

        private Vector2 _position;

        private int _effectCounter;

        public TileBombEffect(TileClass tile)
        {
            _tile = tile;
            _tile.HasBomb = true;
            // Pixel corner of the tile; Draw adds xOffset and yOffset each frame, so the bomb
            // moves with the map offset.
            _position = new Vector2(tile.ColNum * Constants.DrawPositions.TileWidth, tile.RowNum * Constants.DrawPositions.TileHeight);

        }

        public override void Update(GameTime gameTime)
        {
            if (_tile.HasBomb == false)
            {
                Finished = true;
                return;
            }
            // TimeSpan.Milliseconds is only the milliseconds part of the frame time, which equals
            // the whole frame length for frames under a second.
            _effectCounter += gameTime.ElapsedGameTime.Milliseconds;
            if (_effectCounter >= _StayTime)
            {
                Finished = true;
                _tile.HasBomb = false;
            }
        }

        public override void Draw(SpriteBatch batch)
        {
            // Uses the same RunnerTexture cell, column 3 of the first row, as the bomb counter
            // icon that GameManager draws.
            batch.Draw(Constants.RunnerTexture,
                         _position + new Vector2(Constants.DrawPositions.xOffset, Constants.DrawPositions.yOffset),
                         new Rectangle(3 * Constants.DrawPositions.TileWidth, 0, Constants.DrawPositions.TileWidth, Constants.DrawPositions.TileHeight), Color.White);
        }
    }
    public class TileBreakEffect : BaseTimeEffect
    {
        private const int _breakTime = 50;
        private const int _StayBroken = 6000;
        private const int _restoreTime = 20;

        private Vector2 _position;

        private int _effectCounter;

        private EffectStates _state;

        private enum EffectStates { breaking, broken, restoring };

        private int minPointCount = 5;
        private int maxPointCount = 10;
        private int durationCount = 50;
        private float explosionMaxSpeed=600;
        private int pointSpeedMin=400;
        private int pointSpeedMax=600;
        private Color initialColor = Color.White;
        private Color finalColor = Color.White * 0.5f;

        Random rand = new Random();

        private List<Utilities.Sprites.Particle> ExplosionParticles = new List<Utilities.Sprites.Particle>();
        private Rectangle pointRectangle = new Rectangle(20, 20, 20, 20);

        public TileBreakEffect(TileClass tile)
        {
            _tile = tile;
            _tile.Layers[0].ShouldDraw = false;
            tile.Full = false;
            // Shifted 30 pixels up and left for the two-tile explosion frame; AddExplosion adds
            // the 30 back, so debris starts at the tile corner plus the draw offsets.
            _position = new Vector2(tile.ColNum * Constants.DrawPositions.TileWidth - 30,
                tile.RowNum * Constants.DrawPositions.TileHeight - 30);
            AddExplosion(_position + new Vector2(Constants.DrawPositions.xOffset, Constants.DrawPositions.yOffset) + new Vector2(30,30));
        }

        public override void Update(GameTime gameTime)
        {
            // If other code sets Full, the effect ends early and layer 0 shows again, though the
            // counters still advance this frame.
            if (_tile.Full)
            {
                Finished = true;
                _tile.Layers[0].ShouldDraw = true;
            }
            // Phase timing: breaking lasts until the counter reaches 4 × 50 = 200 ms, broken until
            // it passes 6000 ms, and restoring for 3 × 20 = 60 ms, with the counter reset at each
            // change. At 16 ms frames that is 13, 376 and 4 frames.
            _effectCounter += gameTime.ElapsedGameTime.Milliseconds;
            if (_effectCounter > _StayBroken)
            {
                _state = EffectStates.restoring;
                _effectCounter = 0;
            }
            if (_state == EffectStates.breaking && _effectCounter >= _breakTime * 4)
            {
                _state = EffectStates.broken;
                _effectCounter = 0;
            }
            if (_state == EffectStates.restoring && _effectCounter >= 3 * _restoreTime)
            {
                Finished = true;
                _tile.Layers[0].ShouldDraw = true ;
                _tile.Full = true;

            }
            // Once finished, the tile goes to PlayerManager.CheckDeath and the particle updates
            // are skipped.
            if (Finished)
            {
                Managers.PlayerManager.Instance.CheckDeath(_tile);
                return;
            }
            // Walking backwards lets RemoveAt drop inactive particles without skipping the next
            // one.
            for (int i = ExplosionParticles.Count - 1; i >= 0; i--)
                if (ExplosionParticles[i].IsActive)
                    ExplosionParticles[i].Update(gameTime);
                else
                    ExplosionParticles.RemoveAt(i);
        }

        public override void Draw(SpriteBatch batch)
        {
            foreach (Utilities.Sprites.Particle p in ExplosionParticles)
                p.Draw(batch);
            if (_state == EffectStates.broken)
                return;
            // Restoring shows frame 11, breaking steps through frames 0 to 3 while the counter is
            // below 200, and broken draws only particles.
            int effectFrame = 11;
            if (_state == EffectStates.breaking)
                effectFrame = _effectCounter / _breakTime;
            batch.Draw(Constants.Explotion,
                            new Rectangle((int)_position.X + (int)Constants.DrawPositions.xOffset, (int)_position.Y + (int)Constants.DrawPositions.yOffset, 2 * Constants.DrawPositions.TileHeight, 2 * Constants.DrawPositions.TileHeight),
                            new Rectangle(effectFrame * 2 * Constants.DrawPositions.TileWidth, 0, Constants.DrawPositions.TileWidth * 2, Constants.DrawPositions.TileHeight * 2), Color.White);
        }

        public Vector2 randomDirection(float scale)
        {
            Vector2 dir;
            // Components range from -50 to 50; a zero vector is drawn again because Normalize
            // cannot give it a length.
            do
            {
                dir = new Vector2(rand.Next(0, 101) - 50, rand.Next(0, 101) - 50);
            } while (dir.Length() == 0);
            dir.Normalize();
            dir *= scale;
            return dir;
        }
        public void AddExplosion(Vector2 location)
        {
            // Random.Next excludes its upper bound, so + 1 gives 5 to 10 particles. Each particle
            // cuts a 20 × 20 piece at a random offset from MapTexture and moves at 400 to 599.
            int pointCount = rand.Next(minPointCount, maxPointCount + 1);
            for (int i = 0; i < pointCount; i++)
            {
                Rectangle sourceRect = new Rectangle(rand.Next(40), rand.Next(20), pointRectangle.Width, pointRectangle.Height);
                ExplosionParticles.Add(
                    new Utilities.Sprites.Particle(location, Constants.MapTexture, sourceRect,
                                     randomDirection(rand.Next(pointSpeedMin, pointSpeedMax)), Vector2.Zero,
                                         explosionMaxSpeed, durationCount, initialColor, finalColor));
            }
        }
    }
}
