/*
 * Adds enemy behaviour on top of BaseCharacter. Each Update either runs the frozen countdown, or
 * replans through FindBestPath when _oldTile is not among the tiles GetHeroTiles returns. It then
 * turns _currentDirection into a displacement, moves through UpdatePosition with DoGravity as the
 * fallback, animates the sprite and checks contact with the hero. Walking onto a bomb tile freezes
 * the enemy, and CheckGrave thaws it after _graveTime milliseconds. HitWall and thawing both null
 * _oldTile to force a replan, and FindDirectLine and CheckFall are search helpers for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Utilities.Sprites;
using LodeRunner.Managers;

namespace LodeRunner.Helpers
{
	public class BaseEnemy : BaseCharacter
	{
        /// <summary>
        /// Freeze duration in milliseconds.
        /// </summary>
        protected const int _graveTime = 3000;
        protected Directions _currentDirection;

        protected TileClass _oldTile;

        private PlayerManager _target;
        internal PlayerManager Target { get { return _target; } set { _target = value; } }

        protected bool _frozen = false;
        /// <summary>
        /// Milliseconds accumulated while frozen.
        /// </summary>
        protected int _graveWait;

        /// <summary>
        /// Compares the trimmed bounding boxes, so touching the hero ends the hero's life.
        /// </summary>
        public override void DoCollisions()
        {
            if (GetBoundingBox().Intersects(PlayerManager.Instance.GetBoundingBox()))
                GameManager.Instance.HeroDied();
        }

        /// <summary>
        /// If the tile 5 px above the new bottom edge is destroyable and not full, it is marked
        /// Full and the fall counts as handled, so DoGravity returns without moving the enemy.
        /// </summary>
        public override bool CheckFallSpecific(int newPos)
        {
            TileClass fall = MapManager.Instance.GetTileXY((int)Position.X + (Width >> 1), newPos + Height - 5);
            if ((fall.Destroyable) && (!fall.Full))
            {
                fall.Full = true;
                return true;
            }

            return base.CheckFallSpecific(newPos);
        }

        /// <summary>
        /// Every position change also moves the sprite, offset by the draw offsets, so drawing
        /// follows the map position.
        /// </summary>
        public override Vector2 Position // raw bitmap x,y
        {
            get { return _position; }
            set
            {
                base.Position = value;
                _playerSprite.Location = _position + new Vector2(Constants.DrawPositions.xOffset, Constants.DrawPositions.yOffset);
            }
        }

        /// <summary>
        /// Positions outside this range pass here; UpdatePosition clamps them separately.
        /// </summary>
        protected override bool CheckXSpecific(int newPosX)
        {
            if (newPosX < 0 || newPosX > 1680)
            {
                return true;
            }

            TileClass nextpos = MapManager.Instance.GetTileXY(newPosX + (Width >> 1), (int)Position.Y);

            BaseEnemy checkOtherEnemy = nextpos.Character as BaseEnemy;
            if((checkOtherEnemy != null) && (checkOtherEnemy != this))
            {
                // Only a moving, non-falling enemy blocks the way; frozen or falling ones can be
                // walked into.
                if((!checkOtherEnemy._frozen)&&(checkOtherEnemy._currentPosition != PlayerPositions.falling))
                    return false;//stop enemy
            }

            if (nextpos.HasBomb)
            {
                // The bomb triggers only once the point at the tile's centre X, 30 px below the
                // enemy's top, lies inside the enemy's bounding box, meaning the enemy has reached
                // the middle of the tile.
                if (this.GetBoundingBox().Contains(new Point(nextpos.ColNum * Constants.DrawPositions.TileWidth + (Constants.DrawPositions.TileWidth >> 1), (int)Position.Y + 30)))
                {
                    nextpos.HasBomb = false;
                    this._frozen = true;
                    _playerSprite.TintColor = Color.White;
                    // Snaps onto the bomb's column and consumes the bomb. Returning false stops
                    // the horizontal move.
                    Position = new Vector2(nextpos.ColNum * Constants.DrawPositions.TileWidth, Position.Y);
                    SoundManager.Instance.Freeze();
                    //enter freeze state
                    return false;
                }
            }
            
            return true;
        }

        public override void CalculateAnimation()
        {
            if (_frozen)
            {
                _playerSprite.Stop((int)PlayerAnimations.frozen);
            }
            else
            {
                base.CalculateAnimation();
            }
        }


        internal void Update(GameTime gameTime)
        {
            if (_frozen)
            {
                CheckGrave(gameTime);
                // Re-running the setter re-claims the tile and refreshes the sprite location even
                // though nothing moves.
                Position = Position;
                return;
            }


            /***Find a path to the hero***/
            List<TileClass> herotiles = MapManager.Instance.GetHeroTiles(this);

            if (!herotiles.Contains(_oldTile))//when we hit borders
            {
                FindBestPath();
            }

            double xTrans = 0;
            double yTrans = 0;
            if (_currentDirection == Directions.right)
            {
                // Uses double arithmetic, so 16 ms at Speed 180 gives 2.88 px without the
                // truncation DoGravity applies.
                xTrans = (gameTime.ElapsedGameTime.Milliseconds) * Speed / 1000;
                _lastFacingLeft = false;
            }

            if (_currentDirection == Directions.left)
            {
                xTrans = (gameTime.ElapsedGameTime.Milliseconds) * -Speed / 1000;
                _lastFacingLeft = true;
            }

            if (_currentDirection == Directions.down)
            {
                yTrans = ((gameTime.ElapsedGameTime.Milliseconds) * Speed / 1000);
            }

            if (_currentDirection == Directions.up)
            {
                yTrans = (-(gameTime.ElapsedGameTime.Milliseconds) * Speed / 1000);
            }

            // A true result means a stairs or bar move was made this frame, so gravity is skipped.
            if (!UpdatePosition(new Vector2((float)xTrans, (float)yTrans)))
                DoGravity(gameTime);

            _playerSprite.Update(gameTime);
            DoCollisions();
            /***End find path to the hero***/
        }

        protected virtual void FindBestPath()
        {
        }

        /// <summary>
        /// Once more than 3000 ms have accumulated, the enemy thaws. Replanning happens before the
        /// flag clears, and the tint goes back to purple or red by enemy type.
        /// </summary>
        private void CheckGrave(GameTime gameTime)
        {
            _graveWait += gameTime.ElapsedGameTime.Milliseconds;
            if (_graveWait > _graveTime)
            {
                _graveWait = 0;
                _oldTile = null;
                FindBestPath();
                _frozen = false;
                // Setting this to stopped makes the next CalculateAnimation see a state change
                // whenever the enemy is in any other state.
                _previousPosition = PlayerPositions.stopped;
                SoundManager.Instance.DeIce();
                if (this is NewStyleEnemy)
                    _playerSprite.TintColor = Color.Purple;
                else
                    _playerSprite.TintColor = Color.Red;

            }
        }

        protected override void HitWall()
        {
            _oldTile = null;
        }

        /// <summary>
        /// Succeeds only on the same row. It steps one column at a time toward the hero and fails
        /// at any plain tile whose tile below is walkable and not stairs, since the enemy would
        /// fall there. The last row gets a made-up unwalkable floor.
        /// </summary>
        protected bool FindDirectLine(TileClass currentTile, TileClass player)
        {
            if (currentTile.RowNum != player.RowNum)
                return false;

            TileClass nextInter, bottom;

            nextInter = currentTile;

            while (nextInter != player)
            {
                if (player.ColNum > nextInter.ColNum)
                    nextInter = MapManager.Instance.GetTile(nextInter.RowNum, nextInter.ColNum + 1);
                else
                    nextInter = MapManager.Instance.GetTile(nextInter.RowNum, nextInter.ColNum - 1);
                if (nextInter.RowNum < MapManager.Instance.NumRows - 1)
                {
                    bottom = MapManager.Instance.GetTile(nextInter.RowNum + 1, nextInter.ColNum);
                }
                else
                {
                    bottom = new TileClass();
                    bottom.Walkable = false;
                }

                if (nextInter.TileType != TileTypes.stairs && nextInter.TileType != TileTypes.hanger && bottom.Walkable && bottom.TileType != TileTypes.stairs)
                    return false;
            }
            if (player.ColNum < currentTile.ColNum)
                _currentDirection = Directions.left;
            else
                _currentDirection = Directions.right;

            // A climbing enemy is snapped to the row top so it can walk the line.
            if (_currentPosition == PlayerPositions.climbing)
            {
                Position = new Vector2(Position.X, currentTile.RowNum * Constants.DrawPositions.TileHeight);
            }
            return true;
        }
        /// <summary>
        /// Walks down the column until it reaches a tile that is not walkable, stairs, a hanger, or
        /// row 15, and returns that tile as the landing spot.
        /// </summary>
        protected TileClass CheckFall(TileClass downInter)
        {
            TileClass tileptr = downInter;

            while (tileptr.RowNum < 15 && tileptr.Walkable && tileptr.TileType != TileTypes.stairs && tileptr.TileType != TileTypes.hanger)
            {
                tileptr = MapManager.Instance.GetTile(tileptr.RowNum + 1, tileptr.ColNum);
            }

            return tileptr;
        }



	}
}
