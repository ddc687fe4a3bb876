/*
 * Runs the gesture challenge on a boss bullet and slows game time to 0.5 while it lasts. Each
 * physics step casts a ray from the player's bullet, and buttons must be hit in index order, which
 * the line renderer draws. If all MaxIndex buttons are linked within LinkTime, the boss takes a
 * hit and bullets are cleared. Otherwise BossBullet.OnAttackPlayer fires and a ball flies at the
 * left camera.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ShootGerm
{
	public class GestureManager : MonoBehaviour
	{
		public static GestureManager instance;

		public int MaxIndex;

        public float LinkTime = 5f;

		public BossController boss;

		public LineRenderer line;

		public GameObject[] leftBtns;

		public GameObject middleBtn;

		public GameObject[] rightBtns;

		public GameObject explodeFx;

		public GameObject flyBall;

		private float timer;

		private Transform playerBulleTransform;

		private int currentIndex;

		private void Awake()
		{
			playerBulleTransform = GameObject.Find("playerBullet").transform;
			boss = Object.FindObjectOfType<BossController>();
			instance = this;
			// Three line points are reset to the origin so that nothing is drawn before the first
			// button is linked.
			line.positionCount = 3;
			line.SetPosition(0, Vector3.zero);
			line.SetPosition(1, Vector3.zero);
			line.SetPosition(2, Vector3.zero);
		}

		private void Start()
		{
			TimeManager.timeScale = 0.5f;
			for (int i = 0; i < leftBtns.Length; i++)
			{
				leftBtns[i].SetActive(false);
			}
			middleBtn.SetActive(true);
			for (int j = 0; j < rightBtns.Length; j++)
			{
				rightBtns[j].SetActive(false);
			}
			// Exactly one left button and one right button stay visible, each chosen at random,
			// along with the middle button.
			leftBtns[Random.Range(0, leftBtns.Length)].SetActive(true);
			rightBtns[Random.Range(0, rightBtns.Length)].SetActive(true);
		}

		private void FixedUpdate()
		{
			if (timer < LinkTime && currentIndex < MaxIndex)
			{
				timer += Time.fixedDeltaTime;
				RaycastHit[] hits = Physics.RaycastAll(new Ray(playerBulleTransform.position, playerBulleTransform.forward));
				for (int i = 0; i < hits.Length; i++)
				{
					BossBulletGestureButton button = hits[i].transform.GetComponent<BossBulletGestureButton>();
					if (button != null)
					{
						button.LinkButton();
						// Only the first button hit in a step is reported.
						return;
					}
				}
			}
			// While currentIndex is below MaxIndex, this runs on every physics step after the time
			// is up.
			if (timer > LinkTime && currentIndex < MaxIndex)
			{
				GetComponentInParent<BossBullet>().OnAttackPlayer();
				Object.Instantiate(flyBall, transform.position, Quaternion.identity).transform.forward = HVRCORE.HVRLayoutCore.m_LeftCamObj.position - transform.position;
			}
		}

		public void OnGestureButtonTouch(BossBulletGestureButton btn)
		{
			// A touch counts only if it is the next index in order. Starting from 0, button 1 sets
			// point 0 and collapses points 1 and 2 onto it, and button 2 then sets point 1.
			if (currentIndex == btn.index - 1)
			{
				line.SetPosition(currentIndex, btn.transform.localPosition);
				currentIndex = btn.index;
				if (currentIndex == 1)
				{
					line.SetPosition(1, btn.transform.localPosition);
					line.SetPosition(2, btn.transform.localPosition);
				}
			}
			if (currentIndex == MaxIndex)
			{
				// Adding 10 pushes currentIndex past MaxIndex. This stops the raycast and timeout
				// branches and keeps further touches from calling Invoke again, so the finish runs
				// once.
				currentIndex += 10;
				Invoke("OnGestureFinish", 0.8f);
			}
		}

		private void OnGestureFinish()
		{
			// Restoring timeScale to 1 ends the slow motion that MonsterAnimator applies.
			boss.OnBulletDestroy();
			TimeManager.timeScale = 1f;
			BulletManager.DestroyAllBullet();
			Object.Destroy(Object.Instantiate(explodeFx, transform.position, Quaternion.identity), 1.5f);
		}
	}
}
