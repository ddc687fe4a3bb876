/*
 * Drives a monster that rolls between AIManager's move points, bouncing at the ends, and fires at
 * most MaxBullet bullets per roll before a reload. States are registered by id with enter and
 * update callbacks: 100 rolls and shoots, 101 reloads, and 110 plays the death. The animator's
 * integer State parameter requests a clip, and each step reads the current clip name and its
 * normalizedTime to time movement, firing and transitions.
 */
namespace AntiSmoke
{
	using UnityEngine;

	public class SmokeMonster2AI : AIBase
	{
		public GameObject BulletPref;
		public Transform ShotPos;
		public float MoveTime = 2.5f;
		public int MaxBullet = 1;
		public ParticleSystem ShotParticle;
		public ParticleSystem DeadParticle;
		public AudioClip shotClip;
		public AudioClip deadClip;


		private int m_CurrentBullet = 0;
		private Transform[] m_MoveTransforms;
		private int m_CurrentPos = 0;
		private int m_CurrentMoveDir = 0;
		private int m_NextPos = 0;
		private float timer = 0;
		private CapsuleCollider capsule;
		// Use this for initialization
		void Start()
		{
			Init();
			RegistState(100, Shot_Enter, Shot_Update);

			RegistState(101, null, Reload_Update);
			RegistState(110, Dead_Enter, Dead_Update);
			ChangeState(100);
		}

		public override void Init()
		{
			base.Init();
			m_MoveTransforms = AIManager.Instance.m_MoveTransforms;
			m_CurrentPos = UnityEngine.Random.Range(0, m_MoveTransforms.Length);
			m_NextPos = m_CurrentPos;
			transform.position = m_MoveTransforms[m_CurrentPos].position;
			transform.rotation = m_MoveTransforms[m_CurrentPos].rotation;
			m_CurrentMoveDir = UnityEngine.Random.value > 0.5f ? 1 : -1;

			m_CurrentBullet = MaxBullet;

			ShotParticle.Stop(true);
			DeadParticle.Stop(true);
			capsule = GetComponent<CapsuleCollider>();
		}





		/// <summary>
		/// Steps one index in the walking direction and reflects at either end: with four points,
		/// from 3 going +1 the result is 2 and the direction flips to -1; from 0 going -1 it is 1.
		/// </summary>
		private int PopNextPosition()
		{
			int next = m_CurrentPos + m_CurrentMoveDir;
			if (next < 0)
			{
				next = 1;
				m_CurrentMoveDir *= -1;
			}
			if (next >= m_MoveTransforms.Length)
			{
				next = m_MoveTransforms.Length - 2;
				m_CurrentMoveDir *= -1;
			}

			return next;
		}


		private void Shot()
		{
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			if (info.IsName("Roll"))
			{
				if (info.normalizedTime > 0.88f && m_CurrentBullet > 0)
				{
					m_CurrentBullet--;
					GameObject bullet = GameObject.Instantiate(BulletPref);
					bullet.transform.position = ShotPos.position;
					bullet.transform.forward = AIManager.RandomShotTowards(ShotPos);
					GameManager.Instance.BGM.PlayOneShot(shotClip, 0.7f);
				}
				if (info.normalizedTime > 0.95f)
				{
					ChangeState(101);
				}
			}
			else
			{
				animator.SetInteger("State", 100);
			}
		}


		private void Reload()
		{

			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			if (info.IsName("Reload"))
			{
				if (info.normalizedTime > 0.95f)
				{
					// The magazine refills only when the Reload clip is nearly done, and then
					// rolling resumes.
					m_CurrentBullet = MaxBullet;
					animator.SetInteger("State", 0);
					ChangeState(100);
				}
			}
			else
			{
				animator.SetInteger("State", 101);
			}
		}


		private void Shot_Enter(StateParam param)
		{
			// If the monster already sits on its target point, a new target is chosen so the next
			// roll actually moves.
			if (Vector3.Distance(transform.position, m_MoveTransforms[m_NextPos].position) < 0.1f)
			{
				m_NextPos = PopNextPosition();
				timer = 0;
			}
		}

		private void Shot_Update(float delta)
		{
			timer += delta;
			// The 0.1 arrival threshold is in world units.
			float distance = Vector3.Distance(transform.position, m_MoveTransforms[m_NextPos].position);

			if (distance > 0.1f)
			{
				AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
				if (info.IsName("Roll"))
				{
					// The collider is halved while rolling and restored to full height after 70%
					// of the clip.
					capsule.center = Vector3.up * 0.5f;
					capsule.height = 1.0f;
					if (info.normalizedTime < 0.75f)
					{
						// Movement only runs in the first 75% of the roll; with MoveTime 2.5 and
						// timer 1.25 the monster is halfway between points.
						transform.position = Vector3.Lerp(m_MoveTransforms[m_CurrentPos].position,
							m_MoveTransforms[m_NextPos].position, timer / MoveTime);
						Vector3 view = AIManager.Instance.PlayerTransform.position - transform.position;
						view.y = 0.0f;
						transform.rotation = Quaternion.LookRotation(view, Vector3.up);
					}


					// Firing waits until the roll is past 88%, and m_CurrentBullet stops repeats
					// on later frames of the same roll.
					if (info.normalizedTime > 0.88f && m_CurrentBullet > 0)
					{
						m_CurrentBullet--;
						GameObject bullet = GameObject.Instantiate(BulletPref);
						ShotParticle.Play(true);
						bullet.transform.position = ShotPos.position;
						bullet.transform.forward = AIManager.RandomShotTowards(ShotPos);
						GameManager.Instance.BGM.PlayOneShot(shotClip, 0.7f);
					}
					if(info.normalizedTime > 0.7f)
					{
						capsule.center = Vector3.up;
						capsule.height = 2.0f;
					}
					if (info.normalizedTime > 0.95f)
					{
						ChangeState(101);
					}
				}
				else
				{
					animator.SetInteger("State", 100);
				}
			}
			else
			{
				// Within 0.1 of the target, that point becomes the start, the lerp timer restarts,
				// and the next target follows the bounce rule.
				m_CurrentPos = m_NextPos;
				timer = 0;
				m_NextPos = PopNextPosition();
			}
		}

		private void Reload_Update(float delta)
		{
			Reload();
		}


		private void Dead_Enter(StateParam param)
		{
			DeadParticle.Play(true);
			animator.SetInteger("State", 110);
			timer = 0;
		}

		private void Dead_Update(float delta)
		{
			timer += delta;
			if (timer > 1.5f)
			{
				Destroy(gameObject);
			}
		}

		protected override void OnDead()
		{
			base.OnDead();
			GameManager.Instance.BGM.PlayOneShot(deadClip, 0.7f);
			// Death notifies GameManager through the base call, and the object is destroyed 1.5
			// seconds into state 110.
			ChangeState(110);
		}
	}
}
