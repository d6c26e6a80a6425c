/*
 * Draws the main menu image and, once the screen is fully active, turns clicks into screen
 * changes, page openings or the score display by testing fixed hit areas in order. The hardware
 * back button saves and exits the game even during a fade, because it is checked before
 * base.Update. The texture lives in a private content manager that UnloadContent releases.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Utilities.Managers;

namespace LodeRunner.Screens {
    public class MainMenuScreen : BaseScreen {
        /// <summary>
        /// Hit areas in screen coordinates; where two overlap, the one checked first in Update
        /// wins.
        /// </summary>
        Rectangle _play = new Rectangle(380, 390, 520, 160);
        Rectangle _credits = new Rectangle(480, 5, 300, 110);
        Rectangle _moreGames = new Rectangle(42, 540, 160, 150);
        Rectangle _levels = new Rectangle(449, 603, 360, 100);
        Rectangle _leaderBoards = new Rectangle(405, 550, 470, 50);
        ContentManager _cm;

        public Texture2D MainMenuTexture;
        public Texture2D disableAdsTexture;

        public override void Draw(SpriteBatch batch) {
            batch.Draw(MainMenuTexture, new Vector2(0, 0), Color.White);

            base.Draw(batch);
        }

        /// <summary>
        /// Reported by NeedsRedraw; every click sets it.
        /// </summary>
        private bool _redraw = true;

        public override void Update(GameTime gameTime) {
            if(Game1.Instance.BackButtonPressed) {
                Game1.Instance.BackButtonPressed = false;
                Game1.Instance.Save();
                Game1.Instance.Exit();
                return;
            }

            base.Update(gameTime);

            // Input waits until the fade in has finished.
            if(ScreenState != ScreenStates.Active) {
                return;
            }

            InputManager input = InputManager.Instance;

            // The checks run in the order play, credits, more games, leaderboards, levels, and the
            // first hit ends the handling, so a click on a shared edge opens only one target.
            if(input.IsMouseLeftButtonClicked) {
                _redraw = true;

                #region Play Button
                if(input.MouseInBounds(_play)) {
                    Game1.Instance.ChangeScreen(ScreensEnum.GameScreen);
                    return;
                }
                #endregion

                #region Credits
                else if(input.MouseInBounds(_credits)) {
                    Game1.Instance.ChangeScreen(ScreensEnum.MenuCredits);
                    return;
                }
                #endregion

                #region MoreGames
                else if(input.MouseInBounds(_moreGames)) {
                    Game1.Instance.FireOpenPage("http://www.windowsphone.com/en-us/search?q=sample+studio", false);
                    return;
                }
                #endregion

                #region LeaderBoard
                else if(input.MouseInBounds(_leaderBoards)) {
                    Game1.Instance.DoShowScores();
                    return;
                }
                #endregion

                #region Levels
                else if(input.MouseInBounds(_levels)) {
                    // No return is needed here because this is the last check.
                    Game1.Instance.ChangeScreen(ScreensEnum.LevelSelect);
                }
                #endregion
            }
        }

        public override void LoadContent(ContentManager cm){
            if(_cm == null ) {
                // Built only once from the given manager's services and root directory, so
                // unloading it leaves other screens' assets alone.
                _cm = new ContentManager( cm.ServiceProvider, cm.RootDirectory);
            }

            MainMenuTexture = _cm.Load<Texture2D>( "Textures\\menu.main");

            base.LoadContent(_cm);
        }

        public override void UnloadContent(ContentManager cm){
            // The parameter is ignored; only the private manager is unloaded.
            if( _cm != null) {
                _cm.Unload();
            }
        }

        public override bool NeedsRedraw{
            get {
                return _redraw;
            }
        }
    }
}
