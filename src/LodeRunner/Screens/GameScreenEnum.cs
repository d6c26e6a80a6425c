/*
 * Play states of the game screen, from instructions through won or lost.
 */
using LodeRunner.Screens;

namespace LodeRunner.Screens
{
    public enum GameScreenEnum { won, playing, dead, lost, paused, instructions }
}
