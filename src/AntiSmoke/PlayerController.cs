/*
 * Handles the player. Fire input, from the second HVR controller's grip or from Fire1, shoots a
 * rate-limited raycast whose hit object receives OnHit. Enemy attacks arrive through OnHit and
 * lower hp and the HP bar, and zero hp tells GameManager the player died. A shield makes OnHit
 * ignore damage for six seconds; the A key or OnShield opens it.
 */
namespace AntiSmoke
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using HVRCORE;
	public class PlayerController : MonoBehaviour {
		public int MaxHp;
		public int damage = 10;
		public float shotDelta = 0.3f;
		public LayerMask monsterLayerMask;
		public ParticleSystem Gun;
		public GameObject hitParticle;
		public Image HPBar;
		public GameObject shield;
		public AudioClip hitClip;
		public Transform shotPos;

		private int m_CurrentHp = 0;
		private float timer = 0;
		private bool isShieldOn;
		private Coroutine shieldRoutine;
		public bool IsAlive
		{
			get
			{
				return m_CurrentHp > 0;
			}
		}

		// Use this for initialization
		void Start () {
			Init();
			// Uses the second valid controller index only; with fewer than two, or no controller
			// handle, controller stays null and only Fire1 shoots.
			int[] arr = HvrApi.GetControllerHandle() != null ? HvrApi.GetControllerHandle().GetValidIndices() : new int[0];
			for (var j = 0; j < arr.Length; j++)
			{
				var index = arr[j];
				if (j == 1)
				{
					controller = HvrApi.GetControllerHandle().GetControllerByIndex(index);
				}
			}
		}

		private HVRCORE.IController controller;
		// Update is called once per frame
		void Update () {
			if (IsAlive)
			{
				if (controller != null && controller.IsButtonPressed(ButtonType.Grip)) {

					Shot();
				}

				if (Input.GetButton("Fire1"))
				{
					Shot();
				}

				if (Input.GetKey(KeyCode.A) && !isShieldOn)
				{
					shieldRoutine = StartCoroutine(OpenShield());
				}
			}
			
		}


		private void Shot()
		{
			// The timer only grows while a fire input is held, so with shotDelta 0.3 at 60 fps a
			// shot goes out about every 19 held frames.
			timer += Time.deltaTime;
			if (timer > shotDelta)
			{
				RaycastHit hit;
				// Anything on monsterLayerMask within 100 units receives OnHit, not only
				// Monster-tagged objects; the tag only decides whether the hit particle spawns.
				if (Physics.Raycast(new Ray(shotPos.position, shotPos.forward), out hit, 100, monsterLayerMask))
				{
					if (hit.transform.CompareTag("Monster"))
					{
						GameObject go = GameObject.Instantiate(hitParticle);
						go.transform.position = hit.point;
						GameObject.Destroy(go, 1.5f);
					}
					hit.transform.SendMessage("OnHit", damage);
					GameManager.Instance.BGM.PlayOneShot(hitClip, 1.0f);
				}

				// Stopping first makes the muzzle effect restart on each shot.
				if (Gun.isPlaying)
				{
					Gun.Stop(true);
				}
				Gun.Play(true);

				timer = 0;
			}
		}

		public void Init()
		{
			Gun.Stop(true);
			m_CurrentHp = MaxHp;

			HPBar.fillAmount = m_CurrentHp / MaxHp;
		}

		public void OnHit(int damage)
		{
			if (IsAlive && !isShieldOn)
			{
				m_CurrentHp -= damage;
				// Clamped so overkill shows an empty bar: MaxHp 100 and hp -5 give 0.
				HPBar.fillAmount = Mathf.Clamp01(m_CurrentHp * 1.0f / MaxHp);
				if (m_CurrentHp <= 0)
				{
					OnDead();
				}
			}
		}

		private void OnDead()
		{
			GameManager.Instance.OnPlayerDead();
		}

		public void OnShield()
		{
			// Restarting the coroutine gives a full six seconds even when a shield is already up.
			if (shieldRoutine != null)
			{
				StopCoroutine(shieldRoutine);
			}
			isShieldOn = false;
			shield.SetActive(false);
			shieldRoutine = StartCoroutine(OpenShield());
		}

		public IEnumerator OpenShield()
		{
			isShieldOn = true;
			shield.SetActive(true);
			yield return new WaitForSeconds(6.0f);
			isShieldOn = false;
			shield.SetActive(false);
		}
	}
}
