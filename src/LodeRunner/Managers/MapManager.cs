/*
 * Builds the game's tile map from a level file and answers tile queries by pixel or grid position.
 * Init loads the level through the base loader, which calls the FillTile override once per cell
 * per layer. That override turns map codes into tile properties, collects exit tiles, registers
 * chests and enemies with other managers, and records the player's start rectangle. LoadContent
 * has to run before Init, since both the tile textures and the control layer's sprites come from
 * Textures. The single shared instance is created by the static constructor and read through
 * Instance.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Utilities.MapHandling;
using LodeRunner.Helpers;
using Utilities.Managers;
using Utilities.Sprites;

namespace LodeRunner.Managers
{
    public class MapManager : TileMapManager
    {
        private static MapManager _instance;

        /// <summary>
        /// Tiles whose layer-0 code is 4; they stay hidden until ShowExitTiles reveals them. Init
        /// clears the list so a new level does not keep the previous level's exits.
        /// </summary>
        List<TileClass> _exitTiles = new List<TileClass>();

        /// <summary>
        /// Screen rectangle of the cell with control code 11: map Position plus the cell's column
        /// and row times the tile size.
        /// </summary>
        private Rectangle _startTile;

        private TileClass _currentTile;

        /// <summary>
        /// Makes every recorded exit tile visible and turns it into stairs so it can be climbed.
        /// </summary>
        public void ShowExitTiles()
        {
            foreach (TileClass tile in _exitTiles)
            {
                tile.Layers[0].ShouldDraw = true;
                tile.TileType = TileTypes.stairs;
            }
        }

        public static MapManager Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        public Rectangle StartTile
        {
            get { return _startTile; }
            set { _startTile = value; }
        }

        private MapManager()
        {
        }

        static MapManager()
        {
            _instance = new MapManager();
        }


        internal void LoadContent(ContentManager contentManager)
        {
            Textures.Add(Constants.MapTexture);
        }

        /// <summary>
        /// Position is set before Load because FillTile uses it for the start rectangle. ViewPort
        /// is assigned after Load because its setter clips the value to MapRectangle, whose size
        /// comes from the column, row and tile sizes that Load reads.
        /// </summary>
        public void Init(string mapPath)
        {
            Position = Constants.DrawPositions.MapPosition;
            _exitTiles.Clear();
            Load(mapPath);
            ViewPort = Constants.DrawPositions.MapViewPort;
            OperationType = TileMapOperaton.ViewPort;
        }

        protected override void FillTile(string code, int layer, ref BaseTile tile, int colNum, int rowNum, bool control)
        {
            // Creating a TileClass here stops the base from making a plain BaseTile, so every cell
            // can later be cast to TileClass.
            if (tile == null)
            {
                tile = new TileClass();
            }
            var tileCode = int.Parse(code);
            // Layer 2 skips the base fill, so its flags come only from the control branch below.
            // The tile's ColNum and RowNum, used there for enemies, were already set by the base
            // fill of earlier layers.
            if (layer != 2)
            {
                base.FillTile(code, layer, ref tile, colNum, rowNum, control);
            }
            if (layer == 0 && tileCode != 0)
            {
                // Codes 1 and 2 both make a solid, full brick; only code 1 can be dug out.
                if (tileCode == 1)
                {
                    (tile as TileClass).Walkable = false;
                    (tile as TileClass).Full = true;
                    (tile as TileClass).TileType = TileTypes.brick;
                    (tile as TileClass).Destroyable = true;
                }
                else if (tileCode == 2)
                {
                    (tile as TileClass).Walkable = false;
                    (tile as TileClass).Full = true;
                    (tile as TileClass).TileType = TileTypes.brick;
                    (tile as TileClass).Destroyable = false;
                }
                // The remaining layer-0 codes: 3 is stairs, 4 a hidden exit, 5 a hanger, and 7
                // resets the source rectangle to the texture's top-left tile.
                if (tileCode == 3)
                {
                    (tile as TileClass).TileType = TileTypes.stairs;
                }
                else if (tileCode == 4)
                {
                    tile.Layers[0].ShouldDraw = false;
                    _exitTiles.Add(tile as TileClass);
                }
                else if (tileCode == 5)
                {
                    (tile as TileClass).TileType = TileTypes.hanger;
                }
                else if (tileCode == 7)
                {
                    (tile as TileClass).Layers[0].SourceRect = new Rectangle(0, 0, Constants.DrawPositions.TileWidth, Constants.DrawPositions.TileHeight);
                }
            }
            else if (layer == 1 && tileCode != 0)
            {
                if (tileCode == 6)
                {
                    // Code 6 on layer 1 hands the tile to GameManager as a chest.
                    GameManager.Instance.AddChest(tile as TileClass);
                }
            }
            else if (control && tileCode != 0)
            {
                // Once the Control layer has been read, this branch runs for every later layer
                // with a nonzero code, and it always writes into layer slot 2. The source column
                // is the code minus 5, so code 11 picks column 6 of Textures[0], x = 270 with
                // 45-pixel tiles.
                tile.Layers[2].Texture = Textures[0];
                tile.Layers[2].SourceRect = new Rectangle((tileCode - 5) * _tileWidth, 0, _tileWidth, _tileHeight);
                if (tileCode == 11)
                {
                    tile.Layers[2].ShouldDraw = false;
                    // Example: Position (10, 0), column 3, row 2 and 45-pixel tiles give a start
                    // rectangle at (145, 90), 45 by 45.
                    _startTile = new Rectangle((int)Position.X + colNum * _tileWidth, (int)Position.Y + rowNum * _tileHeight, _tileWidth, _tileHeight);
                    _currentTile = tile as TileClass;
                }
                else if (tileCode == 12)
                {
                    tile.Layers[2].ShouldDraw = false;
                    // Enemy spawn points use the cell's map-local pixel position, without the map
                    // Position. Code 12 passes true and code 13 false.
                    var newPosition = new Vector2(tile.ColNum * Constants.DrawPositions.TileWidth, tile.RowNum * Constants.DrawPositions.TileHeight);
                    EnemyManager.Instance.Add(newPosition, true);
                }
                else if (tileCode == 13)
                {
                    tile.Layers[2].ShouldDraw = false;
                    var newPosition = new Vector2(tile.ColNum * Constants.DrawPositions.TileWidth, tile.RowNum * Constants.DrawPositions.TileHeight);
                    EnemyManager.Instance.Add(newPosition,false);
                    // Code 13 moves its source column to the code minus 6, column 7, but the layer
                    // stays hidden.
                    tile.Layers[2].SourceRect = new Rectangle((tileCode - 6) * _tileWidth, 0, _tileWidth, _tileHeight);
                }
            }
        }

        public TileClass GetTileXY(int x, int y)
        {
            // Converts a pixel point to the cell containing it. Points outside the map throw from
            // the array index, except that integer division truncates toward zero, so values from
            // -44 to -1 with 45-pixel tiles still land in row or column 0.
            return (TileClass)_map[y / Constants.DrawPositions.TileWidth, x / Constants.DrawPositions.TileHeight];
        }

        public List<TileClass> GetTilesXY(BaseCharacter hero, int x, int y)
        {
            // Example: x = 40, y = 0, a 45 by 45 character and 45-pixel tiles give columns 0 to
            // (40+44)/45 = 1 and only row 0, so two tiles come back. The -1 stops a character that
            // ends exactly on a tile edge from reaching into the next tile.
            int col = x / _tileWidth;
            int row = y / _tileHeight;
            int endCol = (x + hero.Width - 1) / _tileWidth;
            int endRow = (y + hero.Height - 1) / _tileHeight;
            var heroTiles = new List<TileClass>();
            for (int c = col; c <= endCol; c++)
            {
                for (int r = row; r <= endRow; r++)
                {
                    // Cells outside the grid are skipped, so a character partly off the map gets
                    // only its on-map tiles, possibly none.
                    if (c < _colNums && c >= 0 && r < _rowNums && r >= 0)
                    {
                        heroTiles.Add((TileClass)_map[r, c]);
                    }
                }
            }
            return heroTiles;
        }

        internal TileClass GetTile(int row, int col)
        {
            return _map[row, col] as TileClass;
        }

        public int NumCols
        {
            get
            {
                return _colNums;
            }
        }

        public int NumRows
        {
            get
            {
                return _rowNums;
            }
        }

        /// <summary>
        /// Works for any character, enemies included, with its position truncated to whole pixels.
        /// </summary>
        internal List<TileClass> GetHeroTiles(BaseCharacter enemy)
        {
            return GetTilesXY(enemy, (int)enemy.Position.X, (int)enemy.Position.Y);
        }

        /// <summary>
        /// Draws the whole grid in fixed 45-pixel cells shifted 10 pixels right, ignoring ViewPort,
        /// map Position and ShouldDraw. Every layer slot from 0 to 4 that has a texture is drawn,
        /// scaled from a tile-sized source taken at the layer's source top-left. Every cell must be
        /// non-null, as it is after Load.
        /// </summary>
        public virtual void DrawFull(SpriteBatch spriteBatch)
        {
            int tileHeight = 45;
            int tileWidth = 45;

            for (int i = 0; i < _rowNums; i++)
            {
                for (int j = 0; j < _colNums; j++)
                {
                    var positionX = j * tileWidth + 10;
                    var positionY = i * tileHeight;
                    var baseTile = _map[i, j];
                    
                    for (int k = 0; k < 5; k++)
                    {
                        if (baseTile.Layers[k].Texture!=null)
                        {
                            var sourceRect = new Rectangle(baseTile.Layers[k].SourceRect.Left, baseTile.Layers[k].SourceRect.Top , _tileWidth, _tileHeight);
                            spriteBatch.Draw(baseTile.Layers[k].Texture, new Rectangle(positionX, positionY, tileWidth, tileHeight), sourceRect, Color.White);
                        }
                    }
                }
            }
        }
    }
}
