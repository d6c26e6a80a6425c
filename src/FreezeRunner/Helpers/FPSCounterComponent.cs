using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FreezeRunner.Helpers
{
	public class FPSCounterComponent
	{
	    #region Fields

		/// <summary>
		/// The font used to display UI elements
		/// </summary>
		private SpriteFont spriteFont;

		/// <summary>
		/// The number of frames that were drawn during the last second
		/// </summary>
		private int frameRate;

		/// <summary>
		/// The number of frames drawn since the last update
		/// </summary>
		private int frameCounter;

		private long _updateTime;
		private long _drawTime;
		/// <summary>
		/// Counters start at 1 so the averages never divide by zero; the first sample is averaged
		/// over one extra count.
		/// </summary>
		private long _updateCounter =1;
		private long _drawCounter=1;

		/// <summary>
		/// The amount of time that has passed since the last second has passed
		/// </summary>
		private System.TimeSpan elapsedTime = System.TimeSpan.Zero;

		#endregion
		#region Initialization

		/// <summary>
		/// Constructs a new FPS Counter with the supplied font
		/// </summary>
		public FPSCounterComponent(SpriteFont Font)
		{
			this.spriteFont = Font;
		}
		#endregion
		#region Update and Draw

		public void AddDrawTime(long drawTime)
		{
			_drawTime += drawTime;
			_drawCounter++;
		}

		public void AddUpdateTime(long updateTime)
		{
			_updateTime += updateTime;
			_updateCounter ++;
		}

		/// <summary>
		/// Calculates the number of frames displayed per second
		/// </summary>
		/// <param name="gameTime">Time passed since the last call to Update</param>
		public void Update(GameTime gameTime)
		{
			elapsedTime += gameTime.ElapsedGameTime;

			// One second is subtracted, not reset, so leftover time carries into the next window.
			if (elapsedTime > System.TimeSpan.FromSeconds(1))
			{
				elapsedTime -= System.TimeSpan.FromSeconds(1);
				frameRate = frameCounter;
				frameCounter = 0;
			}
		}

		/// <summary>
		/// Displays debug information on the screen
		/// </summary>
		public void Draw(SpriteBatch batch)
		{
			// Frames are counted on draw and published once per second in Update.
			frameCounter++;

			// Calculate and draw the number of frames that were rendered during the last second
			string fps = string.Format("fps: {0} mem : {1} update: {2} draw: {3} ", frameRate , System.GC.GetTotalMemory(false), _updateTime/_updateCounter, _drawTime/_drawCounter);

			batch.DrawString(spriteFont, fps, new Vector2(0, 30), Color.White);
		}

		#endregion
	}
}
