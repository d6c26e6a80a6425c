/*
 * Enumerates map tile kinds and the game's top-level screen states.
 */
namespace LodeRunner
{
    public enum TileTypes { empty, brick, stairs, hanger, exit }
    public enum ScreensEnum { MainMenu, GameScreen, PauseScreen, LevelSelect, Transitioning, Stooped, MenuCredits, Ads }

}
