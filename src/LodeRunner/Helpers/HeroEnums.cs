namespace LodeRunner.Helpers
{
    /// <summary>
    /// The underlying integers follow declaration order from 0; reordering changes them.
    /// </summary>
    public enum CharacterTypes { hero, prase, chest}
    public enum Directions { empty, left, right, up, down }
    public enum PlayerPositions { stopped, moving, climbing, falling, hanging, sliding }
    /// <summary>
    /// Single frames of the runner strip, used as stop frames.
    /// </summary>
    public enum PlayerAnimations { falling = 2, hanging = 9, frozen = 11 }
    


}
