using UnityEngine;

namespace ShootGerm
{
    /// <summary>
    /// The player's component that PlayerBulletArea reads the player's stats through.
    /// </summary>
    public class PlayerController : MonoBehaviour
    {
        private PlayerProperty _property;

        public PlayerProperty Property
        {
            get
            {
                if (_property == null)
                {
                    _property = GetComponent<PlayerProperty>();
                }
                return _property;
            }
        }
    }
}
