/*
 * Runs the boss fight. Every tpDeltaTime seconds the boss teleports to a random free waypoint and
 * spawns two monsters, but only while no boss bullet is registered in BulletManager. Monster
 * deaths reported through OnMonsterDead count toward a shot, and each shot fires a bullet at the
 * player. Each destroyed boss bullet costs one hp. Update notices hp reaching zero exactly once
 * and ends the fight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ShootGerm
{
	public class BossController : MonoBehaviour
	{
		public Transform player;

		public GameObject bulletPrefab;

		public Transform bulletShootPos;

		public int maxHp = 3;

		/// <summary>
		/// Monster kills needed per boss shot. The counter resets to zero after each shot.
		/// </summary>
		public int ShotNeedkill = 5;

		public float tpDeltaTime;

		public Transform[] bossWaypoint;

		public Transform[] monsterSpawnpoint;

		public GameObject keyPreb;

		public bool isLastGame;

		private Transform currentWaypoint;

		private int currentKill;

		private int m_currentHp;

		private AudioSource m_audio;

		[SerializeField]
		private AudioClip shootClip;

		[SerializeField]
		private AudioClip deadClip;

		[SerializeField]
		private AudioClip spawnClip;

		[SerializeField]
		private AudioClip EscapeClip;

		private bool hasDead;

		private Animator m_animator;

		private Animator m_modelAnimator;

		private Animator m_emojiAnimator;

		/// <summary>
		/// Set in Awake so that monsters can report deaths without a reference of their own.
		/// </summary>
		public static BossController instance;

		public bool Isdead
		{
			get
			{
				return m_currentHp <= 0;
			}
		}

		private void Start()
		{
			m_animator = GetComponent<Animator>();
			m_modelAnimator = transform.Find("Guaiwu_Boss").GetComponent<Animator>();
			m_emojiAnimator = transform.Find("Guaiwu_Boss").Find("Emo").GetComponent<Animator>();
			m_currentHp = maxHp;
			// currentWaypoint is still null here, so the first childless waypoint is chosen. There
			// must be at least one, or indexing the empty list throws.
			currentWaypoint = GetAvailableWaypoint()[0];
			transform.position = currentWaypoint.position;
			Vector3 view = player.position - transform.position;
			view.y = 0f;
			transform.forward = view;
			// Every waypoint is turned in advance to face the player on the horizontal plane.
			for (int i = 0; i < bossWaypoint.Length; i++)
			{
				Vector3 waypointView = player.position - bossWaypoint[i].position;
				waypointView.y = 0f;
				bossWaypoint[i].forward = waypointView;
			}
			StartCoroutine(TpSkill());
		}

		private void Awake()
		{
			instance = this;
			m_audio = GetComponent<AudioSource>();
		}

		private void OnDisable()
		{
			StopAllCoroutines();
		}

		private void Update()
		{
			if (Isdead && !hasDead)
			{
				hasDead = true;
				OnDead();
			}
		}

		/// <summary>
		/// Kills made while a boss bullet is in flight do not count. With ShotNeedkill 5, the fifth
		/// counted kill fires a shot and restarts the count at 0.
		/// </summary>
		public void OnMonsterDead()
		{
			if (!BulletManager.BossBullet)
			{
				currentKill++;
				if (currentKill >= ShotNeedkill)
				{
					currentKill = 0;
					Shot();
				}
			}
		}

		private void OnDead()
		{
			MonsterManager.DestroyAllMonster();
			MonsterSpawner.instance.StopSpawn();
			keyPreb.SetActive(true);
			// On the last level the 2-second delay lets the dead animation and escape sound play.
			// Otherwise the boss vanishes at once.
			if (isLastGame)
			{
				Object.FindObjectOfType<UnlockLevel>().Unlock();
				m_animator.SetTrigger("dead");
				m_audio.PlayOneShot(EscapeClip);
				Object.Destroy(gameObject, 2f);
			}
			else
			{
				Object.Destroy(gameObject);
			}
		}

		private void Shot()
		{
			if (!Isdead)
			{
				GameObject ball = Object.Instantiate(bulletPrefab);
				ball.transform.parent = null;
				ball.transform.localScale = Vector3.one;
				ball.transform.position = bulletShootPos.position;
				ball.transform.forward = player.position - bulletShootPos.position;
				m_audio.PlayOneShot(shootClip);
				m_modelAnimator.SetTrigger("attack");
				m_emojiAnimator.SetTrigger("angryEmo");
			}
		}

		public void OnBulletDestroy()
		{
			OnAttacked();
		}

		/// <summary>
		/// Hp can drop below zero. Isdead only tests for &lt;= 0.
		/// </summary>
		public void OnAttacked()
		{
			m_currentHp--;
			m_modelAnimator.SetTrigger("attacked");
			m_emojiAnimator.SetTrigger("hittedEmo");
		}

		/// <summary>
		/// The boss bullet is checked both before and after the 0.3 s teleport animation, so a
		/// bullet fired during the animation cancels the move.
		/// </summary>
		private IEnumerator TpSkill()
		{
			while (!Isdead)
			{
				yield return new WaitForSeconds(tpDeltaTime);
				if (!Isdead && BulletManager.BossBullet == null)
				{
					List<Transform> availWaypoint = GetAvailableWaypoint();
					// When no free waypoint exists, the boss stays put until the next interval.
					if (availWaypoint.Count <= 0 || BulletManager.BossBullet != null)
					{
						continue;
					}
					// The integer Random.Range excludes its upper bound, so any index in the list
					// can be picked.
					Transform t = availWaypoint[Random.Range(0, availWaypoint.Count)];
					m_emojiAnimator.SetTrigger("tauntEmo");
					m_animator.SetTrigger("tp");
					yield return new WaitForSeconds(0.3f);
					if (!Isdead && BulletManager.BossBullet == null)
					{
						SpawnMonsters();
						transform.position = t.position;
						currentWaypoint = t;
						Vector3 view = player.position - transform.position;
						view.y = 0f;
						transform.forward = view;
					}
				}
			}
		}

		private void SpawnMonsters()
		{
			foreach (Transform point in monsterSpawnpoint)
			{
				Vector3 view = player.position - point.position;
				view.y = 0f;
				point.forward = view;
			}
			// Two spawn points are picked. If they collide, the second moves to the next one and
			// wraps around: with 4 points, 3 and 3 become 3 and 0. With a single point, both
			// monsters share it.
			int first = Random.Range(0, monsterSpawnpoint.Length);
			Transform spawnpoint = monsterSpawnpoint[first];
			MonsterSpawner.instance.Spawn(currentWaypoint, spawnpoint.position);
			int second = Random.Range(0, monsterSpawnpoint.Length);
			if (first == second)
			{
				second = second + 1 < monsterSpawnpoint.Length ? second + 1 : 0;
			}
			spawnpoint = monsterSpawnpoint[second];
			MonsterSpawner.instance.Spawn(currentWaypoint, spawnpoint.position);
			m_audio.PlayOneShot(spawnClip);
		}

		/// <summary>
		/// Waypoints that have child objects are skipped, as is the current one, so a teleport
		/// always moves the boss somewhere else.
		/// </summary>
		private List<Transform> GetAvailableWaypoint()
		{
			List<Transform> list = new List<Transform>();
			for (int i = 0; i < bossWaypoint.Length; i++)
			{
				if (bossWaypoint[i].childCount <= 0 && bossWaypoint[i] != currentWaypoint)
				{
					list.Add(bossWaypoint[i]);
				}
			}
			return list;
		}
	}
}
