/*
 * Event data holding a score and a level number, both set by the constructor.
 */
using System;

namespace LodeRunner
{
    public class ScoresEventArgs : EventArgs
    {
        public int Score;
        public int Level;

        public ScoresEventArgs(int score, int level)
        {
            Score = score;
            Level = level;
        }
    }
}
