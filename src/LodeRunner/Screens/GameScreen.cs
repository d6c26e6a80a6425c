/*
 * Runs the play screen as a small state machine over GameScreenEnum, starting in instructions, and
 * hands each state's update and drawing to the matching manager singletons. Leaving for the main
 * menu is checked first on every frame. A death waits for a click, reloads the level and then
 * drives a fade out and back in through the inherited transition event, ending in paused; a loss
 * reloads at once with no fade. Initialize must run before a death is drawn, since it loads the
 * shader used for that.
 */
using System;
using LodeRunner.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LodeRunner.Screens
{
    class GameScreen : BaseScreen
    {
        /// <summary>
        /// A single shared instance created when the type loads; the setter lets callers replace
        /// it.
        /// </summary>
        static GameScreen _instance = new GameScreen();

        GameScreenEnum _currentState = GameScreenEnum.instructions;

        public GameScreen() { }

        public GameScreenEnum CurrentState
        {
            get
            {
                return _currentState;
            }
            set
            {
                _currentState = value;
            }
        }

        /// <summary>
        /// Grayscale shader, assigned only in Initialize and applied only when drawing the dead
        /// state.
        /// </summary>
        Effect effect;

        internal static GameScreen Instance
        {
            get
            {
                return _instance;


            }
            set
            {
                _instance = value;
            }
        }
        internal void Initialize()
        {
            MapManager.Instance.LoadContent(Game1.Instance.Content);
            PlayerManager.Instance.LoadContent(Game1.Instance.Content);
            effect = Game1.Instance.Content.Load<Effect>("Effect/BlackAndWhite");

            InstructionsManager.Instance.LoadContent();
            LevelManager.Instance.Init();
            InstructionsManager.Instance.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {

            // The back button or a click on the pause area leaves immediately, before any state
            // logic and before base.Update, so the fade does not advance on that frame.
            if (Game1.Instance.BackButtonPressed ||
                (Utilities.Managers.InputManager.Instance.IsMouseLeftButtonClicked &&
                    Utilities.Managers.InputManager.Instance.MouseInBounds(Constants.DrawPositions._pausePosition )
                ) )
            {
                Game1.Instance.BackButtonPressed = false;
                Game1.Instance.ChangeScreen(ScreensEnum.MainMenu);
                return;
            }

            if (_currentState == GameScreenEnum.playing)
            {
                GameManager.Instance.Update(gameTime);
            }
            else if (_currentState == GameScreenEnum.paused)
            {
                // While paused, enemy positions are still refreshed although the game logic does
                // not run; any click resumes play.
                EnemyManager.Instance.UpdatePositions();

                if (Utilities.Managers.InputManager.Instance.IsMouseLeftButtonClicked )
                {
                    _currentState = GameScreenEnum.playing;
                }
            }
            else if (_currentState == GameScreenEnum.dead)
            {

                // Requiring Active makes clicks during the fade ignored, so the handler is
                // attached only once per death.
                if (Utilities.Managers.InputManager.Instance.IsMouseLeftButtonClicked && ScreenState == ScreenStates.Active)
                {
                    // On death, reload the level and fade out once. When the fade finishes, the
                    // handler switches to paused and fades back in.
                    LevelManager.Instance.LoadLevel();
                    // The handler detaches itself when called, so it reacts only to this one fade.
                    TransitionFinished += new EventHandler<ScreenTransitionedEventArgs>(GameScreen_TransitionFinished);
                    Deactivate();

                }

            }
            else if (_currentState == GameScreenEnum.lost)
            {
                if (Utilities.Managers.InputManager.Instance.IsMouseLeftButtonClicked)
                {

                    LevelManager.Instance.LoadLevel();
                    CurrentState = GameScreenEnum.paused;
                    // Unlike a death, no fade runs here; the state goes straight to paused.
                    Game1.Instance.FireShowInterstatial();
                }

            }
            else if (_currentState == GameScreenEnum.won)
            {
                ScoreManager.Instance.Update(gameTime);
            }
            else if (_currentState == GameScreenEnum.instructions)
            {
                InstructionsManager.Instance.Update(gameTime);
            }
            // Runs last so that a fade started above begins on this same frame.
            base.Update(gameTime);
        }

        void GameScreen_TransitionFinished(object sender, ScreenTransitionedEventArgs e)
        {
            // A new delegate with the same target and method removes the one added in Update.
            TransitionFinished -= new EventHandler<ScreenTransitionedEventArgs>(GameScreen_TransitionFinished);

            // Deactivate has just ended in Inactive, which is the state Activate below needs to
            // start the fade in.
            _currentState = GameScreenEnum.paused;
            Activate();

        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (_currentState == GameScreenEnum.won)
            {
                ScoreManager.Instance.Draw(spriteBatch);
            }
            else if (_currentState == GameScreenEnum.lost)
            {
                spriteBatch.Draw(Constants.GameOver, new Vector2(0, 0), Color.White);
            }
            else if (_currentState == GameScreenEnum.dead)
            {
                //draw map and player in black and white
                spriteBatch.End();

                // The caller's batch is ended and restarted with the shader and the game's scale
                // matrix, so the map and player are drawn in grayscale.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, effect, Game1.Instance.scaleMatrix);
                GameManager.Instance.Draw(spriteBatch);
                spriteBatch.End();

                // A batch with no shader and the same scale matrix draws the fail image, and it is
                // left open for the caller to end.
                spriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, null, null, Game1.Instance.scaleMatrix);
                spriteBatch.Draw(Constants.Fail, new Vector2(0, 0), Color.White);

                
            }
            else if (_currentState == GameScreenEnum.instructions)
            {
                InstructionsManager.Instance.Draw(spriteBatch);
            }
            else if (_currentState == GameScreenEnum.paused)
            {
                spriteBatch.Draw(Constants.Backgroung, new Rectangle(0, 0, 1280, 720), Color.White);

                MapManager.Instance.DrawFull(spriteBatch);
            }
            else
            {
                GameManager.Instance.Draw(spriteBatch);
            }

            // Drawn last so the fade veil covers whatever the current state drew.
            base.Draw(spriteBatch);
        }

        public override void Activate()
        {
            base.Activate();

            // Every activation outside instructions resumes in paused, so play needs a click to
            // continue.
            if (_currentState != GameScreenEnum.instructions)
            {
                _currentState = GameScreenEnum.paused;
            }
        }
    }
}
