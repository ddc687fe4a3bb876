/*
 * Relays its collider's trigger events to an ITriggerReceiver found at Awake on this object or a
 * parent, so a child collider can drive a receiver higher up.
 */
using UnityEngine;

namespace FlyFighting
{
    public class TriggerSender : MonoBehaviour
    {
        ITriggerReceiver mReceiver;
        // Use this for initialization
        void Awake()
        {
            // Looked up once; a receiver added later is never used.
            mReceiver = GetComponentInParent<ITriggerReceiver>();
        }
        void OnTriggerEnter(Collider other)
        {
            if (mReceiver != null)
            {
                mReceiver.OnTriggerEnter(other);
            }
        }

        void OnTriggerStay(Collider other)
        {
            if (mReceiver != null)
            {
                mReceiver.OnTriggerStay(other);
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (mReceiver != null)
            {
                mReceiver.OnTriggerExit(other);
            }
        }
    }
}
