/*
 * Feeds the ray's action key from the left mouse button (Mouse0) through Unity's legacy Input, and
 * reports no scroll.
 */
using UnityEngine;

public class MouseVRRayInput : VRRayInput
{
    public override bool isActionKeyDown
    {
        get
        {
            return Input.GetKeyDown(KeyCode.Mouse0);
        }
    }

    public override bool isActionKeyPress
    {
        get
        {
            return Input.GetKey(KeyCode.Mouse0);
        }
    }

    public override bool isActionKeyUp
    {
        get
        {
            return Input.GetKeyUp(KeyCode.Mouse0);
        }
    }

    public override Vector2 getScrollDelta
    {
        get
        {
            return Vector2.zero;
        }
    }

    public override bool isVRDeviceActive
    {
        get
        {
            // The mouse is never reported as an active VR device.
            return false;
        }
    }
}
