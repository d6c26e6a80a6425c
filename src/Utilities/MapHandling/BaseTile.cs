/*
 * Base grid tile with its row and column and five LayerInfo slots created for each tile. TileClass
 * puts the chest sprite in slot 1, and TileBreakEffect hides slot 0 while a tile is broken.
 */
using Microsoft.Xna.Framework;

namespace Utilities.MapHandling
{
    public class BaseTile
    {

        public LayerInfo[] Layers
        {
            get { return _layers; }
            set { _layers = value; }
        }
        private LayerInfo[] _layers = new LayerInfo[]{
                                               new LayerInfo(), //tile type
                                               new LayerInfo(), //chest
                                               new LayerInfo(),
                                               new LayerInfo(),
                                               new LayerInfo()
            };
        public int RowNum
        {
            get { return _rowNum; }
            set { _rowNum = value; }
        }
        private int _rowNum;

        public int ColNum
        {
            get { return _colNum; }
            set { _colNum = value; }
        }
        private int _colNum;
    }
}
