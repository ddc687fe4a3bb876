/*
 * Drives a stationary minion that waits shotDelta seconds in state 0, then in state 100 plays its
 * Shot clip and fires one bullet, and then returns to waiting. Its death reports to the
 * SmokeMonster4AI that spawned it instead of to GameManager.
 */
namespace AntiSmoke
{
	using UnityEngine;

	public class SmokeMonster3AI : AIBase {
		public GameObject BulletPref;
		public Transform ShotPos;
		public float shotDelta = 2.5f;
		public ParticleSystem ShotParticle;
		public ParticleSystem DeadParticle;
		public AudioClip shotClip;
		public AudioClip deadClip;
		[HideInInspector]
		public SmokeMonster4AI monster4;
		
		private bool hasShot = false;
		private float timer = 0;
		// Use this for initialization
		void Start () {
			Init();
			RegistState(0, Idle_Enter, Idle_Update);
			RegistState(100, null, Shot_Update);
			RegistState(110, Dead_Enter, Dead_Update);

			ChangeState(0);
		}
		
		public override void Init()
		{
			base.Init();
			ShotParticle.Stop(true);
			DeadParticle.Stop(true);
		}

		private void Shot()
		{
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			if (info.IsName("Shot"))
			{
				// hasShot lets the bullet leave only once, at 20% of the clip; the body then turns
				// to the bullet's direction.
				if (info.normalizedTime > 0.2f && !hasShot)
				{
					hasShot = true;
					GameObject bullet = GameObject.Instantiate(BulletPref);
					bullet.transform.position = ShotPos.position;
					bullet.transform.forward = AIManager.RandomShotTowards(ShotPos);
					transform.forward = bullet.transform.forward;
					GameManager.Instance.BGM.PlayOneShot(shotClip, 0.7f);
				}
				if (info.normalizedTime > 0.95f)
				{
					hasShot = false;
					ChangeState(0);
				}
			}
			else
			{
				ShotParticle.Play(true);
				animator.SetInteger("State", 100);
			}
		}




		private void Idle_Enter(StateParam param)
		{
			timer = 0;
			animator.SetInteger("State", 0);
		}
		private void Idle_Update(float delta)
		{
			timer += delta;
			// With shotDelta 2.5, a shot starts about every 2.5 s plus the length of the Shot
			// clip.
			if (timer > shotDelta)
			{
				ChangeState(100);
				timer = 0;
			}
		}


		private void Shot_Update(float delta)
		{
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
			GameManager.Instance.BGM.PlayOneShot(deadClip, 0.7f);
			// The base OnDead is not called, so minion deaths never advance GameManager's index;
			// monster4 drops the minion from its list, which can open the player's shield.
			monster4.OnMonster3Dead(gameObject);
			ChangeState(110);
		}
	}
}
