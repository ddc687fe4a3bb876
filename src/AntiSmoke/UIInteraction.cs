/*
 * Relays trigger enter, stay and exit on this object's collider to a UIComponent on the other
 * collider's GameObject; the UIComponent hooks do nothing unless a subclass overrides them.
 */
using UnityEngine;

namespace AntiSmoke
{
    public abstract class UIComponent : MonoBehaviour
    {
        public virtual void OnEnter() { }
        public virtual void OnStay() { }
        public virtual void OnExit() { }
    }

    public class UIInteraction : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            // Only the collider's own GameObject is searched, not its parents; colliders without a
            // UIComponent are ignored.
            var comp = other.GetComponent<UIComponent>();
            if (comp)
            {
                comp.OnEnter();
            }
        }

        private void OnTriggerExit(Collider other)
        {
            var comp = other.GetComponent<UIComponent>();
            if (comp)
            {
                comp.OnExit();
            }
        }

        private void OnTriggerStay(Collider other)
        {
            var comp = other.GetComponent<UIComponent>();
            if (comp)
            {
                comp.OnStay();
            }
        }
    }
}
