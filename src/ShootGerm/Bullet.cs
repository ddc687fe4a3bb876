/*
 * Enemy projectile that flies forward, dies after five seconds or when its hit points run out, and
 * damages the player on contact. It registers with BulletManager in Start and unregisters in
 * OnDestroy, so every destruction path passes through the unregister. Incoming damage is throttled
 * by a cooldown read from player config key "1".
 */
using UnityEngine;

namespace ShootGerm
{
    public class Bullet : MonoBehaviour, IDamageTakable
    {
        public int m_damage = 0;
        public float m_speed = 0;
        public int m_maxHp;
        private int m_currentHp;

        private float m_liveTime = 5f;
        private bool beingHit;
        private float hitDelta;

        private void Awake()
        {
            hitDelta = PlayerPropertyConfig.GetDetail("1").attackFrequence;
        }

        private void Start()
        {
            beingHit = false;
            m_liveTime = 5f;
            m_currentHp = m_maxHp;
            BulletManager.RegisterBullet(gameObject);
        }

        private void Update()
        {
            // Movement scales with TimeManager.timeScale, but the lifetime countdown below uses
            // unscaled Time.deltaTime.
            transform.position = transform.position + transform.forward * Time.deltaTime * m_speed * TimeManager.timeScale;

            m_liveTime -= Time.deltaTime;

            if(gameObject.activeSelf)
            {
                if(m_liveTime <= 0 || m_currentHp <= 0)
                {
                    Destroy(gameObject);
                }
             }
        }

        private void OnTriggerEnter(Collider other)
        {
            var playerProperty = other.gameObject.GetComponent<PlayerProperty>();

            if (playerProperty != null)
            {
                playerProperty.TakeDamage(m_damage);
                Object.Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            BulletManager.UnRegisterBullet(gameObject);
        }

        public void TakeDamage(int damage)
        {
            //添加计时器 <-- 防止子弹开始碰撞瞬间减去很多血量
            if (!beingHit)
            {
                m_currentHp -= damage;
                beingHit = true;
                // Calls that arrive within hitDelta are ignored. For example, with hitDelta 0.5, a
                // source that damages every frame removes HP at most twice per second.
                Invoke("HitDeltaTimer", hitDelta);
            }
        }

        private void HitDeltaTimer()
        {
            beingHit = false;
        }
    }
}
