/*
 * Moves straight along its forward axis at speed units per second and destroys itself delayDie
 * seconds after Start.
 */
using UnityEngine;

namespace ShootGerm
{
    public class FlyBall : MonoBehaviour
    {
        public float speed = 0.5f;
        public float delayDie = 2f;

        private void Start()
        {
            Destroy(gameObject, delayDie);
        }

        private void Update()
        {
            transform.position += transform.forward * Time.deltaTime * speed;
        }
    }
}
