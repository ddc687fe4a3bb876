/*
 * Drives an enemy that can sway back and forth along its own right axis and reacts when a player
 * touches it. Start records the spawn position and Update offsets from it by a curve. OnHit,
 * reached through ICharacter, reports damage to the player, sets the Dead trigger, spawns an
 * effect, plays a sound and destroys the object.
 */
using UnityEngine;

namespace Aids
{
    public class Anemy : MonoBehaviour, ICharacter
    {

        public int damage = 1;

        public int characterId;
        public float destroyTime = 3f;

        public AnimationCurve moveCurve;

        public bool move = false;

        public GameObject deadEffectPrefab;
        public GameObject deadFlyEffectPrefab;
        public AudioClip hitSound;
        public AudioClip hitFlySound;

        Vector3 mStartPostition;

        float mMoveTime;

        // Start is called before the first frame update
        void Start()
        {
            mStartPostition = transform.position;
        }

        // Update is called once per frame
        void Update()
        {
            if (move)
            {
                // PingPong makes the curve reflect past its last key instead of holding the end
                // value, so mMoveTime can keep growing; with keys spanning 0 to 1 s, time 1.5
                // evaluates as 0.5.
                moveCurve.postWrapMode = WrapMode.PingPong;
                mMoveTime += Time.deltaTime;
                // The position is set from the recorded start every frame, so offsets do not build
                // up.
                transform.position = mStartPostition + transform.right * moveCurve.Evaluate(mMoveTime);
            }
        }

        public void OnHit(Player p)
        {
            p.OnHit(this, damage);
            var anim = GetComponent<Animator>();
            if (anim != null)
            {
                anim.SetTrigger("Dead");
            }
            // With the player's buff the enemy is removed at once with the fly effect; otherwise
            // it stays for destroyTime seconds (3 by default) after the Dead trigger is set.
            if (p.buff)
            {
                Spawn(deadFlyEffectPrefab);
                if (hitFlySound != null)
                {
                    AudioSource.PlayClipAtPoint(hitFlySound, transform.position);
                }
                Destroy(gameObject);
                return;
            }
            Spawn(deadEffectPrefab);
            if (hitSound != null)
            {
                AudioSource.PlayClipAtPoint(hitSound, transform.position);
            }
            Destroy(gameObject, destroyTime);
        }

        int ICharacter.characterId => characterId;

        void Spawn(GameObject prefab)
        {
            // A null prefab is skipped; the instance is not parented and copies only this object's
            // position and rotation.
            if (prefab != null)
            {
                var ob = Instantiate(prefab);
                ob.transform.position = transform.position;
                ob.transform.rotation = transform.rotation;
            }
        }
    }
}
