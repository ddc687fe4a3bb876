/*
 * Each frame this class picks one HVR controller for the hand and maps the base class's abstract
 * button flags and touchpad axis onto that controller. Update scans HvrApi's valid controller
 * indices and takes the entry at list position 1 for the right hand or position 2 for the left. If
 * that position does not exist, mController ends up null. It then runs the base update with
 * axis-key checking on. The key-query overrides pass one of the controller's button methods into
 * GetButtonState, which tests every requested flag against its configured ButtonType.
 */
using HVRCORE;
using UnityEngine;

public class HVRHandInput : VRHandInput
{
    /// <summary>
    /// The action, action 2 and numbered bindings default to the trigger and the menu to Back, so
    /// the action and numbered checks can fire together until they are reassigned.
    /// </summary>
    public ButtonType actionKey=ButtonType.Trigger, action2Key = ButtonType.Trigger,menu=ButtonType.Back,button1= ButtonType.Trigger,button2 = ButtonType.Trigger;
    IController mController;
    protected override void Update()
    {
        if (HvrApi.GetControllerHandle() != null)
        {
            int[] validControllers = HvrApi.GetControllerHandle().GetValidIndices();
            // The loop tests list positions, not controller ids, and clears mController on each
            // pass that misses. If the handle is null or the list is empty, the controller picked
            // in the previous frame stays in place.
            for (int i = 0; i < validControllers.Length; i++)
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
            if(mController != null)
            {
                var pos = Vector2.zero;
                // The SDK writes the touch position into pos by reference, and that value is
                // returned as the axis. Without a controller the axis is zero.
                mController.GetTouchpadTouchPos(ref pos);
                return pos;
            }
            return Vector2.zero;
        }
    }

    public override bool isVRDeviceActive
    {
        get
        {
            // The device counts as active only once a controller is selected and it reports itself
            // available.
            return mController!=null && mController.IsAvailable();
        }
    }

    protected override bool GetVRKeyDown(Button button)
    {
        // A controller must already be selected here, because the method group binds mController's
        // IsButtonDown for GetButtonState to call once per ButtonType.
        return GetButtonState(button, mController.IsButtonDown);
    }

    protected override bool GetVRKeyPress(Button button)
    {
        return GetButtonState(button, mController.IsButtonPressed);
    }

    protected override bool GetVRKeyUp(Button button)
    {
        return GetButtonState(button, mController.IsButtonUp);
    }

    bool GetButtonState(Button button, System.Func<HVRCORE.ButtonType,bool>func)
    {
        // Since && binds tighter than ||, each line is one flag test and the first match ends the
        // check. For example, Action|Menu is true if the trigger or Back reports the state.
        // Touchpad direction flags also need mTouchDirection to match: 0 for Up, 1 for Down, 2 for
        // Left and 3 for Right.
        return (button & Button.Action) != 0 && func(actionKey) ||
            (button & Button.Action2) != 0 && func(action2Key) ||
           (button & Button.Down) != 0 && mTouchDirection == 1 && func(ButtonType.TouchpadTouch) ||
           (button & Button.Left) != 0 && mTouchDirection == 2 && func(ButtonType.TouchpadTouch) ||
           (button & Button.Up) != 0 && mTouchDirection == 0 && func(ButtonType.TouchpadTouch) ||
           (button & Button.Right) != 0 && mTouchDirection == 3 && func(ButtonType.TouchpadTouch) ||
           (button & Button.Menu) != 0 && func(menu) ||
           (button & Button.One) != 0 && func(button1) ||
           (button & Button.Two) != 0 && func(button2);
    }
}
