/*
 * Resets the static managers when a level starts and shows the lose screen when the game is lost.
 * Losing stops spawning, then clears monsters and bullets.
 */
using UnityEngine;

namespace ShootGerm
{
	public class GameManager : MonoBehaviour
	{
		public static GameManager instance;

		public GameObject LoseGameObject;

		private void Awake()
		{
			instance = this;
		}

		private void Start()
		{
			Init();
		}

		private void Update()
		{
		}

		private void Init()
		{
			BulletManager.Init();
			MonsterManager.Init();
			TimeManager.Init();
			LoseGameObject.SetActive(false);
		}

		public void OnLose()
		{
            // Spawning stops first, and then the registered monsters and bullets are destroyed.
            MonsterSpawner.instance.StopSpawn();
			MonsterManager.DestroyAllMonster();
			BulletManager.DestroyAllBullet();
			LoseGameObject.SetActive(true);
		}

		public void OnWin()
		{
		}

		public void OnLastWin()
		{
		}
	}
}
