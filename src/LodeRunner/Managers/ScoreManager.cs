/*
 * Shows an end-of-level tally screen in which four numbers zoom in one after another and then
 * waits for a click to move to the next level. Update advances a shared stage counter and shrinks
 * a shared scale, and Draw reads both to decide which numbers appear and which one is still
 * animating. Once all four have landed, a click hands the summed bonuses to LevelManager and
 * switches the game to the instructions screen.
 */
using LodeRunner.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace LodeRunner.Managers
{
	public class ScoreManager
	{
		/// <summary>
		/// Created eagerly, so Instance is never null and every caller shares the same stage and
		/// scale.
		/// </summary>
		private static ScoreManager _instance = new ScoreManager();
		public static ScoreManager Instance { get { return _instance; } }
		internal int PrevScore = 10000;
		internal int Level = 1000;
		internal int TimeBonus = 10000;
		internal int LifesBonus = 10000;
		private Vector2 _prevPosition = new Vector2(742, 217);
		private Vector2 _levelPosition = new Vector2(745, 284);
		private Vector2 _timePosition = new Vector2(749, 351);
		private Vector2 _lifePosition = new Vector2(752, 417);
		/// <summary>
		/// Stages 1 to 4 each animate one number in; stage 5 shows all four at rest and waits for
		/// input.
		/// </summary>
		private int _state = 1;
		/// <summary>
		/// Milliseconds over which the scale would drop by a full 10 units.
		/// </summary>
		private int _fallTime = 800;
		private float _angle = -0.052f;
		/// <summary>
		/// Draw scale of the number currently zooming in; it starts at 10 and falls toward 1.
		/// </summary>
		private float _tempScale = 10;

		public void Draw (SpriteBatch batch)
		{
			batch.Draw (Constants.Success, new Vector2 (0, 0), Color.White);
            // Each branch draws the numbers of earlier stages at scale 1 and only the current
            // stage's number at _tempScale.
            if (_state > 4)
            {
                batch.DrawString(Constants.scoreFont, PrevScore.ToString(), _prevPosition, new Color(76, 63, 152), _angle, new Vector2(0, 0), 1, SpriteEffects.None, 0);
                batch.DrawString(Constants.scoreFont, Level.ToString(), _levelPosition, new Color(64, 190, 163), _angle, new Vector2(0, 0), 1, SpriteEffects.None, 0);
                batch.DrawString(Constants.scoreFont, TimeBonus.ToString(), _timePosition, new Color(168, 33, 128), _angle, new Vector2(0, 0), 1, SpriteEffects.None, 0);
                batch.DrawString(Constants.scoreFont, LifesBonus.ToString(), _lifePosition, new Color(238, 53, 35), _angle, new Vector2(0, 0), 1, SpriteEffects.None, 0);
            }
            else if (_state > 3)
            {
                batch.DrawString(Constants.scoreFont, PrevScore.ToString(), _prevPosition, new Color(76, 63, 152), _angle, new Vector2(0, 0), 1, SpriteEffects.None, 0);
                batch.DrawString(Constants.scoreFont, Level.ToString(), _levelPosition, new Color(64, 190, 163), _angle, new Vector2(0, 0), 1, SpriteEffects.None, 0);
                batch.DrawString(Constants.scoreFont, TimeBonus.ToString(), _timePosition, new Color(168, 33, 128), _angle, new Vector2(0, 0), 1, SpriteEffects.None, 0);
                batch.DrawString(Constants.scoreFont, LifesBonus.ToString(), _lifePosition, new Color(238, 53, 35), _angle, new Vector2(0, 0), _tempScale, SpriteEffects.None, 0);
            }
            else if (_state > 2)
            {
                batch.DrawString(Constants.scoreFont, PrevScore.ToString(), _prevPosition, new Color(76, 63, 152), _angle, new Vector2(0, 0), 1, SpriteEffects.None, 0);
                batch.DrawString(Constants.scoreFont, Level.ToString(), _levelPosition, new Color(64, 190, 163), _angle, new Vector2(0, 0), 1, SpriteEffects.None, 0);
                batch.DrawString(Constants.scoreFont, TimeBonus.ToString(), _timePosition, new Color(168, 33, 128), _angle, new Vector2(0, 0), _tempScale, SpriteEffects.None, 0);
            }
            else if (_state > 1)
            {
                batch.DrawString(Constants.scoreFont, PrevScore.ToString(), _prevPosition, new Color(76, 63, 152), _angle, new Vector2(0, 0), 1, SpriteEffects.None, 0);
                batch.DrawString(Constants.scoreFont, Level.ToString(), _levelPosition, new Color(64, 190, 163), _angle, new Vector2(0, 0), _tempScale, SpriteEffects.None, 0);
            }
            else
            {
                // Stage 1: only PrevScore is shown, still shrinking.
                batch.DrawString(Constants.scoreFont, PrevScore.ToString(), _prevPosition, new Color(76, 63, 152), _angle, new Vector2(0, 0), _tempScale, SpriteEffects.None, 0);
            }
		}

		public void Update(GameTime gm)
		{
            if (_state > 4)
            {
                // Once every number has landed, nothing changes until a left click.
                if (Utilities.Managers.InputManager.Instance.IsMouseLeftButtonClicked)
                {
                    // Scale and stage are reset before moving on, so the next tally screen starts
                    // again from stage 1.
                    _tempScale = 10;
                    _state = 1;
                    // PrevScore is not included in this sum; only the level value and the two
                    // bonuses are passed on.
                    LevelManager.Instance.UpdateScore(Level + TimeBonus + LifesBonus);
                    GameManager.Instance.LoadNextLevel();
                    InstructionsManager.Instance.LoadContent();
                    GameScreen.Instance.CurrentState = GameScreenEnum.instructions;
                    Game1.Instance.DoUpdateScores();
                    Game1.Instance.FireShowInterstatial();
                }
            }
            else
            {
                // The check runs before the subtraction, so a frame can be drawn slightly below
                // scale 1 before the stage advances on the next update.
                if (_tempScale <= 1)
                {
                    _tempScale = 10;
                    _state++;
                }
                // At a 16 ms frame this gives 10*16/800 = 0.2 per update, so going from 10 to 1
                // takes about 720 ms.
                float toSubtract = ((float)(10 * gm.ElapsedGameTime.Milliseconds) / _fallTime);
                _tempScale -= toSubtract;
            }
		}
	}
}
