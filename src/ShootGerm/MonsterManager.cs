/*
 * Keeps a static list of live monsters so that a win or a loss can destroy them all at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ShootGerm
{
	public static class MonsterManager
	{
		private static List<GameObject> monsters = new List<GameObject>();

		public static void Init()
		{
			monsters.Clear();
		}

		public static void RegisterMonster(GameObject o)
		{
			monsters.Add(o);
		}

		public static void UnRegisterMonster(GameObject o)
		{
			monsters.Remove(o);
		}

		public static void DestroyAllMonster()
		{
			// The loop walks backward so that removal during the sweep skips no entry.
			for (int i = monsters.Count - 1; i >= 0; i--)
			{
				GameObject monster = monsters[i];
				monsters.RemoveAt(i);
				UnityEngine.Object.Destroy(monster);
			}
		}
	}
}
