/*
 * Names two tile map modes: regular, or limited to a viewport.
 */
using Microsoft.Xna.Framework;


namespace Utilities.MapHandling
{
    public enum TileMapOperaton { Regular, ViewPort }
}
