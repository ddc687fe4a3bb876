using UnityEngine;

namespace ShootGerm
{
    /// <summary>
    /// The player's stats from player entry "1" and its current HP. Reaching 0 loses the game,
    /// once.
    /// </summary>
    public class PlayerProperty : MonoBehaviour
    {
        private int m_power;

        private int m_currentHp;

        public int Power
        {
            get
            {
                return m_power;
            }
        }

        public int CurrentHp
        {
            get
            {
                return m_currentHp;
            }
        }

        private void Awake()
        {
            PlayerPropertyData.PlayerPropertyDetail detail = PlayerPropertyConfig.GetDetail("1");
            m_power = detail.power;
            m_currentHp = detail.Hp;
        }

        public void TakeDamage(int damage)
        {
            // A player already at 0 takes no more damage, so OnLose runs only once.
            if (m_currentHp <= 0)
            {
                return;
            }
            m_currentHp -= damage;
            if (m_currentHp <= 0)
            {
                GameManager.instance.OnLose();
            }
        }
    }
}
