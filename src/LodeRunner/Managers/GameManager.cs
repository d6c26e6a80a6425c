/*
 * Singleton holding a play session's counters: lives, bombs, chests left, level score, a
 * five-minute countdown and a list of timed effects. Update advances the background, the player,
 * the enemies and the effects in that order, then subtracts the frame time. AddChest counts
 * chests, skipping positions already in _collectedTiles, and CollectChest takes them. When the
 * count reaches zero, here or at StartLevel, MapManager shows the exit tiles. EndLevel turns the
 * counters into score-screen values, while Reset and LoadNextLevel each clear a different part of
 * the state.
 */
using LodeRunner.Helpers;
using LodeRunner.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using Utilities;
using Utilities.Managers;
namespace LodeRunner.Managers
{
    public class GameManager
    {
        List<BaseTimeEffect> _effects = new List<BaseTimeEffect>();
        public string LevelText { get; set; }
        List<TileClass> _collectedTiles = new List<TileClass>();

        /// <summary>
        /// Lives carry across levels; they go back to 3 only when HeroDied runs out of them.
        /// </summary>
        int _lives = 3;
        int _bombs = 6;
        private int _chestNum;
        int _levelScore;
        private TimeSpan _currentLevelTime = TimeSpan.FromMinutes(5);

        private static GameManager _instance = new GameManager();
        public static GameManager Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }

        internal void CollectChest(TileClass t)
        {
            t.HasChest = false;
            // ShowExitTiles runs when the last chest goes, so this count must match the chests
            // that AddChest registered.
            _chestNum--;
            if (_chestNum == 0)
                MapManager.Instance.ShowExitTiles();
            SoundManager.Instance.CollectFish();
            _levelScore += 100;
            // Kept so that AddChest leaves this position empty when the level's chests are added
            // again.
            _collectedTiles.Add(t);
            Random r = new Random();
            var angle = MathHelper.TwoPi * (float)r.NextDouble();
            // The sine is negated because screen y grows downward, so angles between 0 and π fly
            // upward.
            Vector2 flyDirection = new Vector2((float)Math.Cos(angle), -(float)Math.Sin(angle));
            _effects.Add(new FishCollectEffect(t, 30, 5f, flyDirection, 1000));
        }

        internal void EndLevel()
        {
            ScoreManager.Instance.PrevScore = LevelManager.Instance.TotalScore + _levelScore;
            // Example: level 4 with 300 level points, 2 lives and 90 s left gives Level 700,
            // LifesBonus 2000 and TimeBonus 900.
            ScoreManager.Instance.Level = _levelScore + LevelManager.Instance.CurrentLevelNo * 100;
            ScoreManager.Instance.LifesBonus = _lives * 1000;
            ScoreManager.Instance.TimeBonus = (int)_currentLevelTime.TotalSeconds*10;
            GameScreen.Instance.CurrentState = GameScreenEnum.won;
            SoundManager.Instance.Win();

        }

        internal void BreakTile(TileClass next)
        {
            _effects.Add(new TileBreakEffect(next));
        }
        public void Update(GameTime time)
        {

            // Less than one second left counts as a death, checked before this frame's time is
            // subtracted.
            if (_currentLevelTime.TotalSeconds < 1)
                HeroDied();

            ParallaxBackground.Instance.Update(time, Constants.DrawPositions.xOffset / 5f, 0);
            PlayerManager.Instance.Update(time);
            EnemyManager.Instance.Update(time);
            // Runs backwards so that removing a finished effect does not skip the next one.
            for (int i = _effects.Count - 1; i >= 0; i--)
            {
                _effects[i].Update(time);
                if (_effects[i].Finished)
                    _effects.RemoveAt(i);
            }
            _currentLevelTime -= time.ElapsedGameTime;
        }

        public void Draw(SpriteBatch batch)
        {
            // The source x moves by a tenth of xOffset, shifting the 1280 × 720 background with
            // the map.
            batch.Draw(Constants.Backgroung, new Rectangle(0, 0, 1280, 720), new Rectangle(80-(int)Constants.DrawPositions.xOffset/10, 0, 1280, 720), Color.White);
            if (GameScreen.Instance.CurrentState == GameScreenEnum.dead)
                PlayerManager.Instance.DrawDead(batch);
            else
            {
                // The batch is ended so ParallaxBackground can draw, then begun again with Game1's
                // scaleMatrix; the dead branch leaves the batch as it was.
                batch.End();
                ParallaxBackground.Instance.Draw(batch);
                batch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, Game1.Instance.scaleMatrix);
                PlayerManager.Instance.Draw(batch);
            }
            EnemyManager.Instance.Draw(batch);
            MapManager.Instance.Draw(batch);
            batch.Draw(Constants.RunnerTexture, Constants.DrawPositions._snowFlakeRect, new Rectangle(3 * Constants.DrawPositions.TileWidth, 0, Constants.DrawPositions.TileWidth, Constants.DrawPositions.TileHeight), Color.White);
            batch.DrawString(Constants.scoreFontSmall, "x" + _bombs.ToString(), new Vector2(Constants.DrawPositions._snowFlakeRect.X + 50, 0), Color.White);
            //draw lives
            batch.DrawString(Constants.scoreFontSmall, "Lives: ", Constants.DrawPositions._livesPosition, new Color(238, 53, 35));
            batch.DrawString(Constants.levelsFont, _lives.ToString(), Constants.DrawPositions._livesPosition + new Vector2(150, 0), new Color(238, 53, 35));
            //draw Levels:
            batch.DrawString(Constants.scoreFontSmall, "Levels:", Constants.DrawPositions._levelsPosition, new Color(64, 190, 163));
            batch.DrawString(Constants.levelsFont, LevelText, Constants.DrawPositions._levelsPosition + new Vector2(170, 0), new Color(64, 190, 163));
            //draw pausebutton
            batch.Draw(Constants.PauseButton, Constants.DrawPositions._pausePosition, Color.White);
            //draw score
            int currentScore = LevelManager.Instance.TotalScore + _levelScore;
            batch.DrawString(Constants.scoreFontSmall, "score:", Constants.DrawPositions._scorePosition, Color.White);
            batch.DrawString(Constants.levelsFont, currentScore.ToString(), Constants.DrawPositions._scorePosition + new Vector2(150, 0), Color.White);
            // Under one minute the time turns red; it shows minutes and seconds, two digits each,
            // joined by a dash.
            if (_currentLevelTime.Minutes < 1)
            {
                batch.DrawString(Constants.scoreFontSmall, "Time:", Constants.DrawPositions._timePosition, Color.Red);
                batch.DrawString(Constants.levelsFont, _currentLevelTime.Minutes.ToString("D2") + "-" + _currentLevelTime.Seconds.ToString("D2"), new Vector2(Constants.DrawPositions._timePosition.X + 120, 0), Color.Red);
            }
            else
            {
                batch.DrawString(Constants.scoreFontSmall, "Time:", Constants.DrawPositions._timePosition, new Color(76, 63, 152));
                batch.DrawString(Constants.levelsFont, _currentLevelTime.Minutes.ToString("D2") + "-" + _currentLevelTime.Seconds.ToString("D2"), new Vector2(Constants.DrawPositions._timePosition.X + 120, 0), new Color(76, 63, 152));
            }
            foreach (var effect in _effects)
                effect.Draw(batch);
            batch.Draw(Constants.ControlTexture, Constants.DrawPositions.ControlPostition, Color.White);
            batch.Draw(Constants.ButtonsTexture, Constants.DrawPositions.ButtonPosition, Color.White);




        }

        internal void AddChest(TileClass t)
        {
            // Matching by row and column rather than by object means a different TileClass at a
            // collected position also stays empty.
            foreach (var item in _collectedTiles)
                if (item.ColNum == t.ColNum && item.RowNum == t.RowNum)
                {
                    t.HasChest = false;
                    return;
                }
            t.HasChest = true;
            _chestNum++;
        }

        internal void HeroDied()
        {
            // At zero lives the best score is recorded, the state becomes lost and _collectedTiles
            // is cleared so every chest returns. Otherwise the state becomes dead and collected
            // chests stay gone.
            _lives--;
            if (_lives == 0)
            {
                _lives = 3;
                LevelManager.Instance.UpdateScore(_levelScore);
                GameScreen.Instance.CurrentState = GameScreenEnum.lost;
                _collectedTiles.Clear();
            }
            else
                GameScreen.Instance.CurrentState = GameScreenEnum.dead;
            SoundManager.Instance.Fail();
        }

        public void StartLevel()
        {
            if (_chestNum == 0)
                MapManager.Instance.ShowExitTiles();
        }

        /// <summary>
        /// Leaves lives, level score and collected tiles untouched; LoadNextLevel clears the last
        /// two.
        /// </summary>
        internal void Reset()
        {
            _effects.Clear();
            SoundManager.Instance.Reset();
            _chestNum = 0;
            _bombs = 6;
            _currentLevelTime = TimeSpan.FromMinutes(5);
        }

        internal void BombTile(TileClass next)
        {
            // A tile holds one bomb at a time, and nothing happens when no bombs are left.
            if (next.HasBomb == false)
            {
                if (_bombs > 0)
                {
                    _bombs--;
                    _effects.Add(new TileBombEffect(next));
                    SoundManager.Instance.BombTile();
                }
            }
        }

        internal void LoadNextLevel()
        {
            _levelScore = 0;
            _collectedTiles.Clear();
            _chestNum = 0;
            LevelManager.Instance.LoadNextLevel();
        }
    }
}
