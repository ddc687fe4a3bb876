/*
 * Loads a monster's stats from MonsterPropertyConfig by id and tracks its hp and bubble state.
 * Each accepted hit lowers hp and opens or extends a bubble, during which isInBubble is true.
 * After an accepted hit, further hits are ignored for the player's attack frequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ShootGerm
{
	public class MonsterProperty : MonoBehaviour, IDamageTakable
	{
		public string id;

		private string m_name;

		private string m_type;

		private int m_Hp;

		private int m_power;

		private int m_bulletHp;

		private float m_attackFrequence;

		private float m_attackChance;

		private float m_bubbleTime;

		private float m_bulletSpeed;

		private int m_currentHp;

		private float m_currentBubbleTime;

		private float hitDeltaTime;

		private bool beingHit;

		public bool isInBubble;

		public string Name
		{
			get
			{
				return m_name;
			}
		}

		public string monsterType
		{
			get
			{
				return m_type;
			}
		}

		public int Hp
		{
			get
			{
				return m_Hp;
			}
		}

		public int Power
		{
			get
			{
				return m_power;
			}
		}

		public int BulletHp
		{
			get
			{
				return m_bulletHp;
			}
		}

		public float AttackFrequence
		{
			get
			{
				return m_attackFrequence;
			}
		}

		public float AttackChance
		{
			get
			{
				return m_attackChance;
			}
		}

		public float BubbleTime
		{
			get
			{
				return m_bubbleTime;
			}
		}

		public float BulletSpeed
		{
			get
			{
				return m_bulletSpeed;
			}
		}

		public bool IsDead
		{
			get
			{
				return m_currentHp <= 0;
			}
		}

		private void Awake()
		{
			MonsterPropertyData.MonsterPropertyDetail detail = MonsterPropertyConfig.GetDetail(id);
			m_name = detail.name;
			m_type = detail.type;
			m_Hp = detail.Hp;
			m_power = detail.power;
			m_bulletHp = detail.bulletHp;
			m_attackFrequence = detail.attackFrequence;
			m_attackChance = detail.attackChance;
			m_bubbleTime = detail.bubbleTime;
			m_bulletSpeed = detail.bulletSpeed;
			isInBubble = false;
			beingHit = false;
			// The hit cooldown is the attack frequence of player config "1", so one player shot
			// cannot damage the monster on several frames.
			hitDeltaTime = PlayerPropertyConfig.GetDetail("1").attackFrequence;
		}

		public void TakeDamage(int damage)
		{
			if (!IsDead && !beingHit)
			{
				beingHit = true;
				Invoke("HitDeltaTimer", hitDeltaTime);
				m_currentHp -= damage;
				// Resetting the timer extends a running bubble. With bubbleTime 2, hits at 0 s and
				// 1.5 s keep it open until 3.5 s.
				m_currentBubbleTime = 0f;
				if (!isInBubble)
				{
					// Only one BubbleControl runs at a time. Later hits reset the timer instead of
					// starting another.
					isInBubble = true;
					StartCoroutine(BubbleControl());
				}
			}
		}

		private void HitDeltaTimer()
		{
			beingHit = false;
		}

		/// <summary>
		/// Hp and the bubble reset on every enable. OnDisable stops BubbleControl, which would
		/// otherwise leave isInBubble set.
		/// </summary>
		private void OnEnable()
		{
			isInBubble = false;
			m_currentHp = m_Hp;
		}

		private void OnDisable()
		{
			StopAllCoroutines();
		}

		private IEnumerator BubbleControl()
		{
			while (m_currentBubbleTime < m_bubbleTime)
			{
				m_currentBubbleTime += Time.deltaTime;
				yield return null;
			}
			isInBubble = false;
		}
	}
}
