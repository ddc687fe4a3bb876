/*
 * Handles trigger entries, whether called by Unity or forwarded through ITriggerReceiver. When an
 * Animator is present, it frightens an entering FlyController and fires the "Trigger" animation,
 * and a found ParticleSystem plays. The empty Stay and Exit handlers only satisfy the interface.
 */
using UnityEngine;

namespace FlyFighting
{
    public class TriggerObject : MonoBehaviour, ITriggerReceiver
    {
        Animator mAnimator;
        ParticleSystem mParticle;
        void Awake()
        {
            mAnimator = GetComponentInChildren<Animator>();
            mParticle = GetComponentInChildren<ParticleSystem>();
        }
        public void OnTriggerEnter(Collider other)
        {
            if (mAnimator != null)
            {
                FlyController fc = other.GetComponent<FlyController>();
                if (fc != null)
                {
                    fc.Frighten();
                }
                mAnimator.SetTrigger("Trigger");
            }
            if (mParticle != null)
            {
                mParticle.Play();
            }
        }

        public void OnTriggerStay(Collider other)
        {
        }

        public void OnTriggerExit(Collider other)
        {
        }
    }
}
