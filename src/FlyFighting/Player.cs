using UnityEngine;

namespace FlyFighting
{
    /// <summary>
    /// Not referenced by any of the code shown here.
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
