using Microsoft.Xna.Framework;

namespace Utilities.Managers
{
    /// <summary>
    /// A cell of SimpleButtonManager's grid: its frame in the menu texture, and whether it reacts.
    /// </summary>
    public class SimpleButton
    {
        private bool _enabled = true;

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Rectangle SourceRectangle { get; set; }
    }
}
