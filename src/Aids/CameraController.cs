/*
 * Moves this object forward at a constant speed and steers it sideways by how far the main camera
 * is rolled relative to it, keeping world x between left and right. It also counts trigger entries
 * and shows the count in damageText.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Aids
{
    public class CameraController : MonoBehaviour
    {
        public float left;
        public float right;
        public float speed = 1f;
        public float g = 5f;
        public Text damageText;

        bool mTurnReset = true;
        Transform mMainCamera;

        int mCurrentTrack = 0;

        int mDamage = 0;

        Vector3 mTurnVelocity;

        // Start is called before the first frame update
        void Start()
        {
            mMainCamera = UnityEngine.Camera.main.transform;
        }

        // Update is called once per frame
        void Update()
        {
            var projX = Vector3.ProjectOnPlane(mMainCamera.up, transform.forward);
            var pos = transform.position;

            pos += transform.forward * speed * Time.deltaTime;
            var angle = Vector3.Angle(projX, transform.up) * Mathf.Sign(Vector3.Dot(projX, transform.right));//拿 相机的y轴 与 这个物体的y轴

            // Lateral speed is proportional to the signed angle: a 10 degree lean toward this
            // object's right with g = 5 gives 50 units per second along transform.right.
            mTurnVelocity = transform.right * (angle * g);

            pos +=  mTurnVelocity * Time.deltaTime;

            // Only world x is clamped, whatever way the object faces.
            pos.x = Mathf.Clamp(pos.x, left, right);
            transform.position = pos;

            if(damageText != null)
            {
                damageText.text = $"伤害:{mDamage}";
            }
        }

        public void OnTriggerEnter( Collider other )
        {
            mDamage += 1;
        }
    }
}
