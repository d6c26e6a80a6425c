/*
 * Holds a grid of layered tiles read from an XML level file and draws it, either whole or limited
 * to a viewport rectangle. Load reads the map size and the tilesets' first codes, then passes each
 * cell's code for each layer to the virtual FillTile, which derived maps override. The base
 * version turns a code into a source rectangle within one of the Textures, so Textures must
 * already be listed in tileset order before Load runs. Draw uses the Position, ViewPort and
 * OperationType set afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Utilities.MapHandling
{
    public class TileMapManager
    {
        /// <summary>
        /// First code of each tileset, in file order. FillTile relies on them rising, so that the
        /// last start not above a code picks its tileset.
        /// </summary>
        readonly List<int> _tileDivisions = new List<int>();
        private List<Texture2D> _textures = new List<Texture2D>();

        private Vector2 _position;

        private Rectangle _viewPort;

        private TileMapOperaton _operationType;

        public Vector2 Position
        {
            get { return _position; }
            set
            {
                _position = value;
            }
        }

        public Rectangle ViewPort
        {
            get
            {
                return _viewPort;
            }
            set
            {
                // Clipping happens once, when the value is assigned, against the map's rectangle
                // at that moment; moving Position later does not clip again. With no overlap the
                // result is an empty rectangle.
                _viewPort = Rectangle.Intersect(MapRectangle, value);
            }
        }

        public int Width { get { return _colNums * _tileWidth; } }

        public int Height { get { return _rowNums * _tileHeight; } }

        public Rectangle MapRectangle { get { return new Rectangle((int)Position.X, (int)Position.Y, Width, Height); } }

        /// <summary>
        /// When set, a tile-sized area of Textures[0] is drawn under every cell as a background.
        /// </summary>
        public Rectangle? BaseTileRectangle { get; set; }

        protected BaseTile[,] _map;

        public TileMapOperaton OperationType
        {
            get { return _operationType; }
            set { _operationType = value; }
        }

        public List<Texture2D> Textures
        {
            get { return _textures; }
            set { _textures = value; }
        }

        private Texture2D _grid;

        protected int _tileWidth;

        protected int _tileHeight;

        protected int _colNums;

        protected int _rowNums;

        public Texture2D Grid
        {
            get { return _grid; }
            set { _grid = value; }
        }

        /// <summary>
        /// Sets up an empty grid of the given size without a file; the cells stay null until they
        /// are filled.
        /// </summary>
        protected void Initialize(int colNums, int rowNums, int pieceHeight, int pieceWidht)
        {
            _map = new BaseTile[rowNums, colNums];
            _colNums = colNums;
            _rowNums = rowNums;
            _tileHeight = pieceHeight;
            _tileWidth = pieceWidht;
        }

        /// <summary>
        /// Layers 0 to 4 of each cell are drawn in order, so higher layers cover lower ones.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            int startRow = 0;
            int endRow = _rowNums;
            int startCol = 0;
            int endCol = _colNums;

            if (OperationType == TileMapOperaton.ViewPort)
            {
                // The first column is the viewport's distance from the map origin in whole tiles;
                // two extra tiles plus 10 pixels cover partly shown columns. Example: viewport X
                // 10 and width 900, Position.X -100 and 45-pixel tiles give startCol 110/45 = 2
                // and endCol 2 + 1000/45 = 24.
                startCol = (int)(_viewPort.X - _position.X) / _tileWidth;
                endCol = startCol + (_viewPort.Width +2 * _tileWidth+10) / _tileWidth;
                if (endCol > _colNums)
                {
                    endCol = _colNums;
                }
                if (startCol < 0)
                {
                    startCol = 0;
                }
                startRow = (int)(_viewPort.Y - _position.Y) / _tileHeight;
                // Rows get one extra tile for a partly shown row.
                endRow = startRow + (_viewPort.Height + _tileHeight) / _tileHeight;
                if (endRow > _rowNums)
                {
                    endRow = _rowNums;
                }
                if (startRow < 0)
                {
                    startRow = 0;
                }
            }

            for (int i = startRow; i < endRow; i++)
            {
                for (int j = startCol; j < endCol; j++)
                {
                    var positionX = j * _tileWidth + (int)_position.X;
                    var positionY = i * _tileHeight + (int)_position.Y;
                    var width = _tileWidth;
                    var height = _tileHeight;
                    // Only the first visible column is trimmed, at the viewport's left edge.
                    // Example: positionX -10 with viewport X 10 draws 25 of 45 pixels at X 10.
                    if (j == startCol)
                    {
                        if (positionX < _viewPort.X)
                        {
                            width -= _viewPort.X - positionX;
                            positionX = _viewPort.X;
                        }
                    }

                    if (BaseTileRectangle.HasValue)
                    {
                        // Taking the source from the right and bottom edges keeps the visible
                        // right-hand part of a trimmed tile; untrimmed tiles use the full source.
                        var sourceRect = new Rectangle(BaseTileRectangle.Value.Right - width, BaseTileRectangle.Value.Bottom - height, width, height);
                        spriteBatch.Draw(_textures[0], new Rectangle(positionX, positionY, width, height), sourceRect, Color.White);
                    }

                    var baseTile = _map[i, j];
                    // Every cell in the range must be non-null, as it is after Load.
                    for (int k = 0; k < 5; k++)
                    {
                        if (baseTile.Layers[k].ShouldDraw)
                        {
                            var sourceRect = new Rectangle(baseTile.Layers[k].SourceRect.Right - width, baseTile.Layers[k].SourceRect.Bottom - height, width, height);
                            spriteBatch.Draw(baseTile.Layers[k].Texture, new Rectangle(positionX, positionY, width, height), sourceRect, Color.White);
                        }
                    }
                } 
            }

            if (_grid != null)
            {
                var gridRect = new Rectangle(0, 0, _viewPort.Width, _viewPort.Height);
                if (Position.X < ViewPort.X)
                {
                    // The grid is shifted by how far the map's left edge lies left of the
                    // viewport, so its lines move with the map.
                    var gridOffset = _viewPort.X - (int)Position.X;
                    gridRect = new Rectangle(gridOffset, 0, _viewPort.Width, _viewPort.Height);
                }
                spriteBatch.Draw(_grid, new Rectangle(_viewPort.X, _viewPort.Y, gridRect.Width, gridRect.Height), gridRect, Color.White);
            }
        }

        public void Load(string path)
        {
            // Paths are relative to the Levels folder of the storage opened by TitleContainer.
            path = "Levels/" + path;
            System.Xml.Linq.XDocument xml;
            using (var stream = TitleContainer.OpenStream(path))
                xml = System.Xml.Linq.XDocument.Load(stream);
            var xLevel = xml.Element("map");
            _colNums = int.Parse(xLevel.Attribute("width").Value);
            _rowNums = int.Parse(xLevel.Attribute("height").Value);
            _tileHeight = int.Parse(xLevel.Attribute("tileheight").Value);
            _tileWidth = int.Parse(xLevel.Attribute("tilewidth").Value);
            _tileDivisions.Clear();
            foreach (var tileset in xLevel.Elements("tileset"))
            {
                _tileDivisions.Add(int.Parse(tileset.Attribute("firstgid").Value));
            }
            // Each Load allocates a fresh grid, and all layers of one map share the same cell
            // objects.
            _map = new BaseTile[_rowNums, _colNums];
            int layer=0;
            bool control = false;
            foreach (var xLayer in xLevel.Elements("layer"))
            {
                // Once a layer named Control is read, control stays true for every later layer
                // too.
                if (xLayer.Attribute("name").Value == "Control")
                {
                    control = true;
                }
                // Layer data is comma-separated codes listed row by row. Newlines are stripped
                // before splitting, and the list must hold at least rows times columns codes.
                var data = xLayer.Element("data").Value.Replace("\n", "");
                string[] tilecodes = data.Split(',');

                int count = 0;
                for (int y = 0; y < _rowNums; y++)
                {
                    for (int x = 0; x < _colNums; x++)
                    {
                        var baseTile = _map[y, x];
                        // The cell is passed by reference so an override can create the tile
                        // object, and it is stored back afterwards.
                        FillTile(tilecodes[count], layer, ref baseTile, x, y, control);
                        _map[y, x] = baseTile;
                        count++;
                    }
                }
                var additionalData = xLayer.Element("AdditionalData");
                if (additionalData != null)
                {
                    FillAdditionalLayerData(additionalData, layer);
                }
                // The layer index is the layer's position in the file, counting from 0.
                layer++;
            }
        }

        /// <summary>
        /// Hook for derived maps; the base ignores any extra layer data.
        /// </summary>
        protected virtual void FillAdditionalLayerData(System.Xml.Linq.XElement addData, int layer)
        {
        }

        protected virtual void FillTile(string code, int layer, ref BaseTile tile, int colNum, int rowNum, bool isControl)
        {
            if (tile == null)
            {
                tile = new BaseTile();
            }
            var tileCode = int.Parse(code);
            tile.Layers[layer].Code = tileCode;
            tile.ColNum = colNum;
            tile.RowNum = rowNum;
            // Code 0 means an empty cell on that layer: nothing is drawn, and the layer's texture
            // is left as it was.
            if (tileCode == 0)
            {
                tile.Layers[layer].ShouldDraw = false;
                tile.Layers[layer].SourceRect = new Rectangle(0, 0, 0, 0);
                return;
            }
            tile.Layers[layer].ShouldDraw = true;
            int tileIndex = -1;
            int firstPart = 0;
            // Example: tileset starts 1 and 65 with code 70 give tileIndex 1 and firstPart 65, so
            // remainingPart is 5. A code below the first start leaves tileIndex at -1, and the
            // texture lookup then throws.
            foreach (var division in _tileDivisions)
            {
                if (tileCode >= division)
                {
                    tileIndex++;
                    firstPart = division;
                }
            }
            int remainingPart = tileCode - firstPart;
            // Example: a 360-pixel-wide texture with 45-pixel tiles holds 8 per row, so offset 5
            // is row 0, column 5, and the source rectangle starts at (225, 0).
            int tilesPerRow = _textures[tileIndex].Width / _tileWidth;

            int rowNr = remainingPart / tilesPerRow;
            int colNr = remainingPart % tilesPerRow;

            tile.Layers[layer].SourceRect = new Rectangle(colNr * _tileWidth, rowNr * _tileHeight, _tileWidth, _tileHeight);
            tile.Layers[layer].Texture = _textures[tileIndex];
        }
    }
}
