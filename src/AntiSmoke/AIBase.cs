namespace AntiSmoke
{
	using UnityEngine;

	public partial class AIBase : MonoBehaviour {
		
		public int MaxHp;
		public int m_CurrentHp;


		

		public virtual void Init()
		{
			m_CurrentHp = MaxHp;
			// Sets both the bar's max and current value to MaxHp.
			GetComponentInChildren<HPBar>().hp = GetComponentInChildren<HPBar>().maxHp = m_CurrentHp;
		}

		

		/// <summary>
		/// Reached by the player's raycast through SendMessage; a monster whose hp is gone takes no more hits.
		/// </summary>
		public void OnHit(int damage)
		{
			if (m_CurrentHp <= 0) return;
			m_CurrentHp -= damage;
			GetComponentInChildren<HPBar>().hp = m_CurrentHp;

			if (m_CurrentHp <= 0)
			{
				OnDead();
			}
		}

		protected virtual void OnDead()
		{
			GameManager.Instance.OnMonsterDead(gameObject);
		}
	}
}
