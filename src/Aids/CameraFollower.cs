/*
 * Follows target in LateUpdate, after targets have moved for the frame, at offset rotated into
 * targetRootRotation's frame, and copies that transform's rotation without smoothing.
 */
using UnityEngine;

namespace Aids
{
    public class CameraFollower : MonoBehaviour
    {
        public Transform targetRootRotation;
        public Transform target;
        public Vector3 offset;
        public float smooth = 8f;
        public float ysmooth = 5f;

        void LateUpdate()
        {
            if (target != null)
            {
                var pos = transform.position;
                var ofs = targetRootRotation.TransformDirection(offset);

                // Each frame closes smooth × deltaTime of the gap, about 13% at 60 fps with smooth
                // 8; height uses the slower ysmooth.
                pos.x = Mathf.Lerp(pos.x, target.position.x + ofs.x, smooth * Time.deltaTime);
                pos.z = Mathf.Lerp(pos.z, target.position.z + ofs.z, smooth * Time.deltaTime);
                pos.y = Mathf.Lerp(pos.y, target.position.y + ofs.y, ysmooth * Time.deltaTime);

                transform.position = pos;
            }
            if(targetRootRotation !=  null)
            {
                transform.rotation = targetRootRotation.rotation;
            }
        }
    }
}
