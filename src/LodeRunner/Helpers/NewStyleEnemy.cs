/*
 * An enemy that chases the hero by steering toward a waypoint tile, _nextIntersection.
 * FindBestPath, called from BaseEnemy.Update when a replan is needed, snaps the enemy onto the
 * waypoint once it is within 3 px and then picks a new one with CalcNextIntersection. That search
 * tries, in order: a clear line along the same row; a ladder exit on the hero's side; a walk to
 * stairs or a drop on that side; the same two on the other side; and finally a vertical move.
 * _currentDirection keeps its value between replans, and HitWall clears both _oldTile and the
 * waypoint so the next Update replans.
 */
using Microsoft.Xna.Framework;
using Utilities.Sprites;
using LodeRunner.Managers;

namespace LodeRunner.Helpers
{
    public class NewStyleEnemy : BaseEnemy
    {
        /// <summary>
        /// Waypoint tile; null means a new one must be computed.
        /// </summary>
        private TileClass _nextIntersection;

        public TileClass NextIntersection
        {
            get { return _nextIntersection; }
            set { _nextIntersection = value; }
        }
        /// <summary>
        /// The sprite must exist before Position is set, because the BaseEnemy setter writes the
        /// sprite location. The purple tint matches the colour CheckGrave restores for this type,
        /// and Speed is in pixels per second.
        /// </summary>
        public NewStyleEnemy(Vector2 position)
        {
            int tilewidth = Constants.DrawPositions.TileWidth;


            _currentDirection = Directions.left;

            _playerSprite = new AnimatedSprite(position, Constants.RunnerTexture, new Rectangle(10 * tilewidth, 0 , tilewidth, tilewidth), new Vector2(0, 0));
            _playerSprite.TintColor = Color.Purple;
            _playerSprite.FrameTime = 100;

            Position = position;

            _playerSprite.Location = position;
            Speed = 180;

            Target = PlayerManager.Instance;
        }

        protected override void FindBestPath()
        {
            // While falling, the waypoint is dropped and the current direction is kept.
            if (InJump)
            {
                _nextIntersection = null;
                return;
            }

            if (_nextIntersection != null)
            {
                Vector2 nextPosition = new Vector2(_nextIntersection.ColNum * Constants.DrawPositions.TileWidth, _nextIntersection.RowNum * Constants.DrawPositions.TileHeight);

                // Within 3 px the enemy snaps exactly onto the waypoint, so later tile lookups
                // line up with the grid.
                if ((this.Position - nextPosition).Length() < 3)
                {
                    this.Position = nextPosition;
                    _nextIntersection = null;
                }
            }

            if (_nextIntersection == null)
            {
                CalcNextIntersection();
            }

            TileClass hangtile;

            // A hanging enemy drops off the bar when the tile below the trailing edge is open,
            // dropping brings it closer than the intersection, and it would land no lower than the
            // hero's feet. With no intersection the vertical fallback's direction stands.
            if (_currentPosition == PlayerPositions.hanging && _nextIntersection != null)
            {
                // Probes 2 px below the feet, at X+Width when facing left and at X when facing
                // right.
                if (_lastFacingLeft)
                    hangtile = MapManager.Instance.GetTileXY(((int)Position.X + Width), ((int)Position.Y + Height + 2));
                else
                    hangtile = MapManager.Instance.GetTileXY(((int)Position.X), ((int)Position.Y + Height + 2));

                Vector2 intersectionPosition = new Vector2(_nextIntersection.ColNum * Constants.DrawPositions.TileWidth, _nextIntersection.RowNum * Constants.DrawPositions.TileHeight);

                // Example: a landing row of 8 with TileHeight 40 gives 320. A hero at Y=280 with
                // Height 40 gives 320, and 320 <= 320, so the enemy drops.
                if (hangtile.Walkable == true && ((Position - Target.Position).Length() < (intersectionPosition - Target.Position).Length()) && CheckFall(hangtile).RowNum * Constants.DrawPositions.TileHeight <= (Target.Position.Y + Height))
                {
                    _currentDirection = Directions.down;
                }
            }
        }

        protected override void HitWall()
        {
            _oldTile = null;
            _nextIntersection = null;
        }

        /// <summary>
        /// Walks sideways from currentTile and fails at column 0, at column NumCols-2, or at any
        /// tile that is not walkable. Going up, the first stairs tile becomes the waypoint; going
        /// down, the first tile with a walkable tile below it does.
        /// </summary>
        protected bool FindLadderToEnd(TileClass currentTile, bool left, bool up)
        {
            TileClass nextInter = currentTile;
            TileClass bottom;

            do
            {
                if (left == true && nextInter.ColNum > 0)
                    nextInter = MapManager.Instance.GetTile(nextInter.RowNum, nextInter.ColNum - 1);
                else if (left == false && nextInter.ColNum < (MapManager.Instance.NumCols - 2))
                    nextInter = MapManager.Instance.GetTile(nextInter.RowNum, nextInter.ColNum + 1);
                else
                    return false;

                if (!nextInter.Walkable)
                    return false;

                if (up == true && nextInter.TileType == TileTypes.stairs)
                {
                    _nextIntersection = nextInter;
                    return true;
                }

                bottom = MapManager.Instance.GetTile(nextInter.RowNum + 1, nextInter.ColNum);

                if (bottom.Walkable == true && up == false)
                {
                    _nextIntersection = nextInter;
                    return true;
                }

            }
            while (true);
        }

        /// <summary>
        /// Both tiles are taken at the top centre, using this enemy's Width for the hero as well.
        /// </summary>
        private void CalcNextIntersection()
        {
            //Compara hacia a donde se debe mover el Enemy
            TileClass currentTile, playerTile;
            currentTile = MapManager.Instance.GetTileXY((int)Position.X + (this.Width >> 1), (int)Position.Y);
            playerTile = MapManager.Instance.GetTileXY((int)PlayerManager.Instance.Position.X + (Width >> 1), (int)PlayerManager.Instance.Position.Y);

            if (FindDirectLine(currentTile, playerTile))
            {
                _nextIntersection = playerTile;
                return;
            }

            bool up, left;

            // A hero on the same row counts as up, and one in the same column counts as left.
            if (playerTile.RowNum <= currentTile.RowNum)
                up = true;
            else
                up = false;

            if (playerTile.ColNum <= currentTile.ColNum)
                left = true;
            else
                left = false;

            // Ladder exits on the hero's side are tried first, then a walk on that side, then the
            // same two on the opposite side.
            if (LadderIntersecionLeftRight(left, up))
            {
                if (up)
                    _currentDirection = Directions.up;
                else
                    _currentDirection = Directions.down;
                return;
            }

            if (FindLadderToEnd(currentTile, left, up))//when we need to get upon or down before moving to the hero
            {
                if (left)
                {
                    _currentDirection = Directions.left;
                }
                else
                {
                    _currentDirection = Directions.right;
                }

                return;
            }

            if (LadderIntersecionLeftRight(!left, up))
            {
                if (up)
                    _currentDirection = Directions.up;
                else
                    _currentDirection = Directions.down;
                return;
            }
            if (FindLadderToEnd(currentTile, !left, up))//when we need to get upon or down before moving to the hero
            {
                if (left)
                {
                    _currentDirection = Directions.right;
                }
                else
                {
                    _currentDirection = Directions.left;
                }
                return;
            }

            //chase down or up, when none upper exist
            if (up)
            {
                _currentDirection = Directions.down;
            }
            else
            {
                _currentDirection = Directions.up;
            }

        }

        /// <summary>
        /// Starts from the tile 5 px above the feet. Going up, it climbs the stairs column while
        /// row &gt; 1 and, at each step, checks the tile one row up on the given side. If that tile
        /// is walkable, and the side tile is blocked or stairs or the upper tile is a hanger, the
        /// tile above becomes the waypoint. Going down, it descends walkable tiles and stops at the
        /// first tile with a walkable side tile over solid ground or stairs, or with a hanger
        /// beside it.
        /// </summary>
        private bool LadderIntersecionLeftRight(bool checkLeft, bool up)
        {
            TileClass currentTile = MapManager.Instance.GetTileXY((int)Position.X + (this.Width >> 1), (int)Position.Y + Height - 5);
            // There is no column to look at beyond the map's left or right edge.
            if (checkLeft && currentTile.ColNum == 0)
                return false;

            if (!checkLeft && currentTile.ColNum >= MapManager.Instance.NumCols - 1)
                return false;

            TileClass nextSide;
            TileClass nextDown;
            if (up)
            {
                while (currentTile.RowNum > 1 && currentTile.TileType == TileTypes.stairs)
                {
                    if (checkLeft)
                    {
                        nextSide = MapManager.Instance.GetTile(currentTile.RowNum, currentTile.ColNum - 1);
                        nextDown = MapManager.Instance.GetTile(currentTile.RowNum - 1, currentTile.ColNum - 1);
                    }
                    else
                    {
                        nextSide = MapManager.Instance.GetTile(currentTile.RowNum, currentTile.ColNum + 1);
                        nextDown = MapManager.Instance.GetTile(currentTile.RowNum - 1, currentTile.ColNum + 1);
                    }
                    if (nextDown.Walkable == true)
                    {
                        if ((!nextSide.Walkable || nextSide.TileType == TileTypes.stairs || nextDown.TileType == TileTypes.hanger))
                        {
                            _nextIntersection = MapManager.Instance.GetTile(currentTile.RowNum - 1, currentTile.ColNum);
                            return true;
                        }
                    }
                    currentTile = MapManager.Instance.GetTile(currentTile.RowNum - 1, currentTile.ColNum);
                }
            }
            else
            {
                currentTile = MapManager.Instance.GetTile(currentTile.RowNum + 1, currentTile.ColNum);
                while (currentTile.RowNum < (MapManager.Instance.NumRows - 2) && currentTile.Walkable)
                {
                    if (checkLeft)
                    {
                        nextDown = MapManager.Instance.GetTile(currentTile.RowNum + 1, currentTile.ColNum - 1);
                        nextSide = MapManager.Instance.GetTile(currentTile.RowNum, currentTile.ColNum - 1);
                    }
                    else
                    {
                        nextDown = MapManager.Instance.GetTile(currentTile.RowNum + 1, currentTile.ColNum + 1);
                        nextSide = MapManager.Instance.GetTile(currentTile.RowNum, currentTile.ColNum + 1);
                    }
                    if ((nextSide.Walkable == true && (!nextDown.Walkable || nextDown.TileType == TileTypes.stairs)) || nextSide.TileType == TileTypes.hanger)
                    {
                        _nextIntersection = currentTile;
                        return true;
                    }

                    currentTile = MapManager.Instance.GetTile(currentTile.RowNum + 1, currentTile.ColNum);
                }
            }

            return false;
        }
    }
}
