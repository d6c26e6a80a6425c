/*
 * Lays out the level buttons as a scrollable grid of 31 cells, 7 per row, each cell 160 px wide
 * and 180 px tall, starting at (94, 116). Draw and Update share the same origin, cell size and
 * vertical slide offset, so any change to one must be made to the other. Dragging scrolls the
 * grid, and a click on a cell maps back to a level id that the level manager may accept.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using LodeRunner.Managers;
using Utilities.Managers;

namespace LodeRunner.Screens {
    public class LevelScreen : BaseScreen {
        private Rectangle _backButton = new Rectangle(21, 21, 210, 84);

        private static LevelScreen _instance = new LevelScreen();

        /// <summary>
        /// Vertical scroll of the grid in pixels, clamped to the range -300..0 in Update.
        /// </summary>
        private int _slideOffset;

        /// <summary>
        /// Drag collected across frames until it is long enough to scroll.
        /// </summary>
        private Vector2 _drag;

        public static LevelScreen Instance {
            get { return _instance; }
        }

        public override void Draw(SpriteBatch batch) {
            int offset = 94;
            int ypos = 116 + _slideOffset;
            for(int level = 0; level < 31;) {
                int passed = LevelManager.Instance.PassedLevels[level];

                // CurrentLevelNo is compared one-based against the zero-based index, so level 1
                // highlights the first cell.
                if(level == LevelManager.Instance.CurrentLevelNo - 1) {
                    batch.Draw(Constants.LevelSelect, new Vector2(offset, ypos), Color.White);
                } else if(passed > 0) {
                    batch.Draw(Constants.LevelPassed, new Vector2(offset, ypos), Color.White);
                    // The stored value of a passed level is printed on its cell.
                    batch.DrawString(Constants.levelsFont, passed.ToString(), new Vector2(offset + 30, ypos + 28), Color.White);
                } else {
                    batch.Draw(Constants.LevelDisabled, new Vector2(offset, ypos), Color.White);
                }
                
                // The index advances before the wrap test, so a row breaks after every seventh
                // cell; index 9, for example, lands at (414, 296 + slide).
                level++;

                offset += 160;
                if(level % 7 == 0) {
                    offset = 94;
                    ypos += 180;
                }
            }

            batch.Draw(Constants.BackButton, _backButton, Color.White);

            base.Draw(batch);
        }

        public override void Update(GameTime tm) {
            base.Update(tm);

            if(Game1.Instance.BackButtonPressed) {
                Game1.Instance.BackButtonPressed = false;
                Game1.Instance.ChangeScreen(ScreensEnum.MainMenu);
                return;
            }

            _drag += InputManager.Instance.GetDragVector();
            // Drags of 20 px or less keep adding up; once past that, only the vertical part
            // scrolls.
            if(_drag.Length() > 20) {
                _slideOffset += (int)_drag.Y;
                _drag = Vector2.Zero;
                InputManager.Instance.ResetDrag();
            }

            _slideOffset = MathHelper.Clamp(_slideOffset, -300, 0);

            if(InputManager.Instance.IsMouseLeftButtonClicked
                        && InputManager.Instance.MouseInBounds(new Vector2(94, 116), 1100, 600)) {
                Vector2 relativeMousePosition = InputManager.Instance.MouseRelativePosition(new Vector2( 94, 116 + _slideOffset));
                // Example: a click at (330, 200) relative to the scrolled grid gives row 1, column
                // 2 and id 9.
                int yClicked = (int)(relativeMousePosition.Y) / 180;
                int xClicked = (int)(relativeMousePosition.X) / 160;

                int id = (yClicked * 7) + xClicked;

                // The screen changes only if the level manager accepts the id.
                if(LevelManager.Instance.SelectLevel(id)) {
                    Game1.Instance.ChangeScreen(ScreensEnum.GameScreen);
                    return;
                }
            } else if(InputManager.Instance.IsMouseLeftButtonClicked
                        && InputManager.Instance.MouseInBounds(_backButton)) {
                Game1.Instance.ChangeScreen(ScreensEnum.MainMenu);
            }
        }
    }
}
