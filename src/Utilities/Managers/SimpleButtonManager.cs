/*
 * Lays out buttons in a grid of equal cells anchored at Position, draws each one from a shared
 * menu texture, and turns taps and holds inside its area into button presses. A subclass calls
 * Initialize to size the grid, fills cells with AddButton, and overrides ButtonPressed and
 * ButtonAlternativePressed to react; the base versions do nothing. Width and Height set only the
 * hit area and are not derived from the grid.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Utilities.Sprites;

using System.Xml.Serialization;

namespace Utilities.Managers
{
    public class SimpleButtonManager
    {


        private InputManager _inputManager = InputManager.Instance;
        private Vector2 _position = new Vector2(0, 0);


        protected int _maxAllowed = 200;
        protected SimpleButton[][] _grid;
        protected int _colNums, _rowNums, _numPieces, _pieceHeight, _pieceWidth, _height, _width;
        private Texture2D _disabledTexture;
        private Texture2D _backGround;
        private Texture2D _menuTexture;


        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }
        public Texture2D BackGround
        {
            get { return _backGround; }
            set { _backGround = value; }
        }

        public Texture2D MenuTexture
        {
            get { return _menuTexture; }
            set { _menuTexture = value; }
        }
        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; }
        }


        public virtual void Update(GameTime gameTime)
        {

            // These are the tap and held-finger tests from InputManager. A finger kept down fires
            // the alternative press again on each frame it stays down.
            if (_inputManager.IsMouseLeftButtonClicked || _inputManager.IsMouseRightButtonClicked)
            {
                if (_inputManager.MouseInBounds(Position, Width, Height))
                {

                    // Integer division picks the cell. Example: cells 50 wide and 40 high with a
                    // relative touch at (120,85) give row 2, column 2.
                    int row = (int)_inputManager.MouseRelativePosition(Position).Y / _pieceHeight;
                    int col = (int)_inputManager.MouseRelativePosition(Position).X / _pieceWidth;
                    try
                    {
                        // An index outside the grid or an empty cell throws, and the empty catch
                        // turns that into no press.
                        SimpleButton btn = _grid[row][col];

                      
                        if (btn.Enabled)
                        {
                            if(_inputManager.IsMouseLeftButtonClicked)
                            ButtonPressed(btn);
                            else ButtonAlternativePressed(btn);
                          

                        }
                    }
                    catch
                    {
                    }
                }
            }

        }

        protected virtual void ButtonAlternativePressed(SimpleButton btn)
        {

        }

        protected virtual void ButtonPressed(SimpleButton btn)
        {

        }

        /// <summary>
        /// Cells are placed with the same arithmetic Update uses for hit-testing, so drawing and
        /// hit-testing agree. Null cells are skipped and disabled buttons are tinted dark gray.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            if (_backGround != null)
                spriteBatch.Draw(_backGround, _position, Color.White);
            for (int i = 0; i < _rowNums; i++)
            {
                for (int j = 0; j < _colNums; j++)
                {
                    SimpleButton btn = _grid[i][j];
                    if (btn != null)
                    {
                        int x = j * _pieceWidth + (int)_position.X;
                        int y = i * _pieceHeight + (int)_position.Y;
                        Color color = Color.White;
                        if (!btn.Enabled)
                            color = Color.DarkGray;
                        spriteBatch.Draw(_menuTexture, new Rectangle(x, y, _pieceWidth, _pieceHeight), btn.SourceRectangle, color);
                    }
                }
            }
        }

        public Rectangle GetButtonRectangle(int row, int col)
        {
            int x = col * _pieceWidth + (int)_position.X;
            int y = row * _pieceHeight + (int)_position.Y;

            return new Rectangle(x, y, _pieceWidth, _pieceHeight);
        }
        public Vector2 GetButtonPosition(int row, int col)
        {
            int x = col * _pieceWidth + (int)_position.X;
            int y = row * _pieceHeight + (int)_position.Y;

            return new Vector2(x, y);
        }
        /// <summary>
        /// Must run before Update, Draw, AddButton or ClearButtons, which all index the grid. The
        /// grid is indexed [row][col] even though the column count comes first here.
        /// </summary>
        protected void Initialize(int colNums, int rowNums, int numPieces, int pieceHeight, int pieceWidht)
        {
            _grid = new SimpleButton[rowNums][];
            _colNums = colNums;
            _rowNums = rowNums;
            _numPieces = numPieces;
            _pieceHeight = pieceHeight;
            _pieceWidth = pieceWidht;
            for (int i = 0; i < _rowNums; i++)
                _grid[i] = new SimpleButton[_colNums];
        }

        /// <summary>
        /// Replaces whatever is in the cell. A row or column outside the grid throws.
        /// </summary>
        public void AddButton(SimpleButton button, int row, int col)
        {
            _grid[row][col] = button;
        }

        /// <summary>
        /// Draw skips the emptied cells, and a press on one is swallowed in Update.
        /// </summary>
        public virtual void ClearButtons()
        {
            for (int i = 0; i < _rowNums; i++)
                for (int j = 0; j < _colNums; j++)
                {
                    _grid[i][j] = null;
                }
        }
    }
}
