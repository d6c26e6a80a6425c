/*
 * Shows a full-screen instruction image on levels 3 or lower and on level 8, then switches the
 * game screen to the paused state. LoadContent picks the image from the current level. Update
 * moves on at once for other levels, or after a click for levels with an image. Draw renders
 * whichever image that level uses. A private ContentManager lets Update release the image as soon
 * as the screen is left.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LodeRunner.Screens;
using Utilities.Managers;
using LodeRunner.Managers;

namespace LodeRunner.Managers
{
    public class InstructionsManager 
    {

        #region Private Fields
        /// <summary>
        /// Created when the type is first used. The constructor reads Game1.Instance.Content, so
        /// Game1 must exist by then.
        /// </summary>
        private static InstructionsManager _instance = new InstructionsManager();

        public static InstructionsManager Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        private ContentManager cm;
        private Texture2D _instructionTexture1;
        private Texture2D _insturctionTexture2;

        private InstructionsManager()
        {
            cm = new ContentManager(Game1.Instance.Content.ServiceProvider, Game1.Instance.Content.RootDirectory);
        }
        #endregion

        public void LoadContent()
        {
            // Levels 3 or lower share one image and level 8 has another; any other level loads
            // nothing.
            if (LevelManager.Instance.CurrentLevelNo <= 3)
                _instructionTexture1 = cm.Load<Texture2D>("Textures\\menu.instructions");
            else
                if (LevelManager.Instance.CurrentLevelNo == 8)
                    _insturctionTexture2 = cm.Load<Texture2D>("Textures\\menu.instructions.step");
        }

        public void UnloadContent()
        {
            cm.Unload();
        }

        public void Update(GameTime gm)
        {
            if (LevelManager.Instance.CurrentLevelNo > 3 && LevelManager.Instance.CurrentLevelNo != 8)
            {
                // Levels without an image skip straight to paused.
                GameScreen.Instance.CurrentState = GameScreenEnum.paused;
                UnloadContent();// do manualy to release resourees quicker
            }
            else
            {
                if (InputManager.Instance.IsMouseLeftButtonClicked)
                {
                    GameScreen.Instance.CurrentState = GameScreenEnum.paused;
                    UnloadContent();// do manualy to release resourees quicker
                }
            }
        }

        public void Draw(SpriteBatch batch)
        {
            if (LevelManager.Instance.CurrentLevelNo <= 3)
                batch.Draw(_instructionTexture1, new Vector2(), Color.White);
            else
                if (LevelManager.Instance.CurrentLevelNo == 8)
                    batch.Draw(_insturctionTexture2, new Vector2(), Color.White);
        }
    }
}
