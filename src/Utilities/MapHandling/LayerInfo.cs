/*
 * Holds one map layer's drawing data: a texture, the source rectangle taken from it, a flag for
 * whether it is drawn, and an integer Code.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace Utilities.MapHandling
{
    public class LayerInfo
    {
        bool _shouldDraw;
        public Rectangle SourceRect { get; set; }
        public Texture2D Texture { get; set; }
        public bool ShouldDraw
        {
            get { return _shouldDraw; }
            set { _shouldDraw = value; }
        }

        int _code;
        public int Code
        {
            get { return _code; }
            set { _code = value; }
        }


    }
}
