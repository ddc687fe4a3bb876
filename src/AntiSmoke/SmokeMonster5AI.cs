/*
 * Drives a monster that teleports between AIManager's move points. State 100 waits a second and
 * fires a four-bullet burst at the end of its Shot clip, and state 0 idles for tpDelta seconds.
 * State 101 hides the monster, moves it and turns it toward the player before it shoots again. The
 * states share one timer, reset on each entry.
 */
namespace AntiSmoke
{
	using UnityEngine;

	public class SmokeMonster5AI : AIBase {
		public GameObject BulletPref;
		public Transform ShotPos;
		public float tpDelta = 3.5f;
		public ParticleSystem ShotParticle;
		public ParticleSystem DeadParticle;
		public ParticleSystem TpParticle;
		public GameObject[] RendererObjects;
		public AudioClip shotClip;
		public AudioClip deadClip;
		public AudioClip tpClip;
		private Transform[] m_MoveTransforms;
		private int m_CurrentPos = 0;
		private float timer = 0;
		private CapsuleCollider capsule;
		// Use this for initialization
		void Start () {
			Init();
			RegistState(0, Idle_Enter, Idle_Update);
			RegistState(100, Shot_Enter, Shot_Update);

			RegistState(101, Tp_Enter, Tp_Update);
			RegistState(110, Dead_Enter, Dead_Update);
			ChangeState(100);
		}
		
		public override void Init()
		{
			base.Init();
			m_MoveTransforms = AIManager.Instance.m_MoveTransforms;

			m_CurrentPos = UnityEngine.Random.Range(0, m_MoveTransforms.Length);
			transform.position = m_MoveTransforms[m_CurrentPos].position;
			Vector3 view = AIManager.Instance.PlayerTransform.position - transform.position;
			view.y = 0.0f;
			transform.forward = view;

			ShotParticle.Stop(true);
			DeadParticle.Stop(true);
			TpParticle.Stop(true);
			capsule = GetComponent<CapsuleCollider>();
		}





		/// <summary>
		/// Picks a random point other than the current one: a repeat is bumped up by one, and
		/// running past the end falls back to the second-to-last; with five points, current 4 and a
		/// roll of 4 give 5, then 3.
		/// </summary>
		private int PopNextPosition()
		{
			int next = UnityEngine.Random.Range(0, m_MoveTransforms.Length);
			if(m_CurrentPos == next)
			{
				next += 1;
			}
			if (next >= m_MoveTransforms.Length)
			{
				next = m_MoveTransforms.Length - 2;
			}

			return next;
		}


		private void Shot()
		{
			// The one-second wait after each entry into the shot state delays the burst after a
			// teleport.
			if (timer > 1.0f)
			{
				AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
				if (info.IsName("Shot"))
				{
					// Bullets only leave once the clip is 99% through, and then idle starts.
					if (info.normalizedTime > 0.99f)
					{
						ShotParticle.Play(true);
						for(int i = 0;i < 4; ++i)
						{
							GameObject bullet = GameObject.Instantiate(BulletPref);
							bullet.transform.position = ShotPos.position;
							bullet.transform.forward = AIManager.RandomShotTowards(ShotPos);
						}
						GameManager.Instance.BGM.PlayOneShot(shotClip, 0.7f);
						ChangeState(0);
					}
				}
				else
				{
					animator.SetInteger("State", 100);
				}
			}
		}




		private void Idle_Enter(StateParam param)
		{
			animator.SetInteger("State", 0);
			timer = 0;
		}
		private void Idle_Update(float delta)
		{
			timer += delta;
			if (timer > tpDelta)
			{
				ChangeState(101);
			}
		}


		private void Tp_Enter(StateParam param)
		{
			animator.SetInteger("State", 0);
			timer = 0;
			m_CurrentPos = PopNextPosition();
			TpParticle.Play(true);
			// With the collider off and the renderers hidden, raycasts pass through the monster
			// while it is away.
			capsule.enabled = false;
			for(int i = 0;i < RendererObjects.Length; ++i)
			{
				RendererObjects[i].SetActive(false);
			}
			GameManager.Instance.BGM.PlayOneShot(tpClip, 0.7f);
		}
		private void Tp_Update(float delta)
		{
			timer += delta;
			// After 0.3 s the monster reappears at the chosen point, facing the player on the
			// horizontal plane.
			if(timer > 0.3f)
			{
				transform.position = m_MoveTransforms[m_CurrentPos].position;
				Vector3 view = AIManager.Instance.PlayerTransform.position - transform.position;
				view.y = 0.0f;
				transform.forward = view;
				capsule.enabled = true;
				for (int i = 0; i < RendererObjects.Length; ++i)
				{
					RendererObjects[i].SetActive(true);
				}
				ChangeState(100);
			}
		}


		private void Shot_Enter(StateParam param)
		{
			timer = 0;
		}

		private void Shot_Update(float delta)
		{
			timer += delta;
			Shot();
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
			// Base OnDead reports the kill to GameManager, and destruction follows 1.5 s into
			// state 110.
			ChangeState(110);
		}
	}
}
