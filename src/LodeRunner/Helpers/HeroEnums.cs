namespace LodeRunner.Helpers
{
    /// <summary>
    /// The underlying integers follow declaration order from 0; reordering changes them.
    /// </summary>
    public enum CharacterTypes { hero, prase, chest}
    public enum Directions { empty, left, right, up, down }
    public enum PlayerPositions { stopped, moving, climbing, falling, hanging, sliding }
    


}
