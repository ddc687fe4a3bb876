using UnityEngine;

namespace FlyFighting
{
    /// <summary>
    /// Names an object by the id of its row in ObjectManager's table.
    /// </summary>
    public class IdentifiedObject : MonoBehaviour
    {
        public int id;
    }
}
