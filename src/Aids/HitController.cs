/*
 * Forwards trigger contacts from a Player collider, or a collider on one of its children, to the
 * ICharacter found on this object or a parent at Awake; without one, contacts are ignored.
 */
using UnityEngine;

namespace Aids
{
    public class HitController : MonoBehaviour
    {
        ICharacter mCharacter;
        void Awake()
        {
            mCharacter = GetComponentInParent<ICharacter>();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (mCharacter == null) return;
            var player = other.GetComponentInParent<Player>();
            if (player != null)
            {
                mCharacter.OnHit(player);
            }
        }
    }
}
