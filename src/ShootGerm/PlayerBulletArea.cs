/*
 * Player weapon area on a forward-facing object. Each physics step it raycasts forward and shows
 * the cursor at the first hit that is a monster or a boss-bullet gesture button, and hides the
 * cursor otherwise. Its trigger volume deals the controller's Power to any MonsterProperty or
 * Bullet inside it on every physics step. Bullet throttles this with its own hit cooldown.
 */
using UnityEngine;

namespace ShootGerm
{
    public class PlayerBulletArea : MonoBehaviour
    {
        public PlayerController controller = null;

        public GameObject cursor;

        private void FixedUpdate()
        {
            var rayInfo = Physics.RaycastAll(new Ray(transform.position, transform.forward));

            // RaycastAll gives no ordering guarantee, so the cursor goes to the first matching hit
            // in array order, not necessarily the nearest.
            for (var i = 0; i < rayInfo.Length; ++i)
            {
                // Names must be longer than seven characters, so an object named exactly "monster"
                // is skipped, while "monster01" matches.
                if (rayInfo[i].transform.name.Length > 7)
                {
                    var name = rayInfo[i].transform.name.Substring(0, 7);
                    if (name == "monster")
                    {
                        cursor.SetActive(true);
                        cursor.transform.position = rayInfo[i].point;
                        return;
                    }
                }

                if(rayInfo[i].transform.GetComponent<BossBulletGestureButton>() != null)
                {
                    cursor.SetActive(true);
                    cursor.transform.position = rayInfo[i].point;
                    return;
                }
            }

            cursor.SetActive(false);
        }

        private void OnTriggerEnter(Collider other)
        {
            OnTriggerStay(other);
        }

        private void OnTriggerStay(Collider other)
        {
            //触发器碰撞怪物
            var monsterProperty = other.gameObject.GetComponent<MonsterProperty>();
            if (monsterProperty != null)
            {
                monsterProperty.TakeDamage(controller.Property.Power);
                return;
            }

            //触发器碰撞子弹
            var bullet = other.gameObject.GetComponent<Bullet>();
            if (bullet != null)
            {
                bullet.TakeDamage(controller.Property.Power);
                return;
            }
        }
    }
}
