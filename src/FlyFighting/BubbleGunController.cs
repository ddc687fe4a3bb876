/*
 * Drives a bubble gun from VR hand input. While any hand holds the Action button, the effects
 * start once per press and the child BubbleSpawn is enabled so it emits bubbles. On release the
 * effects stop and the spawner is disabled. Hand inputs are gathered once in Start, so only hands
 * present then are polled.
 */
using UnityEngine;

namespace FlyFighting
{
    public class BubbleGunController : MonoBehaviour
    {
        private VRHandInput[] mInputs;

        public ParticleSystem[] effects;

        BubbleSpawn mBubbleSpawn;

        /// <summary>
        /// Set once the effects have played for the current press, so Play runs once per press
        /// rather than every frame.
        /// </summary>
        bool mPlayed;

        void Start()
        {
            mInputs = FindObjectsOfType<VRHandInput>();
            mBubbleSpawn = GetComponentInChildren<BubbleSpawn>();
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
                mBubbleSpawn.enabled = true;
            }
            else
            {
                foreach (var e in effects)
                {
                    // StopEmitting halts new particles but lets live ones finish.
                    if (e.isPlaying) e.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }
                mPlayed = false;

                mBubbleSpawn.enabled = false;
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
