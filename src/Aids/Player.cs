using UnityEngine;

namespace Aids
{
    /// <summary>
    /// The player's component on the rig.
    /// </summary>
    public class Player : MonoBehaviour
    {
        public int hp = 3;

        public bool buff = false;

        /// <summary>
        /// The damage comes off hp unless buff is on. Health at 0 while Started fails the level;
        /// LevelFail stops the game, so it fails only once.
        /// </summary>
        public void OnHit(ICharacter character, int damage)
        {
            if (buff)
            {
                return;
            }
            hp -= damage;
            if (hp <= 0 && GameController.state == GameState.Started)
            {
                GameController.LevelFail();
            }
        }
    }
}
