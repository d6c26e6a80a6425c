/*
 * Runs the game loop for a fixed 1280x720 layout scaled to the device. It switches among a menu,
 * credits, level-select and game screen, and raises events that the platform host subscribes to.
 * The single _screenStates value gates the loop: while it is Ads, Update and Draw return early,
 * which pauses the game for ads and the score screen, and _oldState remembers what to go back to.
 * ChangeScreen runs an animated handover that completes in the TransitionFinished handler, while
 * ImmediateChange swaps screens at once. Draws are skipped when nothing has changed.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Utilities;
using Utilities.Managers;

using LodeRunner.Managers;
using LodeRunner.Screens;

namespace LodeRunner
{
    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        InputManager _input;

        private ScreensEnum _screenStates;

        private BaseScreen _currentScreen;
        private BaseScreen _nextScreen;

        /// <summary>
        /// The game screen is a shared singleton; the other screens are created with the game.
        /// </summary>
        GameScreen _gameScreeen = GameScreen.Instance;
        MainMenuScreen _mainMenu = new MainMenuScreen();
        CreditsScreen _creditScreen = new CreditsScreen();
        LevelScreen _levelScreen = new LevelScreen();

        /// <summary>
        /// Holds the same factors as scaleMatrix, which SpriteBatch.Begin applies so screens keep
        /// drawing in 1280x720 coordinates; the vector is also handed to InputManager.
        /// </summary>
        public Vector2 _scaleVector;

        internal Matrix scaleMatrix = Matrix.Identity;
        public bool ForceRedraw { get; set; }

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredBackBufferWidth = 1280;
            IsMouseVisible = false;
            // Host code and screens reach the game through Game1.Instance; constructing a second
            // game replaces it.
            _instance = this;
            _input = InputManager.Instance;
            scaleMatrix = Matrix.CreateScale(1, 1, 1);
            _scaleVector = new Vector2(1, 1);
            InputManager.Instance.ScaleVector = _scaleVector;
            // A fixed step of 30 updates per second.
            TargetElapsedTime = TimeSpan.FromSeconds(1d / 30d);

            graphics.IsFullScreen = true;
        }

        private static Game1 _instance;

        public static Game1 Instance
        {
            get { return Game1._instance; }
        }

        protected override void Initialize()
        {
            base.Initialize();
        }


        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Constants.LoadContent(Content);
            _mainMenu.LoadContent(Content);
            _creditScreen.LoadContent(Content);
            SoundManager.Instance.LoadContent(Content);

            ParallaxBackground.Instance.AddLayer(Constants.BackgroungLayer1, 1.5f, 0);

            _gameScreeen.Initialize();

            // The game starts on the main menu, marked Active directly rather than through a
            // transition.
            _currentScreen = _mainMenu;
            _currentScreen.ScreenState = ScreenStates.Active;
        }

        protected override void UnloadContent()
        {
        }

        public bool BackButtonPressed { get; set; }

        protected override void Update(GameTime gameTime)
        {
            // Back only latches a flag that nothing in this class clears; it is checked before the
            // Ads test, so a press during an ad is still recorded.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                BackButtonPressed = true;
            }
            if (_screenStates == ScreensEnum.Ads)
                return;

            _input.Update();
            _currentScreen.Update(gameTime);

            // SuppressDraw skips the next Draw when the screen reports no change and no redraw is
            // forced; Draw clears ForceRedraw after each frame.
            if (!_currentScreen.NeedsRedraw && !ForceRedraw)
                SuppressDraw();

            base.Update(gameTime);
        }


        protected override void Draw(GameTime gameTime)
        {
            if (_screenStates == ScreensEnum.Ads)
                return;

            GraphicsDevice.Clear(Color.White);

            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, scaleMatrix);
            _currentScreen.Draw(spriteBatch);
            spriteBatch.End();

            base.Draw(gameTime);
            this.ForceRedraw = false;
        }

        /// <summary>
        /// For example, scales of 1.5 and 1.5 give a 1920x1080 back buffer and a matrix that
        /// stretches the 1280x720 layout to fill it; the int casts truncate fractional sizes.
        /// </summary>
        public void UpdateScale(float xScale, float yScale)
        {
            scaleMatrix = Matrix.CreateScale(xScale, yScale, 1);
            this._scaleVector = new Vector2(xScale, yScale);
            InputManager.Instance.ScaleVector = new Vector2(xScale, yScale);
            graphics.PreferredBackBufferHeight = (int)(720 * (yScale));
            graphics.PreferredBackBufferWidth = (int)(1280 * (xScale));
        }
        public static bool ShowAds { get; set; }

        public event EventHandler DisableAdsEvent;

        public event EventHandler<PageEventArgs> OpenPage;

        public void FireDisableAds()
        {
            if (DisableAdsEvent != null)
                DisableAdsEvent(null, null);
        }

        public void FireOpenPage(string url, bool email = false)
        {

            if (OpenPage != null)
                OpenPage(null, new PageEventArgs(url, email));
        }


        public event EventHandler ShowInterstatial;
        ScreensEnum _oldState;

        /// <summary>
        /// The game enters the Ads state only if the host subscribes; otherwise it keeps running.
        /// The current state is saved first so RestoreFromInterstatial can return to it.
        /// </summary>
        internal void FireShowInterstatial()
        {
            if (ShowInterstatial != null)
            {
                _oldState = _screenStates;
                this._screenStates = ScreensEnum.Ads;
                ShowInterstatial(this, null);
            }
        }

        /// <summary>
        /// Assigns _oldState whatever the current state is; OnResume calls it on every resume as
        /// well as after ads.
        /// </summary>
        internal void RestoreFromInterstatial()
        {
            this._screenStates = _oldState;
        }


        public event EventHandler RequestRating;

        public void FireRequestRating()
        {
            if (RequestRating != null)
                RequestRating(null, null);
        }

        public event EventHandler<ScoresEventArgs> ShowScores;
        public event EventHandler<ScoresEventArgs> UpdateScores;

        /// <summary>
        /// Unlike FireShowInterstatial, _oldState is saved even with no subscriber, but the Ads
        /// state is entered only when a handler exists. Score and level come from LevelManager.
        /// </summary>
        internal void DoShowScores()
        {
            _oldState = _screenStates;

            if (ShowScores != null)
            {
                this._screenStates = ScreensEnum.Ads;
                ShowScores(this, new ScoresEventArgs(LevelManager.Instance.TotalScore, LevelManager.Instance.CurrentLevelNo));
            }
        }

        internal void DoUpdateScores()
        {
            if (UpdateScores != null)
                UpdateScores(this, new ScoresEventArgs(LevelManager.Instance.TotalScore, LevelManager.Instance.CurrentLevelNo));
        }

        /// <summary>
        /// Only the four listed values choose a target; for any other value, _nextScreen keeps its
        /// earlier value.
        /// </summary>
        public void ChangeScreen(ScreensEnum screens)
        {
            _input.EndClick();
            this._screenStates = screens;

            if (_screenStates == ScreensEnum.GameScreen)
            {
                _nextScreen = _gameScreeen;
            }
            else if (_screenStates == ScreensEnum.LevelSelect)
            {
                _nextScreen = _levelScreen;
            }
            else if (_screenStates == ScreensEnum.MainMenu)
            {
                _nextScreen = _mainMenu;
            }
            else if (_screenStates == ScreensEnum.MenuCredits)
            {
                _nextScreen = _creditScreen;
            }

            // Subscribing before Deactivate means a transition that completes inside Deactivate
            // still reaches the handler.
            _currentScreen.TransitionFinished += (_currentScreen_TransitionFinished);
            _currentScreen.Deactivate();
            // _screenStates reads Transitioning from here on; the finish handler swaps screens but
            // leaves this value as it is.
            _screenStates = ScreensEnum.Transitioning;
            _nextScreen.Activate();
        }

        /// <summary>
        /// Swaps screens with no transition, and only the game and menu screens are forced Inactive
        /// first. PauseScreen maps to level select, and any unlisted value falls to the game screen
        /// through default.
        /// </summary>
        public void ImmediateChange(ScreensEnum screens)
        {
            _gameScreeen.ScreenState = ScreenStates.Inactive;
            _mainMenu.ScreenState = ScreenStates.Inactive;

            switch (screens)
            {
                case ScreensEnum.MainMenu:
                    _mainMenu.ScreenState = ScreenStates.Active;
                    _screenStates = ScreensEnum.MainMenu;
                    _currentScreen = _mainMenu;
                    break;
                case ScreensEnum.GameScreen:
                default:
                    _gameScreeen.ScreenState = ScreenStates.Active;
                    _screenStates = ScreensEnum.GameScreen;
                    _currentScreen = _gameScreeen;
                    break;
                case ScreensEnum.PauseScreen:
                case ScreensEnum.LevelSelect:
                    _levelScreen.ScreenState = ScreenStates.Active;
                    _screenStates = ScreensEnum.LevelSelect;
                    _currentScreen = _levelScreen;
                    break;
            }
        }

        /// <summary>
        /// Unsubscribing keeps one handler per ChangeScreen call, and clearing _nextScreen makes a
        /// repeated event a no-op.
        /// </summary>
        private void _currentScreen_TransitionFinished(object sender, ScreenTransitionedEventArgs e)
        {
            ((BaseScreen)sender).TransitionFinished -= (_currentScreen_TransitionFinished);

            if (_nextScreen != null)
            {
                _currentScreen = _nextScreen;
                _nextScreen = null;
            }
        }

        /// <summary>
        /// Called from the host's OnStop.
        /// </summary>
        internal void Save()
        {
            LevelManager.Instance.Save();
        }

    }
}
