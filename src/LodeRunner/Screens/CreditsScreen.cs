/*
 * Shows a single credits image and, once fully faded in, turns the back button or clicks into a
 * return to the main menu or into opening a page. Its texture lives in a private content manager.
 * NeedsRedraw drops to false after the first frame drawn while Active and rises again when the
 * screen is left.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Utilities.Managers;

namespace LodeRunner.Screens {
    public class CreditsScreen : BaseScreen {
        /// <summary>
        /// Hit areas in screen coordinates, tested against the mouse position.
        /// </summary>
        Rectangle _backButton = new Rectangle( 35, 105, 200, 100);
        Rectangle _credits = new Rectangle( 950, 25, 216, 110);

        Texture2D MenuCredits;
        ContentManager _cm;

        bool _redraw = true;

        public override void Draw(SpriteBatch batch) {
            batch.Draw( MenuCredits, new Vector2( 0, 0), Color.White);

            base.Draw(batch);

            // Once a frame has been drawn with no veil, no further redraws are needed until input
            // leaves the screen.
            if(ScreenState == ScreenStates.Active) {
                _redraw = false;
            }
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);

            // Input is ignored while fading, so a click cannot start a second screen change in the
            // middle of a fade.
            if(ScreenState != ScreenStates.Active) {
                return;
            }

            if(Game1.Instance.BackButtonPressed) {
                // The flag is cleared here so the same press is not handled again by the next
                // screen.
                Game1.Instance.BackButtonPressed = false;
                Game1.Instance.ChangeScreen(ScreensEnum.MainMenu);
                _redraw = true;
            } else {
                if(InputManager.Instance.IsMouseLeftButtonClicked) {
                    if(InputManager.Instance.MouseInBounds(_backButton)) {
                        Game1.Instance.ChangeScreen(ScreensEnum.MainMenu);
                        _redraw = true;
                    } else if(InputManager.Instance.MouseInBounds(_credits)) {
                        Game1.Instance.FireOpenPage( "mailto:contact@studio.example", true);
                    }
                }
            }
        }

        public override bool NeedsRedraw {
            get { return _redraw; }
        }

        /// <summary>
        /// The texture is loaded through the private manager, which UnloadContent unloads.
        /// </summary>
        public override void LoadContent(ContentManager cm) {
            if(_cm == null ) {
                // Built only once, sharing the given manager's services and root directory, so
                // later loads reuse it and unloading it leaves other screens' assets loaded.
                _cm = new ContentManager( cm.ServiceProvider, cm.RootDirectory);
            }

            MenuCredits = _cm.Load<Texture2D>( "Textures\\menu.credits");

            base.LoadContent(_cm);
        }

        public override void UnloadContent(ContentManager cm) {
            // The passed manager is not used; only the private one is unloaded.
            if( _cm != null) {
                _cm.Unload();
            }
        }
    }
}
