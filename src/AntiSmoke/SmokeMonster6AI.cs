/*
 * Drives a stationary monster that alternates between a Shot clip, firing four two-bullet volleys
 * that switch between ShotPos1 and ShotPos2, and a Reload clip. States 100 and 101 hand over to
 * each other when their clip passes 99%, and state 110 destroys the object one second after death.
 */
namespace AntiSmoke
{
	using UnityEngine;

	public class SmokeMonster6AI : AIBase {
		public GameObject BulletPref;
		public Transform ShotPos1;
		public Transform ShotPos2;

		public ParticleSystem ShotParticle1;
		public ParticleSystem ShotParticle2;
		public ParticleSystem ReloadParticle;
		public ParticleSystem DieParticle;
		public AudioClip shotClip;
		public AudioClip deadClip;

		
		private float timer = 0;
		private int shotState = 0;
		// Use this for initialization
		void Start () {
			Init();
			RegistState(100, Shot_Enter, Shot_Update);

			RegistState(101, Reload_Enter, Reload_Update);
			RegistState(110, Dead_Enter, Dead_Update);

			ChangeState(100);
			// Plays the reload particle once, 1.05 s after start, independent of the state
			// machine.
			Invoke("ShowReloadParticle", 1.05f);
		}

		private void ShowReloadParticle()
		{
			ReloadParticle.Play(true);
		}

		public override void Init()
		{
			base.Init();
			ShotParticle1.Stop(true);
			ShotParticle2.Stop(true);
			ReloadParticle.Stop(true);
			DieParticle.Stop(true);
		}

		private void Shot()
		{
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			if (info.IsName("Shot"))
			{
				// shotState counts volleys fired, from 0 to 4, and is reset in Shot_Enter, so each
				// threshold fires once per cycle: 15% from ShotPos1, 26% from ShotPos2, 51.5% from
				// ShotPos1, 76.7% from ShotPos2.
				if(shotState == 0 && info.normalizedTime > 0.15f)
				{
					ShotParticle1.Play(true);
					GameManager.Instance.BGM.PlayOneShot(shotClip, 0.7f);
					for(int i = 0;i < 2; ++i)
					{
						GameObject bullet = GameObject.Instantiate(BulletPref);
						bullet.transform.position = ShotPos1.position;
						bullet.transform.forward = AIManager.RandomShotTowards(ShotPos1);
					}
					// The checks run in sequence within one call, so a frame that jumps from 10%
					// to 30% fires both the first and second volleys.
					++shotState;
				}
				if (shotState == 1 && info.normalizedTime > 0.26f)
				{
					ShotParticle2.Play(true);
					GameManager.Instance.BGM.PlayOneShot(shotClip, 0.7f);
					for (int i = 0; i < 2; ++i)
					{
						GameObject bullet = GameObject.Instantiate(BulletPref);
						bullet.transform.position = ShotPos2.position;
						bullet.transform.forward = AIManager.RandomShotTowards(ShotPos2);
					}
					++shotState;
				}
				if(shotState == 2 && info.normalizedTime > 0.515f)
				{
					ShotParticle1.Play(true);
					GameManager.Instance.BGM.PlayOneShot(shotClip, 0.7f);
					for (int i = 0; i < 2; ++i)
					{
						GameObject bullet = GameObject.Instantiate(BulletPref);
						bullet.transform.position = ShotPos1.position;
						bullet.transform.forward = AIManager.RandomShotTowards(ShotPos1);
					}
					++shotState;
				}
				if(shotState == 3 && info.normalizedTime > 0.767f)
				{
					ShotParticle2.Play(true);
					GameManager.Instance.BGM.PlayOneShot(shotClip, 0.7f);
					for (int i = 0; i < 2; ++i)
					{
						GameObject bullet = GameObject.Instantiate(BulletPref);
						bullet.transform.position = ShotPos2.position;
						bullet.transform.forward = AIManager.RandomShotTowards(ShotPos2);
					}
					++shotState;
				}

				// At 99% the cycle hands over to reloading; the fourth volley has already fired by
				// then, because its threshold is lower and is checked earlier in the same call.
				if (info.normalizedTime > 0.99f)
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
				// Reload ends only through the animator; no timer limits it.
				if (info.normalizedTime > 0.99f)
				{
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
			timer = 0;
			shotState = 0;
		}
		private void Shot_Update(float delta)
		{
			timer += delta;
			Shot();
		}

		private void Reload_Enter(StateParam param)
		{
			ReloadParticle.Play(true);
		}
		private void Reload_Update(float delta)
		{
			Reload();
		}


		private void Dead_Enter(StateParam param)
		{
			DieParticle.Play(true);
			animator.SetInteger("State", 110);
			timer = 0;
		}

		private void Dead_Update(float delta)
		{
			timer += delta;
			if (timer > 1.0f)
			{
				Destroy(gameObject);
			}
		}

		protected override void OnDead()
		{
			// Base OnDead reports the kill to GameManager before the death clip and particle
			// start.
			base.OnDead();
			GameManager.Instance.BGM.PlayOneShot(deadClip, 0.7f);
			ChangeState(110);
		}
	}
}
