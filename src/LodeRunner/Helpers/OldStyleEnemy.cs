/*
 * Red enemy that, each time FindBestPath runs, sets _currentDirection toward the player using tile
 * data from MapManager. While InJump is set it only clears the direction and _oldTile. Otherwise
 * it takes the tiles the enemy and the player stand in. If FindDirectLine returns false, ScanFloor
 * finds the stretch of floor the enemy can walk, then scores a climb at each stairs tile and a
 * drop at each hole in that stretch with ScanUp and ScanDown, and keeps the lowest score. A scan
 * that ends on the player's row scores the column distance, one that ends above scores 100 plus
 * the row gap, and one that ends below scores 200 plus the row gap, so reaching the row wins first
 * and ending above beats ending below.
 */
using LodeRunner.Managers;
using LodeRunner.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
namespace LodeRunner.Helpers
{
    public class OldStyleEnemy : BaseEnemy
    {
        public OldStyleEnemy(Vector2 position)
        {
            // Starting in a jump makes the first FindBestPath call clear the direction instead of
            // choosing a path.
            InJump = true;
            int tileSize = Constants.DrawPositions.TileWidth;
            _currentDirection = Directions.left;
            _playerSprite = new Utilities.Sprites.AnimatedSprite(position, Constants.RunnerTexture, new Rectangle(10 * tileSize, 0, tileSize, tileSize), Vector2.Zero);
            _playerSprite.TintColor = Color.Red;
            _playerSprite.FrameTime = 100;
            Position = position;
            Speed = 190;
            Target = PlayerManager.Instance;
        }

        protected override void FindBestPath()
        {
            if (InJump)
            {
                _oldTile = null;
                _currentDirection = Directions.empty;
                return;
            }
            // Both tiles are sampled at the horizontal centre and 5 pixels above the bottom edge,
            // and the enemy's Width and Height are also used for the player's position.
            TileClass currentTile = MapManager.Instance.GetTileXY((int)Position.X + Width / 2, (int)Position.Y + Height - 5);
            TileClass player = MapManager.Instance.GetTileXY((int)PlayerManager.Instance.Position.X + Width / 2, (int)PlayerManager.Instance.Position.Y + Height - 5);

            if (!FindDirectLine(currentTile, player))
            {
                ScanFloor(currentTile, player);
            }
            _oldTile = currentTile;

        }

        /// <summary>
        /// The left and right scans widen [pos, right] over walkable tiles of the current row. Each
        /// scan stops just after entering a tile that is not stairs or hanger and has a walkable
        /// non-stairs tile below, because the enemy would drop there. Example: an enemy at column
        /// 5, with solid ground below columns 4 and 6 and open space below columns 3 and 7, gives
        /// pos 3 and right 7.
        /// </summary>
        private void ScanFloor(TileClass currentTile, TileClass player)
        {
            int pos;
            int right = currentTile.ColNum;
            pos = currentTile.ColNum;

            int minCost = 255;
            int cost = 255;
            var next = currentTile;
            TileClass nextDown;
            while (pos > 0)
            {
                next = MapManager.Instance.GetTile(currentTile.RowNum, pos - 1);
                if (!next.Walkable) break;
                // On the bottom row a new non-walkable TileClass is used as the tile below, so the
                // map edge is never treated as a hole.
                nextDown = next.RowNum < MapManager.Instance.NumRows - 1 ? MapManager.Instance.GetTile(next.RowNum + 1, next.ColNum) : new TileClass() { Walkable = false };
                if (next.TileType != TileTypes.stairs && next.TileType != TileTypes.hanger && (nextDown.Walkable && nextDown.TileType != TileTypes.stairs))
                {
                    pos--;
                    break;
                }
                else
                    pos--;
            }

            while (right < MapManager.Instance.NumCols - 1)
            {
                next = MapManager.Instance.GetTile(next.RowNum, right + 1);
                if (!next.Walkable) break;
                nextDown = next.RowNum < MapManager.Instance.NumRows - 1 ? MapManager.Instance.GetTile(next.RowNum + 1, next.ColNum) : new TileClass() { Walkable = false };
                if (next.TileType != TileTypes.stairs && next.TileType != TileTypes.hanger && (nextDown.Walkable && nextDown.TileType != TileTypes.stairs))
                {
                    right++;
                    break;
                }
                else
                    right++;
            }

            // Down is the default, and it stays down if neither the drop here nor any later scan
            // scores below 255.
            _currentDirection = Directions.down;
            if (currentTile.RowNum < MapManager.Instance.NumRows - 1 && MapManager.Instance.GetTile(currentTile.RowNum + 1, currentTile.ColNum).Walkable)
                minCost = cost = ScanDown(currentTile, player, currentTile);
            if (currentTile.TileType == TileTypes.stairs)
                cost = ScanUp(currentTile, player, currentTile);
            // cost equals minCost unless ScanUp ran just above, so up is chosen only when the
            // enemy stands on stairs and the climb scores strictly lower.
            if (cost < minCost)
            {
                minCost = cost;
                _currentDirection = Directions.up;
            }

            // Every column of the stretch is scored for a climb and a drop, including the enemy's
            // own column, which counts as right. The direction only says which side to walk to
            // reach that column. Strict < keeps the first of equal scores, so ties favour the
            // current tile's choice, then the leftmost column.
            while (pos <= right)
            {
                next = MapManager.Instance.GetTile(next.RowNum, pos);
                if (next.TileType == TileTypes.stairs)
                {
                    cost = ScanUp(next, player, currentTile);
                    if (cost < minCost)
                    {
                        minCost = cost;
                        if (pos < currentTile.ColNum)
                            _currentDirection = Directions.left;
                        else
                            _currentDirection = Directions.right;
                    }
                }
                if (next.RowNum < MapManager.Instance.NumRows-1 && MapManager.Instance.GetTile(next.RowNum + 1, next.ColNum).Walkable)
                {
                    cost = ScanDown(next, player, currentTile);
                    if (cost < minCost)
                    {
                        minCost = cost;
                        if (pos < currentTile.ColNum)
                            _currentDirection = Directions.left;
                        else
                            _currentDirection = Directions.right;
                    }
                }
                pos++;
            }

        }

        /// <summary>
        /// calculate score for move direction up from current position to player level
        /// </summary>
        private int ScanUp(TileClass currentTile, TileClass player, TileClass startTile)
        {
            // Climbs from currentTile while tiles are stairs or walkable, recording each row
            // reached. At or above the player's row it stops where a side tile offers footing
            // (non-walkable or stairs below it) or a hanger, and it always stops at row 0.
            // Example: with the player at row 3, column 7, stairs at column 4 with footing beside
            // them at row 3 score |4-7| = 3. If those stairs end at row 5 instead, the score is 2
            // + 200 = 202.
            int row;
            row = currentTile.RowNum;
            var next = currentTile;
            while (next.TileType == TileTypes.stairs || next.Walkable)
            {
                row = next.RowNum;
                if (next.ColNum > 0)
                {
                    TileClass DownLeft = MapManager.Instance.GetTile(next.RowNum + 1, next.ColNum - 1);
                    TileClass Left = MapManager.Instance.GetTile(next.RowNum, next.ColNum - 1);
                    if ((DownLeft.Walkable == false || DownLeft.TileType == TileTypes.stairs || Left.TileType == TileTypes.hanger) && next.RowNum <= player.RowNum)
                        break;
                }
                if (next.ColNum < MapManager.Instance.NumCols - 1)
                {
                    TileClass DownRight = MapManager.Instance.GetTile(next.RowNum + 1, next.ColNum + 1);
                    TileClass Right = MapManager.Instance.GetTile(next.RowNum, next.ColNum + 1);
                    if ((DownRight.Walkable == false || DownRight.TileType == TileTypes.stairs || Right.TileType == TileTypes.hanger) && next.RowNum <= player.RowNum)
                        break;
                }

                if (next.RowNum <= 0)
                    break;
                next = MapManager.Instance.GetTile(next.RowNum - 1, next.ColNum);
            }
            // row holds where the climb ended; the column distance can use currentTile because the
            // climb never leaves its column.
            if (row == player.RowNum)
                return Math.Abs(currentTile.ColNum - player.ColNum);
            else if (row > player.RowNum)
                return (row - player.RowNum) + 200;
            else
                return (player.RowNum - row) + 100;

        }

        /// <summary>
        /// calculate score for move to down from current pos, and check does player can reach down bath and catch them
        /// </summary>
        private int ScanDown(TileClass currentTile, TileClass player, TileClass startTile)
        {
            // Falls while the tile below is walkable, stopping at or under the player's row where
            // a side exit appears. Example: with the player at row 6, column 2, a drop in column 5
            // that finds footing beside it at row 6 scores |5-2| = 3, while landing on row 9 with
            // no side exit on the way scores 3 + 200 = 203.
            var next = currentTile;
            while (true)
            {
                // The NumRows-2 bound keeps every row+1 read inside the grid, and it means the
                // fall never reaches the bottom row.
                if (next.RowNum >= MapManager.Instance.NumRows-2 || MapManager.Instance.GetTile(next.RowNum + 1, next.ColNum).Walkable == false)
                    break;
                if (next.ColNum > 0)
                {
                    TileClass DownLeft = MapManager.Instance.GetTile(next.RowNum + 1, next.ColNum - 1);
                    TileClass Left = MapManager.Instance.GetTile(next.RowNum, next.ColNum - 1);
                    // As in ScanUp, a solid or ladder tile below the neighbour or a rope beside
                    // counts as a place to leave the fall, here at or under the hero's row.
                    if ((DownLeft.Walkable == false || DownLeft.TileType == TileTypes.stairs || Left.TileType == TileTypes.hanger) && next.RowNum >= player.RowNum)
                        break;
                }
                if (next.ColNum < MapManager.Instance.NumCols - 1)
                {
                    TileClass DownRight = MapManager.Instance.GetTile(next.RowNum + 1, next.ColNum + 1);
                    TileClass Right = MapManager.Instance.GetTile(next.RowNum, next.ColNum + 1);
                    if ((DownRight.Walkable == false || DownRight.TileType == TileTypes.stairs || Right.TileType == TileTypes.hanger) && next.RowNum >= player.RowNum)
                        break;
                }

                next = MapManager.Instance.GetTile(next.RowNum + 1, next.ColNum);
            }

            if (next.RowNum == player.RowNum)
                return Math.Abs(next.ColNum - player.ColNum);
            else if (next.RowNum > player.RowNum)
                return (next.RowNum - player.RowNum) + 200;
            else
                return (player.RowNum - next.RowNum) + 100;
        }
    }
}
