/*
 * Drives the whole app through the shared App harness, with one test for each job a player can do.
 * Each test runs inside App.Run and reaches a screen with App.Menu, App.Play or App.PlayAlone. It
 * then feeds taps, pad touches or key presses and advances the game loop with App.Frames.
 * Assertions read and set private state by reflection through App.Field and App.Set on the Game1,
 * GameManager, LevelManager, PlayerManager, EnemyManager and MapManager singletons, so renaming
 * those fields breaks the tests. Taps use 1280 by 720 layout coordinates, and the display test
 * shows them scaled by 1.5. Side effects are checked as log lines captured by App.Output or as
 * request lines queued in App.Requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Android.App;
using FreezeRunner.Helpers;
using LodeRunner;
using LodeRunner.Helpers;
using LodeRunner.Managers;
using LodeRunner.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Utilities.Effects;
using Utilities.Managers;
using Utilities.MapHandling;
using Utilities.Sprites;
using Xunit;

namespace FreezeRunner.Tests
{
    /// <summary>
    /// One test for each job the app offers, through Activity1 and Game1 as the app joins them.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// The screen Game1 is running now, read from its private field by reflection, so every
        /// screen assertion depends on that field name.
        /// </summary>
        static BaseScreen Current
        {
            get { return App.Field<BaseScreen>(Game1.Instance, "_currentScreen"); }
        }

        /// <summary>
        /// Game1's private screen-state value; it is checked where the screen object alone would
        /// not show where control went, as after the game-over tap or the leaderboard visit.
        /// </summary>
        static ScreensEnum State
        {
            get { return App.Field<ScreensEnum>(Game1.Instance, "_screenStates"); }
        }

        /// <summary>
        /// Tile takes the row first, while positions are built as column * 60, row * 60; for
        /// example, Tile(14, 15) is the cell at pixel (900, 840).
        /// </summary>
        static TileClass Tile(int row, int col)
        {
            return MapManager.Instance.GetTile(row, col);
        }

        /// <summary>
        /// Lives left in GameManager; a level here starts with 3, so one death leaves 2.
        /// </summary>
        static int Lives
        {
            get { return App.Field<int>(GameManager.Instance, "_lives"); }
        }

        [Fact]
        public void StartShowsTheMainMenuAtTheDisplayScaledSizeWithMusic()
        {
            App.Run(() =>
            {
                // The 1920 by 1080 back buffer is the 1280 by 720 layout at the 1.5 scale that the
                // display test checks.
                Assert.IsType<MainMenuScreen>(App.StartScreen);
                Assert.Equal(1920, Game1.Instance.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(1080, Game1.Instance.GraphicsDevice.PresentationParameters.BackBufferHeight);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
            });
        }

        [Fact]
        public void PlayShowsInstructionsThenThePausedOverviewThenPlays()
        {
            App.Run(() =>
            {
                App.Menu();
                // Level 1 and the instructions state are forced, with their content loaded, so the
                // run does not depend on saved progress.
                LevelManager.Instance.CurrentLevelNo = 1;
                GameScreen.Instance.CurrentState = GameScreenEnum.instructions;
                InstructionsManager.Instance.LoadContent();
                // Tap on the menu's play button; 20 drawn frames let the screen transition end
                // before the screen and state are checked.
                App.Tap(640, 470);
                App.Frames(20, draw: true);
                Assert.Same(GameScreen.Instance, Current);
                Assert.Equal(GameScreenEnum.instructions, GameScreen.Instance.CurrentState);
                // The first tap on the instructions moves to the paused overview, and the second
                // tap, after one drawn frame, starts play.
                App.Tap(640, 300);
                Assert.Equal(GameScreenEnum.paused, GameScreen.Instance.CurrentState);
                App.Frames(1, draw: true);
                App.Tap(640, 300);
                Assert.Equal(GameScreenEnum.playing, GameScreen.Instance.CurrentState);
            });
        }

        [Fact]
        public void ThePadWalksThePlayerAndTheMapScrollsWithIt()
        {
            App.Run(() =>
            {
                // The hero is placed at column 2, row 14, which is pixel (120, 840).
                App.PlayAlone(2, 14);
                var start = PlayerManager.Instance.Position;
                // The offset is taken before moving, so the scroll can be measured as its change.
                var offset = Constants.DrawPositions.xOffset;
                // The point (300, 565) lies right of the pad centre, which the input rule test
                // shows is straight below (185, 450); 20 frames hold it for two thirds of a
                // second.
                App.Touch(TouchLocationState.Pressed, 300, 565);
                App.Frames(20, draw: true);
                App.Touch(TouchLocationState.Released, 300, 565);
                App.Frames(1);
                // The hero moved over 100 px right on the same row. The map position now equals
                // xOffset, which fell by over 100 px, so the map scrolled left as he walked right.
                Assert.True(PlayerManager.Instance.Position.X > start.X + 100);
                Assert.Equal(start.Y, PlayerManager.Instance.Position.Y);
                Assert.Equal(Constants.DrawPositions.xOffset, MapManager.Instance.Position.X);
                Assert.True(Constants.DrawPositions.xOffset < offset - 100);

                // A start point sets both offsets afresh, whatever the map was scrolled to before.
                PlayerManager.Instance.StartPosition = new Vector2(20 * 60, 4 * 60);
                // Both start points are in column 20 and give the same X of -300; only the row
                // changes Y, to 0 for row 4 and -440 for row 14.
                Assert.Equal(new Vector2(-300, 0), MapManager.Instance.Position);
                PlayerManager.Instance.StartPosition = new Vector2(20 * 60, 14 * 60);
                Assert.Equal(new Vector2(-300, -440), MapManager.Instance.Position);
            });
        }

        /// <summary>
        /// Back holds six frames for 0.2 s, so one frame is 1/30 s. Here 150 frames is 5 s and 190
        /// frames is about 6.3 s, which brackets the six-second refill.
        /// </summary>
        [Fact]
        public void DigBreaksTheBrickBesideTheFeetAndItRefillsAfterSixSeconds()
        {
            App.Run(() =>
            {
                // The hero stands at column 8, row 9. With _lastFacingLeft false, the dig button
                // at (1070, 630) breaks the brick one column right and one row down, Tile(10, 9).
                App.PlayAlone(8, 9);
                App.Set(PlayerManager.Instance, "_lastFacingLeft", false);
                App.Tap(1070, 630);
                // The brick empties at once and its first layer stops drawing; both come back
                // together when it refills.
                Assert.False(Tile(10, 9).Full);
                Assert.False(Tile(10, 9).Layers[0].ShouldDraw);
                App.Frames(150);
                Assert.False(Tile(10, 9).Full);
                App.Frames(40);
                Assert.True(Tile(10, 9).Full);
                Assert.True(Tile(10, 9).Layers[0].ShouldDraw);
            });
        }

        [Fact]
        public void BombFreezesAnEnemyThatWalksIntoItForThreeSeconds()
        {
            App.Run(() =>
            {
                // The bomb button puts a bomb on the hero's own tile, Tile(14, 15), and uses one
                // bomb, leaving 5.
                App.PlayAlone(15, 14);
                App.Tap(1210, 490);
                Assert.Equal(5, App.Field<int>(GameManager.Instance, "_bombs"));
                Assert.True(Tile(14, 15).HasBomb);
                // The hero moves to column 2, so a new-style enemy added at column 19 on the same
                // floor walks left through the bombed column 15.
                PlayerManager.Instance.StartPosition = new Vector2(2 * 60, 14 * 60);
                EnemyManager.Instance.Add(new Vector2(19 * 60, 14 * 60), false);
                var enemy = App.Field<List<BaseEnemy>>(EnemyManager.Instance, "_enemies")[0];
                // Frames are stepped one at a time, for at most 60 (2 s), until _frozen turns on,
                // so the timing below counts from the moment of freezing.
                for (int i = 0; i < 60 && !App.Field<bool>(enemy, "_frozen"); i++)
                    App.Frames(1);
                // The bomb is used up when it freezes the enemy.
                Assert.False(Tile(14, 15).HasBomb);
                var frozenAt = enemy.Position;
                // After 85 frames (about 2.8 s) the enemy is still frozen in place; 8 more frames
                // (about 3.1 s in all) free it, and within 10 further frames it has moved on left.
                App.Frames(85);
                Assert.True(App.Field<bool>(enemy, "_frozen"));
                Assert.Equal(frozenAt, enemy.Position);
                App.Frames(8);
                Assert.False(App.Field<bool>(enemy, "_frozen"));
                App.Frames(10);
                Assert.True(enemy.Position.X < frozenAt.X);
            });
        }

        [Fact]
        public void SlideRunsUntilAWallAndTappingAgainStopsIt()
        {
            App.Run(() =>
            {
                // The slide button at (1210, 630) is pressed while the hero faces right from
                // column 20. Within 50 frames he reaches column 27 (x 1620), where the wall stops
                // him and clears _sliding.
                App.PlayAlone(20, 14);
                App.Set(PlayerManager.Instance, "_lastFacingLeft", false);
                App.Tap(1210, 630);
                App.Frames(50);
                Assert.Equal(27 * 60, PlayerManager.Instance.Position.X);
                Assert.False(App.Field<bool>(PlayerManager.Instance, "_sliding"));

                // The second run starts from column 2. After 3 frames the slide has carried him
                // over 25 px, and a further tap must stop him dead.
                PlayerManager.Instance.StartPosition = new Vector2(2 * 60, 14 * 60);
                App.Tap(1210, 630);
                App.Frames(3);
                var x = PlayerManager.Instance.Position.X;
                Assert.True(x > 2 * 60 + 25);
                App.Tap(1210, 630);
                // The position is read after the stopping tap, so any movement in the next 3
                // frames would fail the equality.
                x = PlayerManager.Instance.Position.X;
                App.Frames(3);
                Assert.Equal(x, PlayerManager.Instance.Position.X);
            });
        }
    
        [Fact]
        public void ChestsScoreAHundredFlyAwayAndTheLastRevealsTheExit()
        {
            App.Run(() =>
            {
                App.Play(1);
                // EnemyManager is reset so the level's enemies take no part in the chest run.
                EnemyManager.Instance.Reset();
                var effects = App.Field<List<BaseTimeEffect>>(GameManager.Instance, "_effects");
                // Setting StartPosition moves the hero onto the chest at Tile(14, 11); one frame
                // lets the game collect it.
                PlayerManager.Instance.StartPosition = new Vector2(11 * 60, 14 * 60);
                App.Frames(1);
                Assert.False(Tile(14, 11).HasChest);
                Assert.Equal(100, App.Field<int>(GameManager.Instance, "_levelScore"));
                Assert.Contains(effects, e => e is FishCollectEffect);
                // After the second chest, at column 18 on row 9, the exit at Tile(0, 27) is still
                // hidden.
                PlayerManager.Instance.StartPosition = new Vector2(18 * 60, 9 * 60);
                App.Frames(1);
                Assert.False(Tile(0, 27).Layers[0].ShouldDraw);
                // The third chest brings the level score to 3 × 100 = 300. It shows the exit,
                // turns Tile(4, 27) into stairs and lists five exit tiles.
                PlayerManager.Instance.StartPosition = new Vector2(26 * 60, 4 * 60);
                App.Frames(1);
                Assert.Equal(300, App.Field<int>(GameManager.Instance, "_levelScore"));
                Assert.True(Tile(0, 27).Layers[0].ShouldDraw);
                Assert.Equal(TileTypes.stairs, Tile(4, 27).TileType);
                Assert.Equal(5, App.Field<List<TileClass>>(MapManager.Instance, "_exitTiles").Count);
            });
        }

        [Fact]
        public void BothEnemyKindsChaseThePlayerAndTouchingOneKills()
        {
            App.Run(() =>
            {
                App.PlayAlone(2, 14);
                // An old-style enemy at column 14 and a new-style one at column 20 both start
                // right of the hero at column 2.
                EnemyManager.Instance.Add(new Vector2(14 * 60, 14 * 60), true);
                EnemyManager.Instance.Add(new Vector2(20 * 60, 14 * 60), false);
                var enemies = App.Field<List<BaseEnemy>>(EnemyManager.Instance, "_enemies");
                App.Frames(10);
                Assert.IsType<OldStyleEnemy>(enemies[0]);
                // After 10 frames each enemy has gone more than 30 px left, toward the hero.
                Assert.True(enemies[0].Position.X < 14 * 60 - 30);
                Assert.True(enemies[1].Position.X < 20 * 60 - 30);
                // Another 150 frames (5 s) let an enemy reach the hero; the touch kills him and
                // costs a life, taking lives from 3 to 2.
                App.Frames(150);
                Assert.Equal(GameScreenEnum.dead, GameScreen.Instance.CurrentState);
                Assert.Equal(2, Lives);
            });
        }

        [Fact]
        public void DeathGreysTheSceneUnderTheFailScreenAndATapReloadsPaused()
        {
            App.Run(() =>
            {
                App.Play(1);
                EnemyManager.Instance.Reset();
                // Half a second left on the level clock runs out within one drawn frame, and that
                // counts as a death.
                App.Set(GameManager.Instance, "_currentLevelTime", TimeSpan.FromMilliseconds(500));
                App.Frames(1, draw: true);
                Assert.Equal(GameScreenEnum.dead, GameScreen.Instance.CurrentState);
                Assert.Equal(2, Lives);
                // One back-buffer pixel, at unscaled (1050, 180), must have equal red, green and
                // blue, because the scene behind the fail screen is drawn in grey.
                var sky = new Color[1];
                Game1.Instance.GraphicsDevice.GetBackBufferData(new Rectangle(1050, 180, 1, 1), sky, 0, 1);
                Assert.Equal(sky[0].R, sky[0].G);
                Assert.Equal(sky[0].G, sky[0].B);
                // Two taps on the fail screen must register only one TransitionFinished handler,
                // which is read through BaseScreen's private field. A second handler would run
                // again on the same transition.
                App.Tap(640, 300);
                App.Tap(640, 300);
                var finished = (Delegate)typeof(BaseScreen).GetField("TransitionFinished", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameScreen.Instance);
                Assert.Single(finished.GetInvocationList());
                // After the 20-frame transition the level is back and paused, with its clock reset
                // to five minutes.
                App.Frames(20);
                Assert.Equal(GameScreenEnum.paused, GameScreen.Instance.CurrentState);
                Assert.Equal(TimeSpan.FromMinutes(5), App.Field<TimeSpan>(GameManager.Instance, "_currentLevelTime"));

                // Back in play, a hero put at y 850, below the top of row 14 at 840, dies again
                // and is left with one life.
                GameScreen.Instance.CurrentState = GameScreenEnum.playing;
                PlayerManager.Instance.Position = new Vector2(2 * 60, 850);
                App.Frames(1);
                Assert.Equal(GameScreenEnum.dead, GameScreen.Instance.CurrentState);
                Assert.Equal(1, Lives);
            });
        }

        [Fact]
        public void GameOverTapReloadsWithThreeLivesAfterAnInterstitial()
        {
            App.Run(() =>
            {
                App.Play(1);
                // With one life left, HeroDied goes straight to the lost state instead of dead.
                App.Set(GameManager.Instance, "_lives", 1);
                GameManager.Instance.HeroDied();
                Assert.Equal(GameScreenEnum.lost, GameScreen.Instance.CurrentState);
                App.Frames(1, draw: true);
                // The game-over tap logs an interstitial ad and then reloads the level, paused,
                // with lives back at 3.
                var log = App.Output(() => App.Tap(640, 300));
                Assert.Contains("[ads] interstitial", log);
                Assert.Equal(GameScreenEnum.paused, GameScreen.Instance.CurrentState);
                Assert.Equal(ScreensEnum.GameScreen, State);
                Assert.Equal(3, Lives);
            });
        }

        [Fact]
        public void ClimbingOutShowsTheScoresAndATapStoresThemAndLoadsTheNextLevel()
        {
            App.Run(() =>
            {
                App.Play(1);
                EnemyManager.Instance.Reset();
                // Level 1's stored score is zeroed so that the tap's store is visible. The score
                // screen is forced into state 1 at scale 10, the same start the score-screen rule
                // test uses.
                LevelManager.Instance.PassedLevels[0] = 0;
                App.Set(ScoreManager.Instance, "_state", 1);
                App.Set(ScoreManager.Instance, "_tempScale", 10f);
                // A hero at y -40, above the top of the map in column 25, has climbed out, and
                // that wins the level.
                PlayerManager.Instance.Position = new Vector2(25 * 60, -40);
                App.Frames(1);
                Assert.Equal(GameScreenEnum.won, GameScreen.Instance.CurrentState);
                // The score figures take between 60 and 100 drawn frames to reach state 5, where a
                // tap is taken.
                App.Frames(60, draw: true);
                Assert.True(App.Field<int>(ScoreManager.Instance, "_state") < 5);
                App.Frames(40, draw: true);
                Assert.Equal(5, App.Field<int>(ScoreManager.Instance, "_state"));
                // App.Requests is drained first, so the request taken later is the one this tap
                // causes.
                while (App.Requests.TryTake(out _)) { }
                var log = App.Output(() => App.Tap(640, 300));
                // The stored score is the level score plus the time bonus plus the lives bonus.
                Assert.Equal(ScoreManager.Instance.Level + ScoreManager.Instance.TimeBonus + ScoreManager.Instance.LifesBonus, LevelManager.Instance.PassedLevels[0]);
                Assert.Equal(2, LevelManager.Instance.CurrentLevelNo);
                Assert.Equal(GameScreenEnum.instructions, GameScreen.Instance.CurrentState);
                Assert.Contains("[ads] interstitial", log);
                // The upload may arrive later than the tap, so TryTake waits up to 10 s for it.
                Assert.True(App.Requests.TryTake(out var request, 10000));
                Assert.Contains("level=2", request);
            });
        }

        [Fact]
        public void LevelSelectPlaysPassedLevelsScrollsAndGoesBack()
        {
            App.Run(() =>
            {
                App.Menu();
                // Levels 1 to 9 get scores 500 to 508 and level 10 is current, so nine buttons
                // show three-digit scores.
                for (int i = 0; i < 9; i++)
                    LevelManager.Instance.PassedLevels[i] = 500 + i;
                LevelManager.Instance.CurrentLevelNo = 10;
                // Tap on the level-select button of the menu.
                App.Tap(629, 653);
                App.Frames(20, draw: true);
                var levels = Assert.IsType<LevelScreen>(Current);
                // One drawn frame is rendered into a 1920 by 1080 pixel array, indexed row * 1920
                // + column.
                var pixels = App.Render(1920, 1080, () => App.Frames(1, draw: true));
                for (int i = 0; i < 9; i++)
                {
                    string text = (500 + i).ToString();
                    for (int digit = 0; digit < 3; digit++)
                    {
                        // Each digit's box is worked out in layout units and then scaled. Buttons
                        // are 160 px apart in rows of seven and rows are 180 px apart; text starts
                        // 30 px and 28 px into a button, and each digit is shifted by the width of
                        // the digits before it. For score 508 (i = 8) at digit 0, that gives x
                        // 284, y 324, or (426, 486) at scale 1.5.
                        int x = 94 + i % 7 * 160 + 30 + (int)Constants.levelsFont.MeasureString(text.Substring(0, digit)).X;
                        int y = 116 + i / 7 * 180 + 28;
                        var glyph = new Rectangle((int)(x * App.Scale), (int)(y * App.Scale), (int)(Constants.levelsFont.MeasureString(text.Substring(digit, 1)).X * App.Scale), (int)(Constants.levelsFont.LineSpacing * App.Scale));
                        // Each digit box must hold at least one white pixel.
                        Assert.Contains(Enumerable.Range(glyph.Top, glyph.Height).SelectMany(row => Enumerable.Range(glyph.Left, glyph.Width).Select(col => pixels[row * 1920 + col])), color => color == Color.White);
                    }
                }
                // Tap on the fifth button of the second row, index 11 or level 12, which has no
                // score, so the screen does not change.
                App.Tap(94 + 4 * 160 + 70, 196 + 180);
                Assert.Same(levels, Current);
                // A 90 px upward drag is put straight into the gesture list and moves the list
                // offset to -90.
                InputManager.Instance._gestures = new List<GestureSample> { new GestureSample(GestureType.VerticalDrag, TimeSpan.Zero, new Vector2(600, 600), Vector2.Zero, new Vector2(0, -90), Vector2.Zero) };
                levels.Update(App.Frame);
                Assert.Equal(-90, App.Field<int>(levels, "_slideOffset"));
                // A slow drag, 15 px a frame, adds up.
                for (int i = 0; i < 2; i++)
                {
                    InputManager.Instance._gestures = new List<GestureSample> { new GestureSample(GestureType.VerticalDrag, TimeSpan.Zero, new Vector2(600, 600), Vector2.Zero, new Vector2(0, -15), Vector2.Zero) };
                    levels.Update(App.Frame);
                }
                Assert.Equal(-120, App.Field<int>(levels, "_slideOffset"));
                // The offset is reset so the tap at (164, 196) hits the first button, level 1.
                App.Set(levels, "_slideOffset", 0);
                App.Tap(164, 196);
                Assert.Equal(1, LevelManager.Instance.CurrentLevelNo);
                App.Frames(20);
                Assert.Same(GameScreen.Instance, Current);

                // The level screen is reopened directly through ChangeScreen; its back button at
                // (126, 63) returns to the menu.
                Game1.Instance.ChangeScreen(ScreensEnum.LevelSelect);
                App.Frames(20);
                App.Tap(126, 63);
                App.Frames(20);
                Assert.IsType<MainMenuScreen>(Current);
            });
        }

        [Fact]
        public void CreditsContactOpensAnEmailAndBackReturnsToTheMenu()
        {
            App.Run(() =>
            {
                App.Menu();
                // Credits button; on the credits screen, the contact button at (1058, 80) logs an
                // email send intent, and (135, 155) is the back button.
                App.Tap(630, 60);
                App.Frames(20, draw: true);
                Assert.IsType<CreditsScreen>(Current);
                var log = App.Output(() => App.Tap(1058, 80));
                Assert.Contains("android.intent.action.SEND", log);
                Assert.Contains("type=message/rfc822", log);
                App.Tap(135, 155);
                App.Frames(20);
                Assert.IsType<MainMenuScreen>(Current);
            });
        }

        [Fact]
        public void MoreGamesOpensTheStorePage()
        {
            App.Run(() =>
            {
                App.Menu();
                // The more-games button at (122, 615) logs a view intent for the store's developer
                // page.
                var log = App.Output(() => App.Tap(122, 615));
                Assert.Contains("action=android.intent.action.VIEW data=https://play.google.com/store/apps/developer", log);
            });
        }

        [Fact]
        public void LeaderboardShowsTheScoresPageAndStoresATypedName()
        {
            App.Run(() =>
            {
                App.Menu();
                LevelManager.Instance.UserChanged = false;
                var id = new Android.Telephony.TelephonyManager().DeviceId;
                // Requests from earlier steps are drained, so the one taken below is the name
                // upload.
                while (App.Requests.TryTake(out _)) { }
                // The user's touches and typing on ScoreActivity's views, at the console.
                Console.SetIn(new StringReader("touch txtScores\ntype txtuser Ann\ntouch tap\nback\n"));
                // Leaderboard button at (640, 575). The scripted console input runs while the
                // score activity is open, and control comes back in the main menu state.
                var log = App.Output(() => App.Tap(640, 575));
                // The page is loaded with the total score and with the device id from
                // TelephonyManager.
                Assert.Contains("WebView loads https://scores.example/scores?score=" + LevelManager.Instance.TotalScore + "&user=" + id, log);
                Assert.Equal("Ann", LevelManager.Instance.UserName);
                Assert.Contains("WebView reloads", log);
                // Storing the typed name also queues a request that carries it.
                Assert.True(App.Requests.TryTake(out var request, 10000));
                Assert.Contains("username=Ann", request);
                Assert.Equal(ScreensEnum.MainMenu, State);
            });
        }

        [Fact]
        public void ScoresAreUploadedWithDeviceLevelUserAndScore()
        {
            App.Run(() =>
            {
                LevelManager.Instance.UserChanged = false;
                // Only level 1 has a score, 700, and level 4 is loaded as current, so the upload
                // reads this progress.
                Array.Clear(LevelManager.Instance.PassedLevels);
                LevelManager.Instance.PassedLevels[0] = 700;
                LevelManager.Instance.CurrentLevelNo = 4;
                LevelManager.Instance.LoadLevel();
                while (App.Requests.TryTake(out _)) { }
                Game1.Instance.DoUpdateScores();
                Assert.True(App.Requests.TryTake(out var request, 10000));
                var id = new Android.Telephony.TelephonyManager().DeviceId;
                // The whole request line is compared: host and port, device id, level 4, the
                // system user name and the score 700.
                Assert.Equal("scores.example:443 GET /updatescores?id=" + id + "&level=4&username=" + Environment.UserName + "&score=700 HTTP/1.1", request);
            });
        }

        [Fact]
        public void StoppingSavesProgressAndTheNextStartResumesIt()
        {
            App.Run(() =>
            {
                LevelManager.Instance.CurrentLevelNo = 6;
                LevelManager.Instance.PassedLevels[4] = 900;
                LevelManager.Instance.UserName = "Bo";
                LevelManager.Instance.Shown = true;
                // OnStop of the current activity is called by reflection to save the progress
                // changed above, and Init reloads it; each field must come back as it was set.
                App.Call(ActivityHost.Current, "OnStop");
                LevelManager.Instance.Init();
                Assert.Equal(6, LevelManager.Instance.CurrentLevelNo);
                Assert.Equal(900, LevelManager.Instance.PassedLevels[4]);
                Assert.Equal("Bo", LevelManager.Instance.UserName);
                Assert.True(LevelManager.Instance.Shown);
            });
        }

        /// <summary>The device's Back key: Escape held in the game window for 0.2 s.</summary>
        static void Back()
        {
            // The keyboard's private key list is edited directly, and holding Escape for 6 frames
            // lets the game read it as the Back key.
            var keys = App.Field<List<Keys>>(typeof(Keyboard), "_keys");
            keys.Add(Keys.Escape);
            App.Frames(6);
            keys.Remove(Keys.Escape);
        }

        [Fact]
        public void PauseAndBackLeaveForTheMenuAndBackOnTheMenuSavesAndExits()
        {
            App.Run(() =>
            {
                App.Play(1);
                // The pause button at (1220, 50) returns to the menu, and so does Back during
                // play.
                App.Tap(1220, 50);
                App.Frames(20);
                Assert.IsType<MainMenuScreen>(Current);
                App.Play(1);
                Back();
                App.Frames(20);
                Assert.IsType<MainMenuScreen>(Current);
                // From the credits and from level select, Back returns to the menu each time.
                foreach (var (x, y) in new[] { (630, 60), (629, 653) })
                {
                    App.Tap(x, y);
                    App.Frames(20);
                    Assert.IsNotType<MainMenuScreen>(Current);
                    Back();
                    App.Frames(20);
                    Assert.IsType<MainMenuScreen>(Current);
                }
                // The save file is deleted first, so Back on the menu must write it again.
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.FileExists("LevelsInfo.xml"))
                        store.DeleteFile("LevelsInfo.xml");
                    Back();
                    Assert.True(store.FileExists("LevelsInfo.xml"));
                }
            });
        }

        [Fact]
        public void ReachingLevelTenAsksOnceForARating()
        {
            App.Run(() =>
            {
                // With Shown false, the first load of level 10 logs the rating prompt and the
                // second load does not repeat it.
                LevelManager.Instance.Shown = false;
                LevelManager.Instance.CurrentLevelNo = 10;
                Assert.Contains("[rating] store prompt", App.Output(LevelManager.Instance.LoadLevel));
                Assert.DoesNotContain("[rating] store prompt", App.Output(LevelManager.Instance.LoadLevel));
            });
        }

        [Fact]
        public void ADisplayOfAnotherSizeScalesDrawingAndTouch()
        {
            App.Run(() =>
            {
                // The harness display scales the layout by 1.5 in both the scale vector and the
                // draw matrix.
                Assert.Equal(new Vector2(1.5f, 1.5f), Game1.Instance._scaleVector);
                Assert.Equal(1.5f, Game1.Instance.scaleMatrix.M11);
                // A raw tap at (1830, 75), which is (1220, 50) × 1.5, hits the pause button, and
                // the unscaled raw point misses; bounds are compared at display scale.
                InputManager.Instance._gestures = new List<GestureSample> { new GestureSample(GestureType.Tap, TimeSpan.Zero, new Vector2(1830, 75), Vector2.Zero, Vector2.Zero, Vector2.Zero) };
                Assert.True(InputManager.Instance.MouseInBounds(Constants.DrawPositions._pausePosition));
                InputManager.Instance._gestures = new List<GestureSample> { new GestureSample(GestureType.Tap, TimeSpan.Zero, new Vector2(1220, 50), Vector2.Zero, Vector2.Zero, Vector2.Zero) };
                Assert.False(InputManager.Instance.MouseInBounds(Constants.DrawPositions._pausePosition));
            });
        }

        /// <summary>
        /// Button grid over a 200 by 100 area at (100, 100), used to record which buttons report a
        /// press.
        /// </summary>
        class Grid : SimpleButtonManager
        {
            public readonly List<SimpleButton> Pressed = new List<SimpleButton>();

            public Grid()
            {
                Initialize(2, 2, 4, 50, 100);
                Position = new Vector2(100, 100);
                Width = 200;
                Height = 100;
            }

            /// <summary>
            /// It records instead of acting, so the test can see which taps reached a button.
            /// </summary>
            protected override void ButtonPressed(SimpleButton btn)
            {
                Pressed.Add(btn);
            }
        }

        [Fact]
        public void LibraryPartsMapTapsAnimateSpritesAndCountFrames()
        {
            App.Run(() =>
            {
                var grid = new Grid();
                var enabled = new SimpleButton();
                var disabled = new SimpleButton() { Enabled = false };
                grid.AddButton(enabled, 1, 1);
                grid.AddButton(disabled, 0, 0);
                // The taps at (250, 175) and (150, 125) are scaled to display pixels. They fall in
                // the grid's lower-right and upper-left quarters, where the enabled and the
                // disabled button sit; only the enabled one may be recorded.
                foreach (var point in new[] { new Vector2(250, 175), new Vector2(150, 125) })
                {
                    InputManager.Instance._gestures = new List<GestureSample> { new GestureSample(GestureType.Tap, TimeSpan.Zero, point * App.Scale, Vector2.Zero, Vector2.Zero, Vector2.Zero) };
                    grid.Update(App.Frame);
                }
                Assert.Equal(new[] { enabled }, grid.Pressed);

                // Six updates finish the scale from 1 to 2, and four finish the slide; a count of
                // 2 shows that each effect raised EffectFinished once.
                var sprite = new Sprite(Vector2.Zero, Constants.MapTexture, new Rectangle(0, 0, 60, 60), Vector2.Zero);
                int finished = 0;
                var scale = new ScaleEffect(1, 2, 100) { Sprite = sprite };
                scale.EffectFinished += (sender, e) => finished++;
                scale.Start();
                for (int i = 0; i < 6; i++)
                    scale.Update(App.Frame);
                Assert.Equal(2, sprite.Scale);
                var slide = new SlideEffect(0, -120, 100) { Sprite = sprite };
                slide.EffectFinished += (sender, e) => finished++;
                slide.Start();
                for (int i = 0; i < 4; i++)
                    slide.Update(App.Frame);
                Assert.Equal(120, sprite.Source.X);
                Assert.Equal(2, finished);
                // Setting Center puts Location half the 60 px source up and left, at (270, 170);
                // the scale of 2 does not enter into it.
                sprite.Center = new Vector2(300, 200);
                Assert.Equal(new Vector2(270, 170), sprite.Location);
                Assert.Equal(new Vector2(300, 200), sprite.Center);

                // A map scrolled 100 px left of a 600 px view draws its grid inside the view.
                var batch = new SpriteBatch(Game1.Instance.GraphicsDevice);
                var map = new TileMapManager { Grid = new Texture2D(Game1.Instance.GraphicsDevice, 1000, 400) };
                map.Grid.SetData(Enumerable.Repeat(Color.Magenta, 1000 * 400).ToArray());
                map.Textures.Add(Constants.MapTexture);
                map.Load("Level1.tmx");
                map.Position = new Vector2(-100, 0);
                map.ViewPort = new Rectangle(0, 0, 600, 300);
                map.OperationType = TileMapOperaton.ViewPort;
                // The target is 800 px wide, wider than the 600 px viewport. Magenta at x 590 is
                // grid inside the view, and none at x 690 shows that drawing stops at the viewport
                // edge.
                var pixels = App.Render(800, 300, () =>
                {
                    batch.Begin();
                    map.Draw(batch);
                    batch.End();
                });
                Assert.Equal(Color.Magenta, pixels[10 * 800 + 590]);
                Assert.NotEqual(Color.Magenta, pixels[10 * 800 + 690]);

                var fps = new FPSCounterComponent(Constants.scoreFontSmall);
                // 31 updates with draws, about one second of frames, give a counted rate of 30.
                for (int i = 0; i < 31; i++)
                {
                    fps.Update(App.Frame);
                    batch.Begin();
                    fps.Draw(batch);
                    batch.End();
                }
                Assert.Equal(30, App.Field<int>(fps, "frameRate"));
            });
        }
    }
}
