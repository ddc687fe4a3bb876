/*
 * Drives an electric gun from VR hand input. While any hand holds the Action button, its particle
 * effects start once per press and every collider under this object is enabled, so contacts happen
 * only while firing. On release the effects stop emitting, letting live particles fade, and the
 * colliders are disabled. Inputs and colliders are collected once in Start.
 */
using UnityEngine;

namespace FlyFighting
{
    public class EleGunController : MonoBehaviour
    {
        private VRHandInput[] mInputs;

        public ParticleSystem[] effects;

        Collider[] mColliders;

        /// <summary>
        /// Set after the effects play for the current press, and cleared on release so the next
        /// press plays them again.
        /// </summary>
        bool mPlayed;

        void Start()
        {
            mInputs = FindObjectsOfType<VRHandInput>();
            mColliders = GetComponentsInChildren<Collider>();
        }

        private void Update()
        {
            if (IsShotting())
            {
                if (!mPlayed)
                {
                    foreach (var e in effects)
                    {
                        e.Play();
                    }
                    mPlayed = true;

                }
                foreach (var e in mColliders)
                {
                    e.enabled = true;
                }
            }
            else
            {
                foreach (var e in effects)
                {
                    if (e.isPlaying) e.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }
                mPlayed = false;
                foreach (var e in mColliders)
                {
                    e.enabled = false;
                }
            }
        }

        bool IsShotting()
        {
            if (mInputs != null)
            {
                foreach (var e in mInputs)
                {
                    if (e.GetKeyPress(VRHandInput.Button.Action))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
