/*
 * Applies repeated hits to flies inside this trigger. Each fly gets one hit every hitDelta seconds
 * while it stays, up to maxHitCount hits; any negative value means no limit. Per-fly timers and
 * counts live in mHits, keyed by the fly's GameObject, and are dropped on exit so re-entry starts
 * over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FlyFighting
{
    public class HitTrigger : MonoBehaviour
    {
        public int damage = 6;
        public float hitDelta = .5f;
        public DamageType damageType = DamageType.ElectricShock;

        public int maxHitCount = -1;

        private class Hit
        {
            public GameObject target;
            public int count;
            public float lastTime;
        }

        Hashtable mHits = new Hashtable();

        void OnTriggerEnter(Collider other)
        {
            OnTriggerStay(other);
        }

        void OnTriggerStay(Collider other)
        {
            if (mHits == null)
                return;

            // The 0.01-second floor bounds how many hits one long frame can produce.
            if (hitDelta < 0.01f) hitDelta = 0.01f;

            var fly = other.GetComponentInParent<FlyController>();

            if (fly)
            {
                Hit h = mHits[fly.gameObject] as Hit;

                if (h == null)
                {
                    h = new Hit();
                    h.target = fly.gameObject;
                    h.count = 0;
                    mHits[fly.gameObject] = h;
                    // The timer starts at hitDelta, so first contact hits at once. With hitDelta
                    // 0.5 and a 0.02 s frame, one hit fires and 0.02 carries over.
                    h.lastTime = hitDelta;
                }

                h.lastTime += Time.deltaTime;

                // The loop catches up several hits when a frame ran longer than hitDelta.
                while (h.lastTime >= hitDelta && (h.count < maxHitCount || maxHitCount < 0))
                {
                    h.lastTime -= hitDelta;
                    OnHit(fly);
                    h.count++;
                }
            }
        }

        void OnTriggerExit(Collider other)
        {
            var fly = other.GetComponentInParent<FlyController>();

            if(fly)
            {
                mHits.Remove(fly.gameObject);
            }
        }

        void OnHit(FlyController fly)
        {
            if (fly != null)
            {
                fly.OnHit(gameObject, damage, damageType);
            }
        }
    }
}
