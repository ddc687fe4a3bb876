namespace FlyFighting
{
    /// <summary>
    /// How a fly is hit; Escape only plays the fly's escape sound.
    /// </summary>
    public enum DamageType
    {
        Normal,
        ElectricShock,
        Escape,
    }
}
