/*
 * Deals one hit of damage and damageType to a fly each time a collider enters this trigger. The
 * FlyController is looked up on the collider or its parents, and staying or leaving has no effect.
 */
using UnityEngine;

namespace FlyFighting
{
    public class HitObject : MonoBehaviour, ITriggerReceiver
    {
        public int damage = 12;
        public DamageType damageType = DamageType.ElectricShock;

        void Start()
        {

        }

        void Update()
        {

        }

        public void OnTriggerEnter(Collider other)
        {
            var fly = other.GetComponentInParent<FlyController>();
            if(fly != null)
            {
                fly.OnHit(gameObject, damage, damageType);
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
