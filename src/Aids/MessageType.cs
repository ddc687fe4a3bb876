namespace Aids
{
    /// <summary>
    /// Kinds of GameEventHandler messages; All registers a listener that hears every type.
    /// </summary>
    public enum MessageType
    {
        All,
        Level,
    }
}
