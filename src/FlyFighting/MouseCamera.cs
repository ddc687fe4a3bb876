using UnityEngine;

namespace FlyFighting
{
    public class MouseCamera : MonoBehaviour
    {
        public float SpeedH = 1f;
        public float SpeedV = 1f;

        private float mFloatX;
        private float mFloatY;

        void Start()
        {
            mFloatX = transform.localEulerAngles.x;
            if (mFloatX > 180f) mFloatX -= 360f;
            mFloatY = transform.localEulerAngles.y;
        }

        void Update()
        {
            // Moving the mouse up lowers the X angle, so the camera looks up, no further than
            // straight up or down.
            mFloatX = Mathf.Clamp(mFloatX - Input.GetAxis("Mouse Y") * SpeedV, -90f, 90f);
            mFloatY += Input.GetAxis("Mouse X") * SpeedH;

            transform.localEulerAngles = new Vector3(mFloatX, mFloatY, 0);

            if(Input.GetKeyDown(KeyCode.Escape) || VRHandInput.IsKeyDown(VRHandInput.Button.Menu))
            {
                AppListController.BackToGameCenter();
            }
        }
    }
}
