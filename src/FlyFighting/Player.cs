using UnityEngine;

namespace FlyFighting
{
    /// <summary>
    /// Keeps the player's aimer position; no other script reads it.
    /// </summary>
    public class Player : MonoBehaviour
    {
        public Vector2 _aimerPostision;
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
