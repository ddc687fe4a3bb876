/*
 * Spawns a copy of the bubble prefab at this object's pose every rate seconds while enabled, and
 * destroys each copy after lifeTime seconds.
 */
using UnityEngine;

namespace FlyFighting
{
    public class BubbleSpawn : MonoBehaviour
    {
        public float rate = .3f;

        public float lifeTime = 3;

        public GameObject bubble;

        float cd;

        GameObject mParent;

        void Start()
        {

        }

        void Update()
        {
            if ((cd -= Time.deltaTime) < 0)
            {
                // Adding instead of resetting keeps the leftover time, so spawns stay evenly
                // spaced. The first enabled frame spawns at once because cd starts at 0.
                cd += rate;

                if (bubble != null)
                {
                    if (mParent == null)
                    {
                        // Bubbles sit under a separate root, so they do not follow the gun.
                        mParent = new GameObject();
                    }

                    var g = Instantiate(bubble, mParent.transform, false);
                    g.transform.position = transform.position;
                    g.transform.rotation = transform.rotation;
                    Destroy(g, lifeTime);
                }
            }
        }
    }
}
