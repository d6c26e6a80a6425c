/*
 * Plain data for one background layer: its texture, its current x and y offsets, and change
 * amounts, with no behavior.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Utilities.MapHandling;

namespace Utilities
{
    public class BackgroudLayer
    {
        public Texture2D Texure { get; set; }
        public float xOffset { get; set; }
        public float yOffset { get; set; }
        public float xChange { get; set; }
        public float yChange { get; set; }
    }
}
