using UnityEngine;

namespace FlyFighting
{
    /// <summary>
    /// Takes the trigger events that a TriggerSender on a child collider forwards.
    /// </summary>
    public interface ITriggerReceiver
    {
        void OnTriggerEnter(Collider other);
        void OnTriggerStay(Collider other);
        void OnTriggerExit(Collider other);
    }
}
