namespace Aids
{
    /// <summary>
    /// The level's state as GameController keeps it; Stoped comes first so a fresh run starts
    /// stopped.
    /// </summary>
    public enum GameState
    {
        Stoped,
        Started,
    }
}
