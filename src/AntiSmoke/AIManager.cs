namespace AntiSmoke
{
	using UnityEngine;

	/// <summary>
	/// The scene's monster helper: the waypoints the monsters move between, the player they aim at.
	/// </summary>
	public class AIManager : MonoBehaviour
	{
		public static AIManager Instance;

		public Transform[] m_MoveTransforms;
		public Transform PlayerTransform;
		// Largest turn, in degrees, of a shot away from the straight line to the player.
		[SerializeField]
		private float shotSpread = 3.0f;

		private void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// The direction from shotPos to the player, turned by up to shotSpread degrees each way.
		/// </summary>
		public static Vector3 RandomShotTowards(Transform shotPos)
		{
			Vector3 dir = Instance.PlayerTransform.position - shotPos.position;
			float spread = Instance.shotSpread;
			Quaternion turn = Quaternion.Euler(Random.Range(-spread, spread), Random.Range(-spread, spread), 0);
			return Quaternion.LookRotation(dir) * turn * Vector3.forward;
		}
	}
}
