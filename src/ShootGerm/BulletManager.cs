/*
 * Keeps a static registry of live bullets, plus a single boss-bullet slot that BossController and
 * GestureManager read to see whether a boss bullet is active. Static fields outlive scene loads,
 * so GameManager calls Init at the start of a level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ShootGerm
{
	public static class BulletManager
	{
		private static List<GameObject> bullets = new List<GameObject>();

		private static GameObject bossBullet = null;

		public static GameObject BossBullet
		{
			get
			{
				return bossBullet;
			}
			private set
			{
				bossBullet = value;
			}
		}

		public static void Init()
		{
			bossBullet = null;
			bullets.Clear();
		}

		/// <summary>
		/// Only one boss bullet is tracked. A second registration replaces the first.
		/// </summary>
		public static void RegisterBossBullet(GameObject o)
		{
			bossBullet = o;
		}

		public static void UnRegisterBossBullet()
		{
			bossBullet = null;
		}

		public static void RegisterBullet(GameObject o)
		{
			bullets.Add(o);
		}

		public static void UnRegisterBullet(GameObject o)
		{
			bullets.Remove(o);
		}

		public static void DestroyAllBullet()
		{
			// The loop walks backward so that RemoveAt never shifts entries that are still to be
			// visited.
			for (int i = bullets.Count - 1; i >= 0; i--)
			{
				GameObject bullet = bullets[i];
				bullets.RemoveAt(i);
				UnityEngine.Object.Destroy(bullet);
			}
			// Unity's bool check is false for a reference whose object was already destroyed.
			if (bossBullet)
			{
				UnityEngine.Object.Destroy(bossBullet);
			}
		}
	}
}
