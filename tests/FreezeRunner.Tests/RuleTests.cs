/*
 * Checks one rule at a time beneath the jobs, using the same App harness. Each test sets up a
 * level or a singleton's private fields, runs a few frames or calls a method directly, then
 * asserts on tiles, positions, directions and private counters. Positions use the 60 px grid as
 * column * 60, row * 60, while Tile takes row then column. Enemy paths are read by calling the
 * private FindBestPath through reflection instead of running frames, so each direction is the
 * enemy's first choice from a fixed cell.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using LodeRunner;
using LodeRunner.Helpers;
using LodeRunner.Managers;
using LodeRunner.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Utilities.Managers;
using Utilities.MapHandling;
using Xunit;

namespace FreezeRunner.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on, a group to each part.
    /// </summary>
    public class RuleTests
    {
        static TileClass Tile(int row, int col)
        {
            return MapManager.Instance.GetTile(row, col);
        }

        /// <summary>
        /// Adds an enemy at a grid cell and returns the last one in the manager's private list.
        /// InJump is cleared so each test starts with an enemy out of a jump; the hole test sets it
        /// back for a falling one.
        /// </summary>
        static BaseEnemy AddEnemy(int col, int row, bool oldStyle)
        {
            EnemyManager.Instance.Add(new Vector2(col * 60, row * 60), oldStyle);
            var enemies = App.Field<List<BaseEnemy>>(EnemyManager.Instance, "_enemies");
            var enemy = enemies[enemies.Count - 1];
            enemy.InJump = false;
            return enemy;
        }

        /// <summary>
        /// One step of the enemy's private path search, called by reflection, returning the
        /// direction it picked.
        /// </summary>
        static Directions PathOf(BaseEnemy enemy)
        {
            App.Call(enemy, "FindBestPath");
            return App.Field<Directions>(enemy, "_currentDirection");
        }

        /// <summary>Holds the control pad at the layout point for this many frames.</summary>
        static void Hold(float x, float y, int frames)
        {
            App.Touch(TouchLocationState.Pressed, x, y);
            App.Frames(frames);
            App.Touch(TouchLocationState.Released, x, y);
            // One more frame after the release lets the game see the finger lifted before the
            // caller checks.
            App.Frames(1);
        }

        [Fact]
        public void LevelManagerKeepsTheBestScoreCountsOtherLevelsAndSelectsOnlyPassedOnes()
        {
            App.Run(() =>
            {
                var levels = LevelManager.Instance;
                Array.Clear(levels.PassedLevels);
                levels.CurrentLevelNo = 2;
                // UpdateScore keeps the higher score for the current level, so 300 survives a
                // later 200.
                levels.UpdateScore(300);
                levels.UpdateScore(200);
                Assert.Equal(300, levels.PassedLevels[1]);
                // SelectLevel takes a zero-based index and works only on a level with a stored
                // score. Index 2 has none, so level 2 stays current; index 0, with 100, makes
                // level 1 current.
                Assert.False(levels.SelectLevel(2));
                Assert.Equal(2, levels.CurrentLevelNo);
                levels.PassedLevels[0] = 100;
                Assert.True(levels.SelectLevel(0));
                Assert.Equal(1, levels.CurrentLevelNo);
                // TotalScore leaves out the current level: 100 + 300, less level 1's 100, is 300.
                Assert.Equal(300, levels.TotalScore);
            });
        }

        [Fact]
        public void GameManagerKeepsCollectedChestsUntilTheLastLifeIsLost()
        {
            App.Run(() =>
            {
                // The hero starts on the chest at Tile(14, 11), and one frame collects it.
                App.PlayAlone(11, 14);
                Array.Clear(LevelManager.Instance.PassedLevels);
                App.Frames(1);
                // After a death, the collected chest stays gone on reload, leaving 2 of 3. Losing
                // the last two lives gives the lost state, resets lives to 3 and stores the
                // level's 100 points; the next reload brings all three chests back.
                GameManager.Instance.HeroDied();
                Assert.Equal(GameScreenEnum.dead, GameScreen.Instance.CurrentState);
                LevelManager.Instance.LoadLevel();
                Assert.False(Tile(14, 11).HasChest);
                Assert.Equal(2, App.Field<int>(GameManager.Instance, "_chestNum"));
                GameManager.Instance.HeroDied();
                GameManager.Instance.HeroDied();
                Assert.Equal(GameScreenEnum.lost, GameScreen.Instance.CurrentState);
                Assert.Equal(3, App.Field<int>(GameManager.Instance, "_lives"));
                Assert.Equal(100, LevelManager.Instance.PassedLevels[0]);
                LevelManager.Instance.LoadLevel();
                Assert.True(Tile(14, 11).HasChest);
                Assert.Equal(3, App.Field<int>(GameManager.Instance, "_chestNum"));
            });
        }

        [Fact]
        public void GameManagerPutsOneBombOnATileUntilTheBombsRunOutOrExpire()
        {
            App.Run(() =>
            {
                App.PlayAlone(2, 14);
                GameManager.Instance.BombTile(Tile(14, 10));
                // A second bomb on the same tile is refused, so only one bomb is spent, leaving 5.
                GameManager.Instance.BombTile(Tile(14, 10));
                Assert.Equal(5, App.Field<int>(GameManager.Instance, "_bombs"));
                // Columns 11 to 15 take the last five bombs; column 16 gets none once the count is
                // 0.
                for (int col = 11; col < 17; col++)
                    GameManager.Instance.BombTile(Tile(14, col));
                Assert.Equal(0, App.Field<int>(GameManager.Instance, "_bombs"));
                Assert.False(Tile(14, 16).HasBomb);
                // A bomb lasts between 120 and 122 frames, about 4 s, and then leaves its tile.
                App.Frames(120);
                Assert.True(Tile(14, 10).HasBomb);
                App.Frames(2);
                Assert.False(Tile(14, 10).HasBomb);
            });
        }

        [Fact]
        public void GameManagerShowsTheExitAtOnceInALevelWithoutChests()
        {
            App.Run(() =>
            {
                App.PlayAlone(2, 14);
                // With no chests left to collect, StartLevel opens the exit at once and turns
                // Tile(0, 27) into stairs.
                App.Set(GameManager.Instance, "_chestNum", 0);
                GameManager.Instance.StartLevel();
                Assert.Equal(TileTypes.stairs, Tile(0, 27).TileType);
            });
        }

        [Fact]
        public void CharactersStopAtWallsAndSnapToTheColumn()
        {
            App.Run(() =>
            {
                App.PlayAlone(6, 14);
                // A solid tile at column 9 stops the hero, walking right from column 6, at column
                // 8 (x 480), flush against it.
                Tile(14, 9).Walkable = false;
                Tile(14, 9).Full = true;
                Hold(300, 565, 30);
                Assert.Equal(8 * 60, PlayerManager.Instance.Position.X);
                // Starting 20 px into column 0, walking left stops at x 0, on the column.
                PlayerManager.Instance.StartPosition = new Vector2(20, 14 * 60);
                Hold(70, 565, 10);
                Assert.Equal(0, PlayerManager.Instance.Position.X);
            });
        }

        [Fact]
        public void CharactersClimbOnlyOnLaddersAndStopAtTheirTop()
        {
            App.Run(() =>
            {
                App.PlayAlone(12, 14);
                // Up, at (185, 450), climbs the ladder at column 12 only to row 9, its top; at
                // column 3, which has no ladder, up does nothing.
                Hold(185, 450, 60);
                Assert.Equal(9 * 60, PlayerManager.Instance.Position.Y);
                PlayerManager.Instance.StartPosition = new Vector2(3 * 60, 14 * 60);
                Hold(185, 450, 10);
                Assert.Equal(14 * 60, PlayerManager.Instance.Position.Y);
            });
        }

        [Fact]
        public void CharactersFallingOntoABarHangAndDropFromItToTheFloor()
        {
            App.Run(() =>
            {
                // Starting in the air at row 11, the hero falls onto the bar on row 12 and hangs;
                // two frames of down let go, and he lands on row 14.
                App.PlayAlone(15, 11);
                App.Frames(30);
                Assert.Equal(12 * 60, PlayerManager.Instance.Position.Y);
                Hold(185, 680, 2);
                App.Frames(30);
                Assert.Equal(new Vector2(15 * 60, 14 * 60), PlayerManager.Instance.Position);
            });
        }

        [Fact]
        public void CharactersFallThroughAnOpenTileToTheFloorBelow()
        {
            App.Run(() =>
            {
                App.PlayAlone(20, 9);
                // Opening the tile under the hero drops him from row 9 to row 14, and the fall
                // does not kill him.
                Tile(10, 20).Full = false;
                App.Frames(60);
                Assert.Equal(new Vector2(20 * 60, 14 * 60), PlayerManager.Instance.Position);
                Assert.Equal(GameScreenEnum.playing, GameScreen.Instance.CurrentState);
            });
        }

        [Fact]
        public void TheOldStyleEnemyScoresTheFloorAndTakesTheCheapestLadder()
        {
            App.Run(() =>
            {
                App.PlayAlone(18, 9);
                // The hero is on row 9 at column 18. An old-style enemy at column 10, row 14 walks
                // right toward the ladder at column 12, and one already on that column climbs.
                Assert.Equal(Directions.right, PathOf(AddEnemy(10, 14, true)));
                Assert.Equal(Directions.up, PathOf(AddEnemy(12, 14, true)));
                // On the hero's row at column 15 it goes right toward him. Once the hero is moved
                // to column 2, row 14, it goes left.
                Assert.Equal(Directions.right, PathOf(AddEnemy(15, 9, true)));
                PlayerManager.Instance.StartPosition = new Vector2(2 * 60, 14 * 60);
                Assert.Equal(Directions.left, PathOf(AddEnemy(15, 9, true)));

                // A shaft that passes the hero's floor is left there, beside that floor.
                PlayerManager.Instance.StartPosition = new Vector2(2 * 60, 9 * 60);
                Tile(10, 7).Walkable = true;
                Tile(10, 7).Full = false;
                // An enemy at column 8, row 4 goes left, toward the opened column 7.
                Assert.Equal(Directions.left, PathOf(AddEnemy(8, 4, true)));
            });
        }

        [Fact]
        public void TheNewStyleEnemyRunsStraightAtThePlayerOrSeeksALadderTowardHim()
        {
            App.Run(() =>
            {
                App.PlayAlone(2, 14);
                var enemy = AddEnemy(10, 14, false);
                // On the hero's row, the new-style enemy runs straight left, and its next
                // intersection is the hero's own tile.
                Assert.Equal(Directions.left, PathOf(enemy));
                Assert.Same(Tile(14, 2), ((NewStyleEnemy)enemy).NextIntersection);
                // With the hero up on row 9 at column 18, it heads right for the foot of the
                // ladder, Tile(14, 12); an enemy on column 12 climbs.
                PlayerManager.Instance.StartPosition = new Vector2(18 * 60, 9 * 60);
                enemy = AddEnemy(10, 14, false);
                Assert.Equal(Directions.right, PathOf(enemy));
                Assert.Same(Tile(14, 12), ((NewStyleEnemy)enemy).NextIntersection);
                Assert.Equal(Directions.up, PathOf(AddEnemy(12, 14, false)));

                // Hanging on a bar with no ladder on its row, it drops.
                PlayerManager.Instance.StartPosition = new Vector2(20 * 60, 9 * 60);
                // Emptying the ladder tile at (12, 12) leaves the bar row without a ladder, so an
                // enemy hanging at column 15 drops.
                Tile(12, 12).TileType = TileTypes.empty;
                enemy = AddEnemy(15, 12, false);
                App.Set(enemy, "_currentPosition", PlayerPositions.hanging);
                Assert.Equal(Directions.down, PathOf(enemy));
            });
        }

        [Fact]
        public void ARefilledHoleKillsTheHeroInsideAndAFallingEnemyFillsAHole()
        {
            App.Run(() =>
            {
                App.PlayAlone(2, 14);
                var effects = App.Field<List<BaseTimeEffect>>(GameManager.Instance, "_effects");
                // A brick at Tile(10, 9) is broken and the hero is placed inside it. The refill
                // effect is stepped directly until it finishes, at most 220 steps, and closing on
                // the hero kills him.
                GameManager.Instance.BreakTile(Tile(10, 9));
                PlayerManager.Instance.Position = new Vector2(9 * 60, 10 * 60);
                for (int i = 0; i < 220 && !effects[0].Finished; i++)
                    effects[0].Update(App.Frame);
                Assert.True(Tile(10, 9).Full);
                Assert.Equal(GameScreenEnum.dead, GameScreen.Instance.CurrentState);

                App.PlayAlone(2, 14);
                // In the second round, an enemy falling at column 9, row 9, into the broken tile
                // below, fills it at once on the enemy update; the brick draws again after the
                // next frame.
                GameManager.Instance.BreakTile(Tile(10, 9));
                AddEnemy(9, 9, true).InJump = true;
                EnemyManager.Instance.Update(App.Frame);
                Assert.True(Tile(10, 9).Full);
                App.Frames(1);
                Assert.True(Tile(10, 9).Layers[0].ShouldDraw);
            });
        }

        [Fact]
        public void TheScoreScreenDropsEachFigureInTurnAndWaitsForTheLastBeforeATap()
        {
            App.Run(() =>
            {
                // The score screen is put in state 1 at scale 10, with a tap already pending.
                App.Set(ScoreManager.Instance, "_state", 1);
                App.Set(ScoreManager.Instance, "_tempScale", 10f);
                LevelManager.Instance.CurrentLevelNo = 1;
                InputManager.Instance._gestures = new List<Microsoft.Xna.Framework.Input.Touch.GestureSample> { new GestureSample(GestureType.Tap, TimeSpan.Zero, new Vector2(600, 600), Vector2.Zero, Vector2.Zero, Vector2.Zero) };
                // The first figure takes 23 updates to land, and the pending tap does not cut it
                // short.
                for (int i = 0; i < 22; i++)
                    ScoreManager.Instance.Update(App.Frame);
                Assert.Equal(1, App.Field<int>(ScoreManager.Instance, "_state"));
                ScoreManager.Instance.Update(App.Frame);
                Assert.Equal(2, App.Field<int>(ScoreManager.Instance, "_state"));
                // With the tap cleared, 69 more updates bring the screen to state 5, and the level
                // is not advanced because no tap arrives there.
                InputManager.Instance.EndClick();
                for (int i = 0; i < 69; i++)
                    ScoreManager.Instance.Update(App.Frame);
                Assert.Equal(5, App.Field<int>(ScoreManager.Instance, "_state"));
                Assert.Equal(1, LevelManager.Instance.CurrentLevelNo);
            });
        }

        [Fact]
        public void InputManagerHoldsPressedTouchesTapsReleasedOnesAndScalesBounds()
        {
            App.Run(() =>
            {
                var input = InputManager.Instance;
                // (185, 450) lies more than 150 px straight above the pad centre, as
                // GetFromCenterVector shows.
                App.Touch(TouchLocationState.Pressed, 185, 450);
                input.Update();
                Assert.True(input.IsFingerHeld());
                Assert.False(input.IsMouseLeftButtonClicked);
                var fromCenter = input.GetFromCenterVector(Constants.DrawPositions.ControlPostition);
                Assert.True(fromCenter.Y < -150 && Math.Abs(fromCenter.X) < 2);
                // The release turns the held touch into a click inside the pad bounds and outside
                // the dig button; relative to (20, 400), its X is 185 - 20 = 165.
                App.Touch(TouchLocationState.Released, 185, 450);
                input.Update();
                Assert.False(input.IsFingerHeld());
                Assert.True(input.IsMouseLeftButtonClicked);
                Assert.True(input.MouseInBounds(Constants.DrawPositions.ControlPostition));
                Assert.False(input.MouseInBounds(Constants.DrawPositions.BtnDigRectangle));
                Assert.Equal(165, input.MouseRelativePosition(new Vector2(20, 400)).X, 0);
                // EndClick consumes the click, and the next Update with no new touch does not
                // bring it back.
                input.EndClick();
                Assert.False(input.IsMouseLeftButtonClicked);
                input.Update();
                Assert.False(input.IsMouseLeftButtonClicked);

                var keys = App.Field<List<Keys>>(typeof(Keyboard), "_keys");
                // A key counts as pressed only on the first Update that sees it, and as held after
                // that.
                keys.Add(Keys.Space);
                input.Update();
                Assert.True(input.IsKeyPressed(Keys.Space));
                input.Update();
                Assert.False(input.IsKeyPressed(Keys.Space));
                Assert.True(input.IsKeyHeld(Keys.Space));
                keys.Remove(Keys.Space);
            });
        }

        [Fact]
        public void XmlManagerSavesProgressLoadsItBackAndGivesNullWithoutIt()
        {
            App.Run(() =>
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    if (store.FileExists("LevelsInfo.xml"))
                        store.DeleteFile("LevelsInfo.xml");
                // Without the save file, LoadFromStorage gives null; after Save, it gives back the
                // same level, score and name.
                Assert.Null(XmlManager<LevelManager>.LoadFromStorage("LevelsInfo.xml"));
                var progress = new LevelManager() { CurrentLevelNo = 7, UserName = "Cy" };
                progress.PassedLevels[6] = 50;
                XmlManager<LevelManager>.Save("LevelsInfo.xml", progress);
                var loaded = XmlManager<LevelManager>.LoadFromStorage("LevelsInfo.xml");
                Assert.Equal(7, loaded.CurrentLevelNo);
                Assert.Equal(50, loaded.PassedLevels[6]);
                Assert.Equal("Cy", loaded.UserName);
                // Load does not read the stored file: it returns level 1 even after level 7 was
                // saved.
                Assert.Equal(1, XmlManager<LevelManager>.Load("LevelsInfo.xml").CurrentLevelNo);
            });
        }

        [Fact]
        public void TheMapTurnsEachCodeIntoItsTile()
        {
            App.Run(() =>
            {
                // Each assert ties a map code in level 1 to its tile: breakable and unbreakable
                // bricks with their source rectangles, ladder, bar, hidden exit, chest, start tile
                // at column 9, row 14, and the two enemies in list order.
                App.Play(1);
                Assert.True(Tile(10, 0).Destroyable && Tile(10, 0).Full && !Tile(10, 0).Walkable);
                Assert.Equal(new Rectangle(0, 0, 60, 60), Tile(10, 0).Layers[0].SourceRect);
                Assert.True(!Tile(15, 0).Destroyable && Tile(15, 0).Full && !Tile(15, 0).Walkable);
                Assert.Equal(new Rectangle(60, 0, 60, 60), Tile(15, 0).Layers[0].SourceRect);
                Assert.Equal(TileTypes.stairs, Tile(12, 12).TileType);
                Assert.Equal(TileTypes.hanger, Tile(12, 13).TileType);
                Assert.Equal(TileTypes.empty, Tile(0, 27).TileType);
                Assert.False(Tile(0, 27).Layers[0].ShouldDraw);
                Assert.True(Tile(14, 11).HasChest);
                Assert.Equal(new Rectangle(540, 840, 60, 60), MapManager.Instance.StartTile);
                var enemies = App.Field<List<BaseEnemy>>(EnemyManager.Instance, "_enemies");
                Assert.Equal(2, enemies.Count);
                Assert.IsType<NewStyleEnemy>(enemies[0]);
                Assert.IsType<OldStyleEnemy>(enemies[1]);

                // FillTile is called by reflection, and the tile it writes back lands in args[2].
                // Code "7" gives a walkable tile that is not full and is drawn from the brick
                // source.
                var args = new object[] { "7", 0, null, 3, 3, false };
                App.Call(MapManager.Instance, "FillTile", args);
                var falseBrick = (TileClass)args[2];
                Assert.True(falseBrick.Walkable && !falseBrick.Full);
                Assert.Equal(new Rectangle(0, 0, 60, 60), falseBrick.Layers[0].SourceRect);
            });
        }
    }
}
