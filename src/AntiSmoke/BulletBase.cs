/*
 * Flies a projectile along its forward axis at speed units per second; touching a Player-tagged
 * trigger sends it damage and destroys the bullet, and OnHit damage that drops hp to zero destroys
 * it too.
 */
namespace AntiSmoke
{
	using UnityEngine;

	public class BulletBase : MonoBehaviour {

		public int hp;
		public int damage;
		public float speed;

		// Update is called once per frame
		void Update()
		{
			UpdateObject(Time.deltaTime);
		}

		protected virtual void UpdateObject(float delta)
		{
			transform.position += transform.forward * speed * delta;
		}

		protected virtual void OnTriggerEnter(Collider other)
		{
			if (other.CompareTag("Player"))
			{
				other.SendMessage("OnHit", damage);
				Destroy(gameObject);

			}
		}

		public virtual void OnHit(int damage)
		{
			hp -= damage;
			if (hp <= 0)
			{
				Destroy(gameObject);
			}
		}
	}
}
