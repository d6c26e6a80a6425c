/*
 * Singleton owning the list of enemies. Update and Draw pass each frame to every enemy in list
 * order, Add creates an enemy at a position, and Reset empties the list.
 */
using LodeRunner.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Utilities.Sprites;
namespace LodeRunner.Managers
{
    public class EnemyManager
    {
        /// <summary>
        /// Created once with the type and never reassigned here, so enemies stay in the list until
        /// Reset.
        /// </summary>
        private static EnemyManager _instance = new EnemyManager();
        private List<BaseEnemy> _enemies = new List<BaseEnemy>();
        public static EnemyManager Instance { get { return _instance; } }
        public void Update(GameTime gameTime)
        {
            foreach (var item in _enemies)
                item.Update(gameTime);
        }

        /// <summary>
        /// Assigning Position to itself runs the setter again, which refreshes each enemy's tile and
        /// its sprite's place on the scrolled map.
        /// </summary>
        public void UpdatePositions()
        {
            foreach (var item in _enemies)
                item.Position = item.Position;
        }

        public void Draw(SpriteBatch batch)
        {
            foreach (BaseEnemy enemy in _enemies)
            {
                enemy.Draw(batch);
            }
        }

        /// <summary>
        /// oldStyle true gives an OldStyleEnemy and false a NewStyleEnemy; both start at v.
        /// </summary>
        internal void Add(Vector2 v, bool oldStyle)
        {
            if (oldStyle)
            {
                _enemies.Add(new OldStyleEnemy(v));
            }
            else
            {
                _enemies.Add(new NewStyleEnemy(v));
            }
        }

        internal void Reset()
        {
            _enemies.Clear();
        }
    }
}
