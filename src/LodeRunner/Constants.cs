/*
 * Holds shared static game assets and fixed layout values for a 1280 by 720 view. LoadContent must
 * run once the game's graphics device exists. It fills each texture and font field from the
 * content pipeline and creates a 1x1 white texture. That white texture is rebuilt on the next
 * ColorTexture read after ShouldReinitialize is set, so drawing can recover after the device drops
 * its textures. DrawPositions supplies tile size, offsets, and rectangles for HUD items and
 * on-screen buttons.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion
namespace LodeRunner
{
    public class Constants
    {
        /// <summary>
        /// Backing field for ColorTexture; LoadContent writes it directly, without going through
        /// the reinitialize check.
        /// </summary>
        private static Texture2D _colorTexture;
        public static Texture2D ColorTexture
        {
            // Each read first rebuilds the texture if ShouldReinitialize is set, so callers get a
            // freshly created texture after the flag was raised.
            get
            {
                CheckReinitialize();
                return _colorTexture;
            }
            set
            {
                _colorTexture = value;
            }
        }
        public static Texture2D MapTexture;
        public static Texture2D RunnerTexture;
        public static SpriteFont fontinstructions;
        public static SpriteFont levelsFont;
        public static SpriteFont scoreFont;
        public static SpriteFont scoreFontSmall;
        public static Texture2D ControlTexture;
        public static Texture2D ButtonsTexture;
        public static Texture2D Backgroung;
        public static Texture2D BackgroungLayer1;
        public static Texture2D LevelSelect;
        public static Texture2D LevelPassed;
        public static Texture2D LevelDisabled;  
        public static Texture2D BackButton;
        public static Texture2D Explotion;
        public static Texture2D Success;
        public static Texture2D PauseButton;
        public static Texture2D Fail;
        public static Texture2D GameOver; 

        /// <summary>
        /// Layout values in screen pixels. A tile's position is its column or row times the
        /// 60-pixel tile size plus the offset; for example, column 3 lands at x 180 when xOffset is
        /// 0.
        /// </summary>
        public static class DrawPositions
        {
            public static float xOffset = 0;
            public static float yOffset = 0;
            public static int XMinOffset = 400;
            public static int XMaxOffset = 900;
            public static int YMaxOFfset = 400;
            public static int TileWidth = 60;
            public static int TileHeight  = 60;
            /// <summary>
            /// Static initializers run in textual order, so MapPosition copies xOffset and yOffset
            /// as they are at type setup (both 0). Later changes to the offsets do not move it.
            /// </summary>
            public static Vector2 MapPosition = new Vector2(xOffset, yOffset);
            /// <summary>
            /// A viewport of 1280 by 720 anchored at MapPosition, built once from that position's
            /// values at type setup.
            /// </summary>
            public static Rectangle MapViewPort = new Rectangle((int)MapPosition.X, (int)MapPosition.Y, 1280, 720);
            public static Vector2 _timePosition = new Vector2(300, 0);
            public static Rectangle _snowFlakeRect = new Rectangle(1100, 0,40,40);
            public static Vector2 _livesPosition = new Vector2(600,0);
            public static Vector2 _levelsPosition = new Vector2(850,0);
            public static Rectangle _pausePosition = new Rectangle(1200,30,40,40);
            public static Vector2 _scorePosition = new Vector2(0,0);

            public static Rectangle ControlPostition = new Rectangle(20, 400, 330,330);
            public static Vector2 ButtonPosition = new Vector2(1000, 420);
            public static Rectangle BtnDigRectangle = new Rectangle(1000, 560, 140, 140);
            public static Rectangle BtnBombRectangle = new Rectangle(1140, 420, 140,140);
            public static Rectangle BtnSlideRectangle = new Rectangle(1140, 560, 140, 140);
            
        
        }

        /// <summary>
        /// Set this after the graphics device is lost; the next ColorTexture read rebuilds the
        /// white pixel and clears the flag.
        /// </summary>
        public static bool ShouldReinitialize { get; set; } // to allow textures to regenerate if device is lost
        static void CheckReinitialize()
        {
            if (ShouldReinitialize)
            {
                // Needs Game1.Instance to hold a working graphics device. A 1x1 white pixel takes
                // on whatever tint color it is drawn with.
                _colorTexture = new Texture2D(Game1.Instance.GraphicsDevice, 1, 1);
                _colorTexture.SetData<Color>(new Color[] { Color.White });
                ShouldReinitialize = false;
            }
        }

        /// <summary>
        /// Loads each texture and font by content path and creates the white pixel. Call this once
        /// the graphics device exists and before anything reads these fields.
        /// </summary>
        internal static void LoadContent(ContentManager contentManager)
        {
            MapTexture = contentManager.Load<Texture2D>("Textures\\penguin.tiles");
            RunnerTexture = contentManager.Load<Texture2D>("Textures\\penguin.strike");
            _colorTexture = new Texture2D(Game1.Instance.GraphicsDevice, 1, 1);
            _colorTexture.SetData<Color>(new Color[] { Color.White });
            fontinstructions = contentManager.Load<SpriteFont>("Fonts\\InstructionsFont");
            levelsFont = contentManager.Load<SpriteFont>("Fonts\\LevelsFont");
            scoreFont = contentManager.Load<SpriteFont>("Fonts\\ScoreFont");
            scoreFontSmall = contentManager.Load<SpriteFont>("Fonts\\ScoreFontSmall");
            ControlTexture = contentManager.Load<Texture2D>("Textures\\Control");
            ButtonsTexture = contentManager.Load<Texture2D>("Textures\\Buttons");
            Backgroung = contentManager.Load<Texture2D>("Textures\\bg");
            BackgroungLayer1 = contentManager.Load<Texture2D>("Textures\\bg.clouds");
            Success = contentManager.Load<Texture2D>("Textures\\menu.success");
            Fail = contentManager.Load<Texture2D>("Textures\\menu.fail");
            GameOver = contentManager.Load<Texture2D>("Textures\\menu.game.over");
            LevelDisabled = contentManager.Load<Texture2D>("Textures\\level");
            LevelPassed = contentManager.Load<Texture2D>("Textures\\level.complete");
            LevelSelect = contentManager.Load<Texture2D>("Textures\\level.current");
            BackButton = contentManager.Load<Texture2D>("Textures\\map.back");
            PauseButton = contentManager.Load<Texture2D>("Textures\\pause");
            Explotion = contentManager.Load<Texture2D>("Textures\\explotion");

        }
 
    }
}
