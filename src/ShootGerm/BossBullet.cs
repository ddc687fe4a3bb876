/*
 * Boss projectile: it registers with BulletManager on Start, and OnAttackPlayer damages the
 * scene's PlayerProperty, unregisters, restores TimeManager.timeScale to 1 and destroys itself.
 */
using UnityEngine;

namespace ShootGerm
{
    public class BossBullet : MonoBehaviour
    {
        public int m_damage = 0;

        private void Start()
        {
            BulletManager.RegisterBossBullet(gameObject);
        }


        public void OnAttackPlayer()
        {
            var target = FindObjectOfType<PlayerProperty>();
            // Without a player in the scene, the bullet stays alive and registered.
            if (target != null)
            {
                target.TakeDamage(m_damage);

                BulletManager.UnRegisterBossBullet();

                TimeManager.timeScale = 1.0f;
                GameObject.Destroy(gameObject);
            }
        }
    }
}
