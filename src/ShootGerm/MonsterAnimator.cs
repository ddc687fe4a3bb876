/*
 * Drives a monster's animators from the state in MonsterProperty and MonsterController. Each frame
 * it matches animator speed to TimeManager.timeScale, plays the hit animation once per bubble,
 * turns the controller's IsShooting flag into an attack trigger and fires the death trigger.
 */
using UnityEngine;

namespace ShootGerm
{
	public class MonsterAnimator : MonoBehaviour
	{
		public Animator deadAnimator;

		private Animator m_animator;

		private MonsterProperty m_property;

		private MonsterController m_controller;

		private bool hasHitted;

		private void Awake()
		{
			m_animator = GetComponent<Animator>();
			m_property = GetComponent<MonsterProperty>();
			m_controller = GetComponent<MonsterController>();
		}

		/// <summary>
		/// Pooled or re-enabled monsters are sent back to idle and can react to hits again.
		/// </summary>
		private void OnEnable()
		{
			hasHitted = false;
			if (m_animator)
			{
				if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("idle"))
				{
					m_animator.SetTrigger("idle");
				}
			}
			if (deadAnimator && !deadAnimator.GetCurrentAnimatorStateInfo(0).IsName("idle"))
			{
				deadAnimator.SetTrigger("idle");
			}
		}

		private void Update()
		{
			m_animator.speed = TimeManager.timeScale;
			deadAnimator.speed = TimeManager.timeScale;
			// A monster in its dead state takes no further triggers.
			AnimatorStateInfo currentAnimatorStateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
			if (currentAnimatorStateInfo.IsName("dead"))
			{
				return;
			}
			if (currentAnimatorStateInfo.IsName("idle") && !m_property.IsDead)
			{
				if (!m_property.isInBubble)
				{
					// The hit flag is cleared only when the bubble ends, so a bubble that lasts
					// several frames triggers "hitted" just once.
					hasHitted = false;
				}
				if (m_property.isInBubble && !hasHitted)
				{
					hasHitted = true;
					m_animator.SetTrigger("hitted");
				}
				if (m_controller.IsShooting)
				{
					// The flag is consumed here, so each request set by AutoShoot yields one
					// attack animation.
					m_controller.IsShooting = false;
					m_animator.SetTrigger("attack");
				}
			}
			if (m_property.IsDead && deadAnimator)
			{
				deadAnimator.SetTrigger("dead");
			}
		}
	}
}
