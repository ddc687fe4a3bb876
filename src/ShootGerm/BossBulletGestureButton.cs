/*
 * Forwards a touch to the nearest parent GestureManager, which checks the button's index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ShootGerm
{
	public class BossBulletGestureButton : MonoBehaviour
	{
		public int index;

		private GestureManager manager;

		private void Awake()
		{
			manager = GetComponentInParent<GestureManager>();
		}

		/// <summary>
		/// Called when this button is hit, for example by GestureManager's raycast.
		/// </summary>
		public void LinkButton()
		{
			manager.OnGestureButtonTouch(this);
		}
	}
}
