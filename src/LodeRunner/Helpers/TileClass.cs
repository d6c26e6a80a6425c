/*
 * Map tile carrying game state: its TileType, a Walkable flag, chest, bomb, Full and Destroyable
 * flags, and the BaseCharacter on it. Setting HasChest drives layer 1 directly: true draws the
 * chest cell at column 5 of MapTexture's first row, and false hides the layer.
 */
using LodeRunner.Screens;
using Microsoft.Xna.Framework;
using Utilities.MapHandling;

namespace LodeRunner.Helpers
{
    public class TileClass : BaseTile
    {

        private bool _hasChest;
        private bool _unreachable;
        private bool _destroyable;
        private bool _full;

        public TileTypes TileType { get; set; }
        public bool HasChest
        {
            get
            {
                return _hasChest;
            }
            set
            {
                _hasChest = value;
                if (_hasChest)
                {
                    Layers[1].ShouldDraw = true;
                    Layers[1].Texture = Constants.MapTexture;
                    Layers[1].SourceRect = new Rectangle(5 * Constants.DrawPositions.TileWidth, 0, Constants.DrawPositions.TileWidth, Constants.DrawPositions.TileHeight);
                }
                else
                    Layers[1].ShouldDraw = false;
            }
        }
        public bool HasBomb { get; set; }
        public bool Unreachable {  get { return _unreachable; } set { _unreachable = value; } }
        public bool Destroyable {  get { return _destroyable; } set { _destroyable = value; } }
        /// <summary>
        /// Walkable starts true, so a new TileClass is passable unless it is set otherwise.
        /// </summary>
        private bool _walkable =true;

        public bool Walkable { get { return _walkable; } 
            set { _walkable = value;}
        }

        public bool Full { get { return _full; } set { _full = value; } }


        public BaseCharacter Character { get; set; }
    }
}
