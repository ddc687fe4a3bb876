/*
 * Provides a shared game-speed factor, with 1 as normal speed.
 */
using UnityEngine;

namespace ShootGerm
{
	public static class TimeManager
	{
		public static float timeScale = 1f;

		public static void Init()
		{
			timeScale = 1f;
		}
	}
}
