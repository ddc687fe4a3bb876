/*
 * Controls a monster's shooting, bubble and death. AutoShoot randomly sets IsShooting, which
 * MonsterAnimator turns into an attack animation, and ShootEvent spawns the bullet. While
 * MonsterProperty reports the monster in a bubble, shooting is blocked and the bubble mesh is
 * shown. On death it shrinks the bubble, hides the mesh and after 1.5 s tells the spawner, the
 * boss and MonsterManager before destroying itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ShootGerm
{
	public class MonsterController : MonoBehaviour
	{
		public GameObject bulletPrefab;

		public Transform bulletShootPos;

		public bool canShoot;

		public GameObject bubble;

		public GameObject monsterMesh;

		private MonsterProperty _property;

		// True while AutoShoot runs or Start is still to begin it; OnDisable clears it.
		private bool _hasShot = true;

		private bool _isShooting;

		private bool hasDead;

		private AudioSource m_audio;

		[SerializeField]
		private AudioClip shootClip;

		[SerializeField]
		private AudioClip deadClip;

		public MonsterProperty Property
		{
			get
			{
				if (_property == null)
				{
					_property = GetComponent<MonsterProperty>();
				}
				return _property;
			}
		}

		public bool IsShooting
		{
			get
			{
				return _isShooting;
			}
			set
			{
				_isShooting = value;
			}
		}

		private void Awake()
		{
			m_audio = GetComponent<AudioSource>();
		}

		private void Start()
		{
			MonsterManager.RegisterMonster(gameObject);
			canShoot = true;
			_hasShot = true;
			_isShooting = false;
			bubble.SetActive(false);
			StartCoroutine(AutoShoot(Property.AttackFrequence));
		}

		/// <summary>
		/// OnEnable runs before Start on the first activation, when _hasShot is still true, so
		/// AutoShoot is not started twice.
		/// </summary>
		private void OnEnable()
		{
			canShoot = true;
			_isShooting = false;
			hasDead = false;
			bubble.SetActive(false);
			if (!_hasShot)
			{
				StartCoroutine(AutoShoot(Property.AttackFrequence));
			}
			_hasShot = true;
		}

		private void OnDisable()
		{
			_hasShot = false;
			StopAllCoroutines();
		}

		private void Update()
		{
			// canShoot doubles as the bubble-visible state, so the bubble is toggled only when
			// isInBubble changes.
			if (!_property.IsDead)
			{
				if (canShoot && _property.isInBubble)
				{
					canShoot = false;
					bubble.SetActive(true);
				}
				else if (!canShoot && !_property.isInBubble)
				{
					canShoot = true;
					bubble.SetActive(false);
				}
			}
			if (_property.IsDead && !hasDead)
			{
				canShoot = false;
				hasDead = true;
				StartCoroutine(BubbleFadeOut(0.5f));
				monsterMesh.SetActive(false);
				m_audio.PlayOneShot(deadClip);
				// The 1.5 s delay lets the fade and death sound finish before the object is
				// destroyed.
				Invoke("OnDead", 1.5f);
			}
		}

		private IEnumerator BubbleFadeOut(float fadeTime)
		{
			float timer = 0f;
			Vector3 originScale = bubble.transform.localScale;
			while (timer < fadeTime)
			{
				timer += Time.deltaTime;
				// With fadeTime 0.5, the scale is halved at timer 0.25. Lerp clamps t at 1, so an
				// overshooting last step still ends at zero.
				bubble.transform.localScale = Vector3.Lerp(originScale, Vector3.zero, timer / fadeTime);
				yield return null;
			}
		}

		private IEnumerator AutoShoot(float frequence)
		{
			// A random start delay of 0.5 to 2 s keeps monsters spawned together from rolling in
			// step.
			yield return new WaitForSeconds(Random.Range(0.5f, 2f));
			while (true)
			{
				// Every frequence seconds one roll is made against AttackChance. A pending request
				// is not stacked.
				if (canShoot && !_isShooting && Random.value < _property.AttackChance)
				{
					_isShooting = true;
				}
				yield return new WaitForSeconds(frequence);
			}
		}

		public void OnDead()
		{
			Object.FindObjectOfType<MonsterSpawner>().OnMonsterDead(gameObject);
			BossController.instance.OnMonsterDead();
			MonsterManager.UnRegisterMonster(gameObject);
			Object.Destroy(gameObject);
		}

		public void ShootEvent()
		{
			OnShoot();
		}

		private void OnShoot()
		{
			// Bullet stats are copied from MonsterProperty, and the bullet aims at the left
			// camera's current position.
			GameObject obj = Object.Instantiate(bulletPrefab);
			obj.transform.parent = null;
			obj.transform.localScale = Vector3.one;
			Bullet bullet = obj.GetComponent<Bullet>();
			bullet.m_damage = _property.Power;
			bullet.m_speed = _property.BulletSpeed;
			bullet.m_maxHp = _property.BulletHp;
			obj.transform.position = bulletShootPos.position;
			obj.transform.forward = HVRCORE.HVRLayoutCore.m_LeftCamObj.position - bulletShootPos.position;
			m_audio.PlayOneShot(shootClip);
		}
	}
}
