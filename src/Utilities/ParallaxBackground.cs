using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Utilities
{
    /// <summary>
    /// Background layers that scroll with the map, each by its own change per step, and repeat
    /// sideways to fill the screen.
    /// </summary>
    public class ParallaxBackground
    {
        private static ParallaxBackground _instance = new ParallaxBackground();
        private List<BackgroudLayer> _layers = new List<BackgroudLayer>();

        public static ParallaxBackground Instance
        {
            get { return _instance; }
        }

        public void AddLayer(Texture2D texture, float xChange, float yChange)
        {
            _layers.Add(new BackgroudLayer() { Texure = texture, xChange = xChange, yChange = yChange });
        }

        /// <summary>
        /// x and y are the scroll position; each layer is offset by it times its change.
        /// </summary>
        public void Update(GameTime time, float x, float y)
        {
            foreach (var layer in _layers)
            {
                layer.xOffset = x * layer.xChange;
                layer.yOffset = y * layer.yChange;
            }
        }

        /// <summary>
        /// Begins and ends the batch itself, with the game's scale.
        /// </summary>
        public void Draw(SpriteBatch batch)
        {
            batch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, LodeRunner.Game1.Instance.scaleMatrix);
            foreach (var layer in _layers)
            {
                int width = layer.Texure.Width;
                float x = layer.xOffset % width;
                if (x > 0)
                    x -= width;
                for (; x < 1280; x += width)
                    batch.Draw(layer.Texure, new Vector2(x, layer.yOffset), Color.White);
            }
            batch.End();
        }
    }
}
