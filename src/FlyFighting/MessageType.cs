namespace FlyFighting
{
    /// <summary>
    /// Message types of GameEventHandler; the values index its listener table. Listeners on All
    /// hear every type.
    /// </summary>
    public enum MessageType
    {
        All,
        Level,
    }
}
