/*
 * Gives a hand one button and axis interface. Subclasses supply VR device state through
 * isVRDeviceActive, vrAxis and the GetVRKey methods, and when no device is active the queries fall
 * back to configurable keyboard keys. When enabled, Update turns the axis into one of four
 * directions and steps a per-direction down, held and up state that the key queries can use
 * instead, so it must run each frame before those queries. The action-key and scroll properties of
 * the ray input base are answered through these queries.
 */
using UnityEngine;

namespace AntiSmoke
{
    [RequireComponent(typeof(VRRigIdentify))]
    public abstract class VRHandInput : VRRayInput
    {
        /// <summary>
        /// Flags combine; keyboard and device queries are true when any flag in the mask is active.
        /// </summary>
        [System.Flags]
        public enum Button
        {
            None = 0,
            Action = 1,
            Left = 2,
            Right = 4,
            Up = 8,
            Down = 16,
            Action2 = 32,
            Menu = 64,
            One = 128,
            Two = 256
        }

        private delegate bool GetKeyStateFunc(KeyCode key);

        public KeyCode defaultActionKey = KeyCode.F;
        public KeyCode defaultAction2Key = KeyCode.E;
        public KeyCode defaultLeft = KeyCode.A;
        public KeyCode defaultRight = KeyCode.D;
        public KeyCode defaultUp = KeyCode.W;
        public KeyCode defaultDown = KeyCode.S;
        public KeyCode defaultMenu = KeyCode.Q;
        public KeyCode defaultOne = KeyCode.Alpha1;
        public KeyCode defaultTwo = KeyCode.Alpha2;
        /// <summary>
        /// When on, single-direction queries answer from the axis states, ahead of the device and
        /// the keyboard.
        /// </summary>
        public bool mapAxisToDirectionKeys = false;

        VRRigIdentify _identify;
        /// <summary>
        /// Makes Update track the axis direction without changing what the queries answer.
        /// </summary>
        protected bool mCheckAxisKeys = false;
        /// <summary>
        /// Current axis direction: -1 none, 0 up, 1 down, 2 left, 3 right; it stays 0 until Update
        /// runs with tracking on.
        /// </summary>
        protected int mTouchDirection = 0;

        /// <summary>
        /// Per direction, with the same indices: -1 idle, 0 pressed this frame, 1 held, 2 released
        /// this frame.
        /// </summary>
        protected int[] mAxisKeysState = new int[4] { -1, -1, -1, -1 };


        public VRRigIdentify.Tag handType
        {
            get { return identify.rigTag; }
        }

        /// <summary>
        /// Cached after the first lookup, which also checks this object itself.
        /// </summary>
        public VRRigIdentify identify
        {
            get
            {
                if (!_identify)
                {
                    _identify = GetComponentInParent<VRRigIdentify>();
                }
                return _identify;
            }
        }

        /// <summary>
        /// func is one of Input.GetKeyDown, GetKey or GetKeyUp; masked flags are tried in a fixed
        /// order and the first key found ends the search.
        /// </summary>
        bool GetKeyState(GetKeyStateFunc func, Button button)
        {
            if ((Button.Action & button) != 0 && func(defaultActionKey))
            {
                return true;
            }
            if ((Button.Action2 & button) != 0 && func(defaultAction2Key))
            {
                return true;
            }
            if ((Button.Down & button) != 0 && func(defaultDown))
            {
                return true;
            }
            if ((Button.Left & button) != 0 && func(defaultLeft))
            {
                return true;
            }
            if ((Button.Up & button) != 0 && func(defaultUp))
            {
                return true;
            }
            if ((Button.Right & button) != 0 && func(defaultRight))
            {
                return true;
            }
            if ((Button.Menu & button) != 0 && func(defaultMenu))
            {
                return true;
            }
            if ((Button.One & button) != 0 && func(defaultOne))
            {
                return true;
            }
            if ((Button.Two & button) != 0 && func(defaultTwo))
            {
                return true;
            }

            return false;
        }

        protected virtual void Update()
        {
            if (mCheckAxisKeys || mapAxisToDirectionKeys)
            {
                var v = axis;
                int state = -1;
                // Inside a 0.3 dead zone there is no direction. Otherwise y above 0.707 is up, y
                // below -0.707 is down, and the sign of x picks left or right. The thresholds
                // apply to raw y, so (0.1, 0.5) reads as right and (0.5, 0.8) as up.
                if (v.magnitude > 0.3f)
                {
                    if (v.x < 0f)
                    {
                        state = v.y > 0.707f ? 0 : (v.y < -0.707f ? 1 : 2);
                    }
                    else
                    {
                        state = v.y > 0.707f ? 0 : (v.y < -0.707f ? 1 : 3);
                    }
                }
                mTouchDirection = state;

                // The active direction goes from idle or released to pressed, then to held; every
                // other direction goes from pressed or held to released, then to idle. Up held for
                // three frames and then dropped reads 0, 1, 1, 2, -1.
                for (int i = 0; i < 4; i += 1)
                {
                    if (i != state)
                    {
                        if(mAxisKeysState[i] == 0 || mAxisKeysState[i] == 1)
                        {
                            mAxisKeysState[i] = 2;
                        }
                        else
                        {
                            mAxisKeysState[i] = -1;
                        }
                    }
                    else
                    {
                        if(mAxisKeysState[state] != 0 && mAxisKeysState[state] != 1)
                        {
                            mAxisKeysState[state] = 0;
                        }
                        else
                        {
                            mAxisKeysState[state] = 1;
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Only exact single directions match; for other buttons or combined masks it returns
        /// false, so the caller falls through to the device or the keyboard.
        /// </summary>
        protected bool CheckAxisKeysState(Button button, int state, out bool result)
        {
            switch (button)
            {
                case Button.Up:
                    result = mAxisKeysState[0] == state;
                    return true;
                case Button.Down:
                    result = mAxisKeysState[1] == state;
                    return true;
                case Button.Left:
                    result = mAxisKeysState[2] == state;
                    return true;
                case Button.Right:
                    result = mAxisKeysState[3] == state;
                    return true;
            }

            result = false;
            return false;
        }

        protected abstract bool GetVRKeyDown(Button button);

        /// <summary>
        /// Priority is the mapped axis state, then the VR device, then the keyboard; GetKeyPress
        /// and GetKeyUp follow the same order.
        /// </summary>
        public bool GetKeyDown(Button button)
        {
            if (mapAxisToDirectionKeys && CheckAxisKeysState(button, 0, out var result))
            {
                return result;
            }

            if (isVRDeviceActive)
            {
                return GetVRKeyDown(button);
            }

            return GetKeyState(Input.GetKeyDown, button);
        }

        protected abstract bool GetVRKeyPress(Button button);

        public bool GetKeyPress(Button button)
        {
            if (mapAxisToDirectionKeys && CheckAxisKeysState(button, 1, out var result))
            {
                return result;
            }
            if (!isVRDeviceActive)
            {
                return GetKeyState(Input.GetKey, button);
            }
            return GetVRKeyPress(button);
        }

        protected abstract bool GetVRKeyUp(Button button);

        public bool GetKeyUp(Button button)
        {
            if (mapAxisToDirectionKeys && CheckAxisKeysState(button, 2, out var result))
            {
                return result;
            }
            if (!isVRDeviceActive)
            {
                return GetKeyState(Input.GetKeyUp, button);
            }
            return GetVRKeyUp(button);
        }

        public override bool isActionKeyDown
        {
            get { return GetKeyDown(Button.Action); }
        }

        public override bool isActionKeyPress
        {
            get { return GetKeyPress(Button.Action); }
        }

        public override bool isActionKeyUp
        {
            get { return GetKeyUp(Button.Action); }
        }

        public override Vector2 getScrollDelta
        {
            get { 
                return axis;
            }
        }

        /// <summary>
        /// Uses the device axis when a device is active. Otherwise it sums the four direction keys,
        /// each counted in its down, held or up frame, and normalizes the result.
        /// </summary>
        public Vector2 axis
        {
            get
            {
                if (isVRDeviceActive)
                {
                    return vrAxis;
                }

                Vector2 v = Vector2.zero;
                if (GetKeyState(Input.GetKeyDown, Button.Left) || GetKeyState(Input.GetKey, Button.Left) || GetKeyState(Input.GetKeyUp, Button.Left))
                {
                    v += Vector2.left;
                }
                if (GetKeyState(Input.GetKeyDown, Button.Right) || GetKeyState(Input.GetKey, Button.Right) || GetKeyState(Input.GetKeyUp, Button.Right))
                {
                    v += Vector2.right;
                }
                if (GetKeyState(Input.GetKeyDown, Button.Up) || GetKeyState(Input.GetKey, Button.Up) || GetKeyState(Input.GetKeyUp, Button.Up))
                {
                    v += Vector2.up;
                }
                if (GetKeyState(Input.GetKeyDown, Button.Down) || GetKeyState(Input.GetKey, Button.Down) || GetKeyState(Input.GetKeyUp, Button.Down))
                {
                    v += Vector2.down;
                }
                // Opposite keys cancel to zero, which stays zero; A with W gives about (-0.71,
                // 0.71).
                return v.normalized;
            }
        }


        protected abstract Vector2 vrAxis { get; }
    }
}
