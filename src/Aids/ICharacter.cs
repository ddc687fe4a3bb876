namespace Aids
{
    /// <summary>
    /// Something the player can touch through a HitController.
    /// </summary>
    public interface ICharacter
    {
        int characterId { get; }

        void OnHit(Player player);
    }
}
