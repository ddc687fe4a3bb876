using UnityEngine;

namespace FlyFighting
{
    public class MouseCamera : MonoBehaviour
    {
        public float SpeedH = 1f;
        public float SpeedV = 1f;

        private float mPitch;
        private float mYaw;

        void Start()
        {
            mPitch = transform.localEulerAngles.x;
            if (mPitch > 180f) mPitch -= 360f;
            mYaw = transform.localEulerAngles.y;
        }

        void Update()
        {
            // Moving the mouse up lowers the X angle, so the camera looks up, no further than
            // straight up or down.
            mPitch = Mathf.Clamp(mPitch - Input.GetAxis("Mouse Y") * SpeedV, -90f, 90f);
            mYaw += Input.GetAxis("Mouse X") * SpeedH;

            transform.localEulerAngles = new Vector3(mPitch, mYaw, 0);

            if(Input.GetKeyDown(KeyCode.Escape) || VRHandInput.IsKeyDown(VRHandInput.Button.Menu))
            {
                AppListController.BackToGameCenter();
            }
        }
    }
}
