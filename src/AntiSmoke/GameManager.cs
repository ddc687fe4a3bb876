/*
 * Runs one round: Play hides the start UI and spawns monsterPref[index], each monster death
 * advances index and spawns the next prefab four seconds later, and the death of the last one
 * shows the end screen as a win. The BGM source also carries one-shot sound effects.
 */
namespace AntiSmoke
{
	using UnityEngine;

	public class GameManager : MonoBehaviour
	{
		public static GameManager Instance;


		public PlayerController player;
		public GameObject[] monsterPref;
		public GameObject currentMonster;

		public GameObject UIBG;
		public GameObject startUI;
		public GameObject endUI;
		public AudioClip bossBgm;
		public AudioClip clearBgm;

		private int index = 0;
		private AudioSource m_Bgm = null;
		public AudioSource BGM
		{
			get
			{
				if(m_Bgm == null)
				{
					m_Bgm = GameObject.Find("BGM").GetComponent<AudioSource>();
				}
				return m_Bgm;
			}
		}

		private void Awake()
		{
			Instance = this;
		}

		// Use this for initialization
		void Start () {
			Init();
		}
		
		public void Init () {
			startUI.SetActive(true);
			endUI.SetActive(false);
			UIBG.SetActive(true);
		}

		public void Play()
		{
			startUI.SetActive(false);
			UIBG.SetActive(false);
			currentMonster = GameObject.Instantiate(monsterPref[index]);
		}


		void Update () {
			
		}


		public void OnPlayerDead()
		{
			startUI.SetActive(false);
			endUI.SetActive(true);
			UIBG.SetActive(true);
		}


		public void OnMonsterDead(GameObject o)
		{
			if(currentMonster == o)
			{
				currentMonster = null;
			}
			// With three prefabs the third death makes index 3, so OnWin runs and the Invoked
			// SpawnMonster finds nothing left to spawn.
			++index;
			Invoke("SpawnMonster", 4.0f);

			if (index >= monsterPref.Length)
			{
				OnWin();
			}
		}

		public void OnWin()
		{
			BGM.Stop();
			BGM.clip = clearBgm;
			BGM.Play();
			OnPlayerDead();

			UnlockLevel unlock = GameObject.FindObjectOfType<UnlockLevel>();
			unlock.Unlock();
		}

		public void SpawnMonster()
		{
			if (index < monsterPref.Length)
			{
				currentMonster = GameObject.Instantiate(monsterPref[index]);
			}
			// The last prefab gets the boss music.
			if (index == monsterPref.Length - 1)
			{
				BGM.Stop();
				BGM.clip = bossBgm;
				BGM.Play();
			}

		}


	}
}
