/*
 * Maps hand-controller input onto a shared set of buttons. When a VR device is active, the values
 * come from the concrete subclass; otherwise they come from configurable keyboard keys. Each
 * instance adds itself to a static list in Awake and removes itself in OnDestroy, so the static
 * queries ask every live hand at once and the left and right lookups search that list. Update can
 * turn the analog axis into four virtual direction keys with entered, held and released phases.
 * The GetKey methods read those phases first when mapAxisToDirectionKeys is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

[RequireComponent(typeof(VRRigIdentify))]
public abstract class VRHandInput : VRRayInput
{
    /// <summary>
    /// Values are bit flags, so one query can combine several buttons. The keyboard path accepts
    /// any of them, but the axis direction keys match only a single Up, Down, Left or Right value.
    /// </summary>
    public enum Button
    {
        None = 0,

        Action = 1,
        Left = 1 << 1,
        Right = 1 << 2,
        Up = 1 << 3,
        Down = 1 << 4,
        Action2 = 1 << 5,
        Menu = 1 << 6,
        One = 1 << 7,
        Two = 1 << 8,
    }

    public KeyCode defaultActionKey = KeyCode.E;
    public KeyCode defaultAction2Key = KeyCode.F;
    public KeyCode defaultLeft = KeyCode.A;
    public KeyCode defaultRight = KeyCode.D;
    public KeyCode defaultUp = KeyCode.W;
    public KeyCode defaultDown = KeyCode.S;
    public KeyCode defaultMenu = KeyCode.Q;
    public KeyCode defaultOne = KeyCode.Alpha1;
    public KeyCode defaultTwo = KeyCode.Alpha2;

    public bool mapAxisToDirectionKeys;

    /// <summary>
    /// Turns on the axis tracking in Update by itself; the GetKey methods read the tracked phases
    /// only when mapAxisToDirectionKeys is set.
    /// </summary>
    protected bool mCheckAxisKeys;
    /// <summary>
    /// Phase per direction, indexed 0 up, 1 down, 2 left, 3 right. The values are -1 idle, 0
    /// entered this frame, 1 held, 2 released this frame.
    /// </summary>
    protected int[] mAxisKeysState = new int[] { -1, -1, -1, -1 };
    /// <summary>
    /// Direction index from the last tracked Update, or -1 inside the dead zone.
    /// </summary>
    protected int mTouchDirection;

    VRRigIdentify _identify;
    public VRRigIdentify.Tag handType
    {
        get
        {
            return identify.rigTag;
        }
    }
    /// <summary>
    /// Cached after the first lookup, which searches this object and its parents.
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

    protected abstract bool GetVRKeyDown(Button button);
    protected abstract bool GetVRKeyPress(Button button);
    protected abstract bool GetVRKeyUp(Button button);
    protected abstract Vector2 vrAxis { get; }

    protected virtual void Awake()
    {
        mHands.Add(this);
    }

    protected virtual void OnDestroy()
    {
        mHands.Remove(this);
    }

    /// <summary>
    /// Shared by all hands, and the static queries below read it. Destroyed entries are skipped by
    /// the Unity null checks in their lambdas.
    /// </summary>
    static List<VRHandInput> mHands = new List<VRHandInput>();
    public static ReadOnlyCollection<VRHandInput> hands
    {
        get
        {
            return mHands.AsReadOnly();
        }
    }

    static VRHandInput _rightHand;
    public static VRHandInput rightHand
    {
        get
        {
            // Searched again whenever the cached hand is missing or destroyed, so a replacement
            // hand is found. The result stays null until a hand tagged RightHand is registered.
            if (!_rightHand)
            {
                _rightHand = hands.FirstOrDefault(h => h && h.identify.rigTag == VRRigIdentify.Tag.RightHand);
            }

            return _rightHand;
        }
    }

    static VRHandInput _leftHand;
    public static VRHandInput leftHand
    {
        get
        {
            // Same lazy search as rightHand, for the LeftHand tag.
            if (!_leftHand)
            {
                _leftHand = hands.FirstOrDefault(h => h && h.identify.rigTag == VRRigIdentify.Tag.LeftHand);
            }

            return _leftHand;
        }
    }

    /// <summary>
    /// True when any registered hand reports the button, so either controller can trigger it.
    /// </summary>
    public static bool IsKeyDown(Button button)
    {
        return hands.Any(h => h && h.GetKeyDown(button));
    }

    public static bool IsKeyPressed(Button button)
    {
        return hands.Any(h => h && h.GetKeyPress(button));
    }

    public static bool IsKeyUp(Button button)
    {
        return hands.Any(h => h && h.GetKeyUp(button));
    }

    protected virtual void Update()
    {
        if (mCheckAxisKeys || mapAxisToDirectionKeys)
        {
            var axisDir = axis;
            int dir = -1;
            // A dead zone of 0.3 keeps small stick drift from pressing anything. Up or down wins
            // only when y is beyond ±0.707; otherwise the sign of x picks left or right. For
            // example, (-0.5, 0.2) has magnitude about 0.54 and gives dir 2 (left), while (0.1,
            // 0.9) gives 0 (up).
            if (axisDir.magnitude > 0.3f)
            {
                if (axisDir.x < 0)
                {
                    dir = axisDir.y > 0.707f ? 0 : axisDir.y < -0.707f ? 1 : 2;
                }
                else
                {
                    dir = axisDir.y > 0.707f ? 0 : axisDir.y < -0.707f ? 1 : 3;
                }
            }

            mTouchDirection = dir;
            // Advances every direction one phase per frame. The chosen one goes to 0 on its first
            // frame and then to 1; the others go from 0 or 1 to 2 for one frame and then to -1. A
            // push held for three frames therefore reads 0, 1, 1, then 2, then -1.
            for (int i = 0; i < 4; ++i)
            {
                if (i == dir)
                {
                    if (mAxisKeysState[dir] == 0 || mAxisKeysState[dir] == 1)
                    {
                        mAxisKeysState[dir] = 1;
                    }
                    else
                    {
                        mAxisKeysState[dir] = 0;
                    }
                }
                else
                {
                    if (mAxisKeysState[i] == 0 || mAxisKeysState[i] == 1)
                    {
                        mAxisKeysState[i] = 2;
                    }
                    else
                    {
                        mAxisKeysState[i] = -1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true only for the four single direction values and sets result from their phase. Any
    /// other button, including combined flags, returns false so the caller falls back to device or
    /// keyboard input.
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

    public bool GetKeyDown(Button button)
    {
        // With mapping on, direction buttons answer only from the axis phases, even in VR. State 0
        // matches the frame the direction was entered.
        if (mapAxisToDirectionKeys)
        {
            bool ret;
            if (CheckAxisKeysState(button, 0, out ret))
            {
                return ret;
            }
        }

        if (isVRDeviceActive) return GetVRKeyDown(button);
        else return GetKeyState(Input.GetKeyDown, button);
    }

    public bool GetKeyPress(Button button)
    {
        // State 1 starts the frame after entry, so GetKeyPress is false on the entering frame
        // itself.
        if (mapAxisToDirectionKeys)
        {
            bool ret;
            if (CheckAxisKeysState(button, 1, out ret))
            {
                return ret;
            }
        }

        if (!isVRDeviceActive) return GetKeyState(Input.GetKey, button);
        else return GetVRKeyPress(button);
    }

    public bool GetKeyUp(Button button)
    {
        if (mapAxisToDirectionKeys)
        {
            bool ret;
            if (CheckAxisKeysState(button, 2, out ret))
            {
                return ret;
            }
        }

        if (!isVRDeviceActive) return GetKeyState(Input.GetKeyUp, button);
        else return GetVRKeyUp(button);
    }

    delegate bool GetKeyStateFunc(KeyCode key);

    /// <summary>
    /// Tests the configured key of each flag set in button with the given Input query and stops at
    /// the first match.
    /// </summary>
    bool GetKeyState(GetKeyStateFunc func, Button button)
    {
        // Action
        if (((button & Button.Action) != 0) && func(defaultActionKey))
            return true;

        // Action2
        if (((button & Button.Action2) != 0) && func(defaultAction2Key))
            return true;

        // Down
        if (((button & Button.Down) != 0) && func(defaultDown))
            return true;

        // Left
        if (((button & Button.Left) != 0) && func(defaultLeft))
            return true;

        // Up
        if (((button & Button.Up) != 0) && func(defaultUp))
            return true;

        // Right
        if (((button & Button.Right) != 0) && func(defaultRight))
            return true;

        // Menu
        if (((button & Button.Menu) != 0) && func(defaultMenu))
            return true;

        // One
        if (((button & Button.One) != 0) && func(defaultOne))
            return true;

        // Two
        if (((button & Button.Two) != 0) && func(defaultTwo))
            return true;

        return false;
    }

    public override bool isActionKeyDown
    {
        get
        {
            return GetKeyDown(Button.Action);
        }
    }

    public override bool isActionKeyPress
    {
        get
        {
            return GetKeyPress(Button.Action);
        }
    }

    public override bool isActionKeyUp
    {
        get
        {
            return GetKeyUp(Button.Action);
        }
    }

    /// <summary>
    /// Scrolling reuses the stick or direction-key axis.
    /// </summary>
    public override Vector2 getScrollDelta
    {
        get
        {
            return axis;
        }
    }

    public Vector2 axis
    {
        get
        {
            if (isVRDeviceActive)
            {
                return vrAxis;
            }

            // Keyboard fallback: a direction counts if its key went down, is held or went up this
            // frame. Opposing keys cancel, and the sum is normalized, so A plus W gives about
            // (-0.707, 0.707) and no key gives zero.
            Vector2 vec = Vector2.zero;
            if (
                GetKeyState(Input.GetKeyDown, Button.Left) ||
                GetKeyState(Input.GetKey, Button.Left) ||
                GetKeyState(Input.GetKeyUp, Button.Left)
                )
            {
                vec += Vector2.left;
            }

            if (
                GetKeyState(Input.GetKeyDown, Button.Right) ||
                GetKeyState(Input.GetKey, Button.Right) ||
                GetKeyState(Input.GetKeyUp, Button.Right)
                )
            {
                vec += Vector2.right;
            }

            if (
                GetKeyState(Input.GetKeyDown, Button.Up) ||
                GetKeyState(Input.GetKey, Button.Up) ||
                GetKeyState(Input.GetKeyUp, Button.Up)
                )
            {
                vec += Vector2.up;
            }

            if (
                GetKeyState(Input.GetKeyDown, Button.Down) ||
                GetKeyState(Input.GetKey, Button.Down) ||
                GetKeyState(Input.GetKeyUp, Button.Down)
                )
            {
                vec += Vector2.down;
            }

            return vec.normalized;
        }
    }
}
