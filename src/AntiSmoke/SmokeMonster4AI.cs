/*
 * Drives a boss that keeps two SmokeMonster3 minions at spwanPos1 and spwanPos2, replaces both
 * every spawnDelta seconds, and attacks the player directly once per such cycle. The attack sends
 * damage straight to the player's OnHit when the Shot clip ends, so the shield blocks it, and
 * killing both minions turns that shield on. On death the boss clears its minions along with
 * itself.
 */
namespace AntiSmoke
{
	using System.Collections.Generic;
	using UnityEngine;

	public class SmokeMonster4AI : AIBase {
		public Transform spwanPos1;
		public Transform spwanPos2;
		public GameObject Monster3Pref;
		public int damage = 25;
		public float spawnDelta = 10.0f;
		public float shotDelta = 8.0f;
		public ParticleSystem ShotParticle;
		public ParticleSystem DeadParticle;
		public AudioClip deadClip;

		
		private List<GameObject> spawnedMonster3 = new List<GameObject>();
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
			SpawnMonster3();
			timer = 0;
		}

		private void Shot()
		{
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			if (info.IsName("Shot"))
			{
				if (info.normalizedTime > 0.6f && !ShotParticle.isPlaying)
				{
					ShotParticle.Play(true);
				}
				// No projectile is used: damage lands on the player at 95% of the clip, whatever
				// the aim.
				if (info.normalizedTime > 0.95f)
				{
					AIManager.Instance.PlayerTransform.SendMessage("OnHit", damage);
					ChangeState(0);
				}
			}
			else
			{
				animator.SetInteger("State", 100);
			}
		}




		private void Idle_Enter(StateParam param)
		{
			animator.SetInteger("State", 0);
		}
		private void Idle_Update(float delta)
		{
			// The timer keeps running through Shot_Update too, so with spawnDelta 10 and shotDelta
			// 8 the boss attacks at 8 s, respawns minions and rearms at 10 s, and then repeats.
			timer += delta;
			if(timer > spawnDelta)
			{
				timer = 0;
				hasShot = false;
				SpawnMonster3();
			}

			if (!hasShot && timer > shotDelta)
			{
				hasShot = true;
				ChangeState(100);
			}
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
			for(int i = spawnedMonster3.Count - 1; i > -1; --i)
			{
				GameObject m = spawnedMonster3[i];
				// Walking backwards keeps the remaining indices valid while items are removed.
				spawnedMonster3.Remove(m);
				Destroy(m);
			}
			GameManager.Instance.BGM.PlayOneShot(deadClip, 0.7f);
			ChangeState(110);
		}

		public void OnMonster3Dead(GameObject o)
		{
			spawnedMonster3.Remove(o);
			// Only the last minion's death opens the shield; a fresh pair from SpawnMonster3
			// resets the count.
			if(spawnedMonster3.Count <= 0)
			{
				GameManager.Instance.player.OnShield();
			}
		}

		private void SpawnMonster3()
		{
			for (int i = spawnedMonster3.Count - 1; i > -1; --i)
			{
				GameObject m = spawnedMonster3[i];
				spawnedMonster3.Remove(m);
				Destroy(m);
			}
			GameObject go = GameObject.Instantiate(Monster3Pref);
			go.transform.position = spwanPos1.position;
			go.transform.rotation = spwanPos1.rotation;
			// Each minion gets a back reference so its death reaches OnMonster3Dead.
			go.GetComponent<SmokeMonster3AI>().monster4 = this;
			spawnedMonster3.Add(go);

			go = GameObject.Instantiate(Monster3Pref);
			go.transform.position = spwanPos2.position;
			go.transform.rotation = spwanPos2.rotation;
			go.GetComponent<SmokeMonster3AI>().monster4 = this;
			spawnedMonster3.Add(go);
		}
	}
}
