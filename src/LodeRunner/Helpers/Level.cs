/*
 * Init rebuilds level state: it resets the enemy, game and player managers, loads the map named by
 * MapPath, places the player at the map's start tile and starts the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LodeRunner.Managers;

namespace LodeRunner.Helpers
{
    public class Level
    {
        public void Init(bool isnew)
        {
            EnemyManager.Instance.Reset();

            GameManager.Instance.Reset();

            MapManager.Instance.Init(MapPath);

            PlayerManager.Instance.Reset();
            // StartTile is read only after MapManager.Init has loaded the map.
            PlayerManager.Instance.StartPosition = 
                new Vector2(MapManager.Instance.StartTile.X,
                MapManager.Instance.StartTile.Y);

            GameManager.Instance.StartLevel();
        }

        public string MapPath = "Map";
    }
}
