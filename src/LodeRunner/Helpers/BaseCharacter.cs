/*
 * Shared movement, gravity and tile bookkeeping for characters on the MapManager tile grid. A
 * subclass turns input or AI into a pixel displacement and passes it to UpdatePosition; when that
 * returns false (BaseEnemy.Update does this), it then calls DoGravity to fall, land, or catch a
 * bar or stairs. Both methods probe tiles with GetTileXY on pixel coordinates. Every Position
 * write goes through the setter, which records this character on the tile under its top-centre
 * point so other characters can find it there. Subclasses customise behaviour through
 * CheckXSpecific, CheckFallSpecific and HitWall, and Draw must run once per frame after movement
 * because it advances the animation state.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LodeRunner.Managers;
using Utilities.Sprites;


namespace LodeRunner.Helpers
{
    public class BaseCharacter
    {
        /// <summary>
        /// True draws the sprite unflipped; false makes Draw flip it horizontally.
        /// </summary>
        protected bool _lastFacingLeft = true;
        /// <summary>
        /// Written by movement code each frame; Draw copies it into _previousPosition, so
        /// CalculateAnimation only reacts when the state changed since the last draw.
        /// </summary>
        protected PlayerPositions _currentPosition;
        protected PlayerPositions _previousPosition;
        protected AnimatedSprite _playerSprite;
        protected double _speed;
        protected Vector2 _gravity;
        /// <summary>
        /// Tile this character currently occupies. It starts as a detached TileClass so the first
        /// Position write has an old tile to clear.
        /// </summary>
        protected TileClass _tile = new TileClass();

        //False if character should not prevent others from passing through
        private bool _passable = true;
        public bool Passable
        {
            get { return _passable; }
            set { _passable = value; }
        }

        /// <summary>
        /// The box is trimmed 10 px on each side and keeps full height. At X=100 with a Width of 40
        /// it covers x 110 to 130, 20 px wide.
        /// </summary>
        internal Rectangle GetBoundingBox()
        {
            return new Rectangle((int)_position.X + 10, (int)_position.Y, Width - 20, Height);
        }

        /// <summary>
        /// True while falling; UpdatePosition ignores input while it is set.
        /// </summary>
        private bool _inJump;

        public double Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        public Vector2 Gravity 
        {
            get { return _gravity; }
            set { _gravity = value; }
        }

        internal bool InJump
        {
            get { return _inJump; }
            set { _inJump = value; }
        }

        /// <summary>
        /// Size defaults to one tile in each direction.
        /// </summary>
        private int _height = Constants.DrawPositions.TileHeight;
        public int Height { get { return _height; } set { _height = value; } }

        private int _width = Constants.DrawPositions.TileWidth;
        public int Width { get { return _width; } set { _width = value; } }

        protected Vector2 _position;
        public virtual Vector2 Position // raw bitmap x,y
        {
            get { return _position; }
            set
            {
                _position = value;
                // The getter already returns the new value, so the sample point is the horizontal
                // centre of the new top edge.
                TileClass newpos = MapManager.Instance.GetTileXY((int)Position.X + (Width>>1), (int)Position.Y);
                // A tile held by another character is not taken over. The pixel position still
                // changes, but _tile keeps pointing at the previously claimed tile.
                if ((newpos.Character == null) || (newpos.Character == this))
                {
                    if (newpos.Character == null)
                    {
                        // Releases the old tile before switching, so a character is listed on at
                        // most the one tile it claims here.
                        _tile.Character = null;
                        _tile = newpos;
                    }
                    newpos.Character = this;
                }
                
            }
        } 

        /// <summary>
        /// Empty hooks for subclasses to override.
        /// </summary>
        public virtual void Move(int milliseconds)
        {


        }

        public virtual void DoCollisions()
        {

        }

        /// <summary>
        /// Only acts on a state change. It calls Start with a frame range for climbing, hanging and
        /// moving, and Stop for the other states.
        /// </summary>
        public virtual void CalculateAnimation()
        {
            if (_currentPosition != _previousPosition)
            {
                if (_currentPosition == PlayerPositions.climbing)
                {
                    _playerSprite.Start(0, 1);
                }
                else if (_currentPosition == PlayerPositions.falling)
                {
                    _playerSprite.Stop((int)PlayerAnimations.falling);
                }
                else if (_currentPosition == PlayerPositions.hanging)
                {
                    _playerSprite.Start(4, 6);
                }
                else if (_currentPosition == PlayerPositions.moving)
                {
                    _playerSprite.Start(12, 14);
                }
                else if (_previousPosition == PlayerPositions.falling || _previousPosition == PlayerPositions.moving || _previousPosition == PlayerPositions.sliding)
                {
                    _playerSprite.Stop((int)PlayerAnimations.hanging);
                }
                else
                {
                    _playerSprite.Stop();
                }
            }
        }

        /// <summary>
        /// The fall step is computed in integers. At 16 ms and Speed 180: 16*180/1000 = 2880/1000 =
        /// 2 px, so newpos is Y+2.
        /// </summary>
        protected void DoGravity(GameTime gameTime)
        {

            //if gone off bottom kill player
            if (Position.Y + Constants.DrawPositions.TileWidth - 5 >= Constants.DrawPositions.TileHeight * ( MapManager.Instance.NumRows - 1 ))
            {
                GameManager.Instance.HeroDied();
            }

            TileClass currentTile, nextTileStairs, bottomTile;

            int newpos = ((gameTime.ElapsedGameTime.Milliseconds) * (int)Speed / 1000) + (int)Position.Y;

            // Three probes at the candidate Y: top centre, plus the right foot (X+Width-4) and
            // left foot (X+4) just under the bottom edge.
            currentTile = MapManager.Instance.GetTileXY((int)Position.X + (Width >>1), newpos);
            nextTileStairs = MapManager.Instance.GetTileXY((int)Position.X + Width - 4, newpos + Height);
            bottomTile = MapManager.Instance.GetTileXY((int)Position.X + 4, newpos + Height);

            // If the top is within 5 px of a hanger row, the character snaps onto the bar and
            // stops falling, and walking turns into hanging.
            if (((currentTile.TileType == TileTypes.hanger) && ((Position.Y - currentTile.RowNum * Constants.DrawPositions.TileHeight) < 5)))
            {
                InJump = false;
                Position = new Vector2(Position.X, currentTile.RowNum * Constants.DrawPositions.TileHeight);
                if (_currentPosition == PlayerPositions.moving)
                    _currentPosition = PlayerPositions.hanging;
                return;
            }

            // Stairs under either foot end the fall. The snap to the row happens only if the
            // character was actually falling.
            if ((nextTileStairs.TileType == TileTypes.stairs) || (bottomTile.TileType == TileTypes.stairs))
            {
                if (InJump == true)
                {
                    Position = new Vector2(Position.X, currentTile.RowNum * Constants.DrawPositions.TileHeight);
                }
                InJump = false;
            }
            else if ((nextTileStairs.Walkable && bottomTile.Walkable) || ((!nextTileStairs.Full) && !bottomTile.Full))
            {
                if ((currentTile.TileType == TileTypes.stairs) && (!InJump))
                {
                    return;
                }

                if (CheckFallSpecific(newpos) == true)
                {
                    return;
                }

                InJump = true;
                // While falling, X snaps to the column of the top-centre tile, so a falling
                // character stays tile-aligned horizontally.
                this.Position = new Vector2(currentTile.ColNum * Constants.DrawPositions.TileWidth, newpos);

                _currentPosition = PlayerPositions.falling;
            }
            else
            {
                // Lands on the current row. PositionOnTile uses only the row, so the column
                // argument has no effect.
                PositionOnTile(currentTile.RowNum, currentTile.ColNum + 1);
                InJump = false;
            }
        }

        /// <summary>
        /// Stops the fall on top of another enemy found under the bottom centre, by setting Y to
        /// that enemy's Y minus this character's Height.
        /// </summary>
        public virtual bool CheckFallSpecific(int newPos)
        {
            int xpos = (int)Position.X + (Width >>1);
            int ypos = newPos + Height;
            TileClass fall = MapManager.Instance.GetTileXY(xpos, ypos);          
            BaseEnemy checkOtherEnemy = fall.Character as BaseEnemy;
            if ((checkOtherEnemy != null)&& (checkOtherEnemy != this))
            {
                InJump = false;
                Position = new Vector2(Position.X, checkOtherEnemy.Position.Y - Height);
                return true;
            }
            return false;
        }


        /*This method centralizes all the player check with keyboard and tiles and doesn't have to be rewrote again
         */
        protected bool UpdatePosition(Vector2 keysChange)
        {
            // Returns true only for a successful vertical move on stairs, a bar or the top exit;
            // false tells the caller to apply gravity. Input is ignored entirely while falling.
            if (_inJump)
            {
                return false;
            }

            //Detect first x axis change, because y can't change in the same time in our game
            if (keysChange.X != 0) // x movement
            {
                //prevent of walking outside game area
                float xpos = Position.X + keysChange.X;
                // Clamps X to the range 0 to TileWidth*(NumCols-1). Any clamping counts as hitting
                // a wall.
                float newPos = MathHelper.Clamp(xpos, 0, Constants.DrawPositions.TileWidth * (MapManager.Instance.NumCols - 1));
                if (newPos != xpos)
                {
                    xpos = newPos;
                    HitWall();
                }

                //Get new x position base in the keys state
                TileClass nextpos;
                // Probes the leading edge at mid-tile height: xpos when going left, xpos+Width-4
                // when going right.
                if (keysChange.X < 0)
                {
                    nextpos = MapManager.Instance.GetTileXY((int)xpos, (int)Position.Y + Constants.DrawPositions.TileHeight / 2);

                }
                else
                {
                    nextpos = MapManager.Instance.GetTileXY((int)xpos + Width - 4, (int)Position.Y + Constants.DrawPositions.TileHeight / 2);
                }

                // The subclass hook can also veto the move, for example another enemy or a bomb in
                // the way.
                if ((nextpos.Walkable || (!nextpos.Full)) && (CheckXSpecific((int)xpos)) && (InJump == false))
                {
                    Position = new Vector2(xpos, Position.Y);
                    _currentPosition = PlayerPositions.moving;
                }
                else //if is not walkable, it should not have passed the collision obstruction
                {
                    _currentPosition = PlayerPositions.stopped;
                    // A blocked move snaps back to the column holding the centre. With X=130,
                    // Width 40 and TileWidth 40: (130+20)/40 = 3, so X becomes 120.
                    int newx = (int)(Position.X + (Width>>1)) / Constants.DrawPositions.TileWidth;
                    Position = new Vector2(newx * Constants.DrawPositions.TileWidth, Position.Y);
                    HitWall();
                }
            }
            else if (keysChange.Y != 0)//y movement
            {
                float ypos = Position.Y + keysChange.Y;
                // Moving past the bottom of the map marks the character Dead without moving it.
                if (ypos >= Constants.DrawPositions.TileHeight * MapManager.Instance.NumRows)
                {
                    Dead = true;
                    return false;
                }
                // Above the top edge, the move is only accepted if the feet are on stairs;
                // otherwise the character snaps to the row of the tile at its feet.
                if (ypos < 0) //at the top check out, and get ready for going to the other level
                {
                    TileClass currinter2 = MapManager.Instance.GetTileXY(((int)Position.X + (Width>>1)), (int)ypos + Height);
                    if (currinter2.TileType != TileTypes.stairs)
                    {
                        PositionOnTile(currinter2.RowNum, currinter2.ColNum);
                        return false;
                    }
                    else
                    {
                        Position = new Vector2(currinter2.ColNum * Constants.DrawPositions.TileWidth, ypos);
                        return true;
                    }
                }
                // Climbing up needs a walkable target tile with stairs directly below it.
                // Otherwise Y snaps to the top of that lower row and HitWall fires.
                if (keysChange.Y < 0)//go up
                {
                    TileClass currinter = MapManager.Instance.GetTileXY(((int)Position.X + (Width>>1)), (int)ypos);
                    TileClass nextinter = MapManager.Instance.GetTile(currinter.RowNum + 1, currinter.ColNum);
                    //up climb stairs
                    if ((currinter.Walkable && nextinter.TileType == TileTypes.stairs))
                    {
                        Position = new Vector2(currinter.ColNum * Constants.DrawPositions.TileWidth, ypos);
                        _currentPosition = PlayerPositions.climbing;
                        return true;
                    }
                    Position = new Vector2(Position.X, nextinter.RowNum * Constants.DrawPositions.TileHeight);
                    HitWall();
                }
                else//go down
                {
                    // Going down climbs when stairs are below the feet or the top is on a bar.
                    // When the top is on stairs over an open tile, it instead sets InJump and
                    // returns false so gravity takes over.
                    TileClass currinter = MapManager.Instance.GetTileXY(((int)Position.X + (Width>>1)), (int)ypos);
                    TileClass botinter = MapManager.Instance.GetTileXY(((int)Position.X + (Width>>1)), (int)ypos + Height);
                    if (botinter.Walkable == true)
                    {
                        if (botinter.TileType == TileTypes.stairs)
                        {                            
                            Position = new Vector2(currinter.ColNum * Constants.DrawPositions.TileWidth, ypos);
                            _currentPosition = PlayerPositions.climbing;
                            return true;
                        }
                        else if (currinter.TileType == TileTypes.hanger)
                        {
                            Position = new Vector2(currinter.ColNum * Constants.DrawPositions.TileWidth, ypos);
                            _currentPosition = PlayerPositions.climbing;
                            return true;
                        }
                        else if (currinter.TileType == TileTypes.stairs)
                        {
                            InJump = true;
                            Position = new Vector2(currinter.ColNum * Constants.DrawPositions.TileWidth, ypos);
                        }
                    }
                    else
                    {
                        // If the tile under the feet is not walkable, Y snaps to the current row
                        // and HitWall fires.
                        Position = new Vector2(Position.X, currinter.RowNum * Constants.DrawPositions.TileHeight);
                        HitWall();
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Base version allows every horizontal move.
        /// </summary>
        protected virtual bool CheckXSpecific(int newPosX)
        {
            return true;
        }

        protected virtual void HitWall()
        {
        }

        /// <summary>
        /// Changes only Y, aligning the top with the given row; col is not used.
        /// </summary>
        private void PositionOnTile(int row, int col)
        {
            Position = new Vector2(Position.X, row * Constants.DrawPositions.TileHeight);
        }

        private bool dead;
        public bool Dead { get { return dead; } set { dead = value; } }

        private bool dying;
        public bool Dying { get { return dying; } set { dying = value; } }

        /// <summary>
        /// CalculateAnimation must run before _previousPosition is overwritten below, or state
        /// changes would never be seen.
        /// </summary>
        internal virtual void Draw(SpriteBatch spriteBatch)
        {
            CalculateAnimation();
            if (_lastFacingLeft == true)
            {
                _playerSprite.Effects = SpriteEffects.None;
            }
            else
            {
                _playerSprite.Effects = SpriteEffects.FlipHorizontally;
            }
            _playerSprite.Draw(spriteBatch);
            _previousPosition = _currentPosition;
        }

        public BaseCharacter()
        {
        }
    }
}
