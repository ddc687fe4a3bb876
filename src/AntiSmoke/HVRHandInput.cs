/*
 * Feeds an HVR controller into the hand input base. Each Update picks this hand's controller from
 * the SDK's valid indices before the base refreshes its direction state. vrAxis reads the
 * controller's touchpad position, and isVRDeviceActive decides whether the base uses the
 * controller or the keyboard. GetButtonState maps the base's Button flags onto configurable
 * ButtonType checks through a test supplied by the caller.
 */
using System;
using HVRCORE;
using UnityEngine;

namespace AntiSmoke
{
    public partial class HVRHandInput : VRHandInput
    {
        public ButtonType actionKey = ButtonType.TouchTriggerDown;
        public ButtonType action2Key = ButtonType.TouchTriggerDown;
        public ButtonType menu = ButtonType.ButtonMenu;

        public ButtonType button1 = ButtonType.TouchTriggerDown;
        public ButtonType button2 = ButtonType.TouchTriggerDown;

        IController mController;

        protected override void Update()
        {
            if (HvrApi.GetControllerHandle() != null)
            {
                int[] validControllers = HvrApi.GetControllerHandle().GetValidIndices();
                // The right hand takes the second valid index and the left hand the third; indices
                // [0, 3, 5] give 3 for right and 5 for left. A shorter list leaves mController
                // null, and an empty list or a missing handle keeps the previous controller.
                for (int i = 0; i < validControllers.Length; i += 1)
                {
                    if (identify.rigTag == VRRigIdentify.Tag.RightHand && i == 1)
                    {
                        mController = HvrApi.GetControllerHandle().GetControllerByIndex(validControllers[i]);
                        break;
                    }

                    if (identify.rigTag == VRRigIdentify.Tag.LeftHand && i == 2)
                    {
                        mController = HvrApi.GetControllerHandle().GetControllerByIndex(validControllers[i]);
                        break;
                    }

                    mController = null;
                }

            }
            mCheckAxisKeys = true; // the base keeps mTouchDirection, which GetButtonState reads, only while this is on
            base.Update();
        }

        protected override Vector2 vrAxis
        {
            get
            {
                if (mController != null)
                {
                    Vector2 axis = Vector2.zero;
                    mController.GetTouchpadTouchPos(ref axis);
                    return axis;
                }
                return Vector2.zero;
            }
        }

        public override bool isVRDeviceActive
        {
            get
            {
                // Without an available controller the base falls back to keyboard input.
                return mController != null && mController.IsAvailable();
            }
        }

        /// <summary>
        /// Flags are tested in a fixed order and the first hit returns true. The four direction
        /// flags need both the touch direction from the base Update (0 up, 1 down, 2 left, 3 right,
        /// -1 in the dead zone) and the trigger: Button.Left with the thumb on the left of the pad
        /// and the trigger held returns true. By default the action, action2, one and two inputs
        /// all use TouchTriggerDown.
        /// </summary>
        private bool GetButtonState(Button button, Func<ButtonType, bool> func)
        {
            if ((Button.Action & button) != 0 && func(actionKey))
            {
                return true;
            }
            if ((Button.Action2 & button) != 0 && func(action2Key))
            {
                return true;
            }
            if ((Button.Down & button) != 0 && mTouchDirection == 1 && func(ButtonType.Trigger))
            {
                return true;
            }
            if ((Button.Left & button) != 0 && mTouchDirection == 2 && func(ButtonType.Trigger))
            {
                return true;
            }
            if ((Button.Up & button) != 0 && mTouchDirection == 0 && func(ButtonType.Trigger))
            {
                return true;
            }
            if ((Button.Right & button) != 0 && mTouchDirection == 3 && func(ButtonType.Trigger))
            {
                return true;
            }
            if ((Button.Menu & button) != 0 && func(menu))
            {
                return true;
            }
            if ((Button.One & button) != 0 && func(button1))
            {
                return true;
            }
            if ((Button.Two & button) != 0 && func(button2))
            {
                return true;
            }
            return false;
        }
    }
}
