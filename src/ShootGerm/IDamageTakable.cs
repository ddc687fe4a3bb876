namespace ShootGerm
{
    /// <summary>
    /// Something the player's spray can hurt.
    /// </summary>
    public interface IDamageTakable
    {
        void TakeDamage(int damage);
    }
}
