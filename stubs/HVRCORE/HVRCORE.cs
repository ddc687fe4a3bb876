// Stands in for the VR headset kit's SDK (HVRCORE): connected controllers with their buttons and
// touchpad, and the render rig whose "Camera Center" holds the two eye cameras.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HVRCORE
{
    public enum ButtonType
    {
        None = 0,
        Back = 1,
        Trigger,
        Grip,
        ButtonMenu,
        TouchpadTouch,
        TouchTriggerDown,
    }

    public interface IController
    {
        bool IsAvailable();
        bool IsButtonDown(ButtonType button);
        bool IsButtonPressed(ButtonType button);
        bool IsButtonUp(ButtonType button);
        void GetTouchpadTouchPos(ref Vector2 pos);
    }

    /// <summary>A connected controller; the host presses its buttons and sets its touchpad.
    /// Down and up last the one frame after the call.</summary>
    public class Controller : IController
    {
        public bool available = true;
        public Vector2 touch;
        readonly HashSet<ButtonType> held = new HashSet<ButtonType>();
        readonly Dictionary<ButtonType, int> downFrame = new Dictionary<ButtonType, int>(), upFrame = new Dictionary<ButtonType, int>();

        public void Press(ButtonType b)
        {
            if (held.Add(b)) downFrame[b] = Time.frameCount + 1;
        }
        public void Release(ButtonType b)
        {
            if (held.Remove(b)) upFrame[b] = Time.frameCount + 1;
        }

        public bool IsAvailable() { return available; }
        public bool IsButtonDown(ButtonType b) { return downFrame.TryGetValue(b, out var f) && f == Time.frameCount; }
        public bool IsButtonPressed(ButtonType b) { return held.Contains(b); }
        public bool IsButtonUp(ButtonType b) { return upFrame.TryGetValue(b, out var f) && f == Time.frameCount; }
        public void GetTouchpadTouchPos(ref Vector2 pos) { pos = touch; }
    }

    public class ControllerHandle
    {
        internal readonly SortedDictionary<int, Controller> controllers = new SortedDictionary<int, Controller>();
        public int[] GetValidIndices() { return controllers.Keys.ToArray(); }
        public IController GetControllerByIndex(int index) { return controllers.TryGetValue(index, out var c) ? c : null; }
    }

    public static class HvrApi
    {
        static readonly ControllerHandle handle = new ControllerHandle();

        static HvrApi()
        {
            Engine.Resetting += () => handle.controllers.Clear();
        }

        public static ControllerHandle GetControllerHandle() { return handle; }

        /// <summary>Host-only: connects the controller of that index, with the head (0) and those
        /// before it, so that it is that entry of the valid indices, and gives it.</summary>
        public static Controller Connect(int index)
        {
            for (int i = 0; i <= index; i++)
                if (!handle.controllers.ContainsKey(i)) handle.controllers[i] = new Controller();
            return handle.controllers[index];
        }
    }

    public static class HVRLayoutCore
    {
        public static Transform m_LeftCamObj, m_RightCamObj;
    }

    /// <summary>The rig's component: its child "Camera Center" holds the left and right eye cameras,
    /// in that order.</summary>
    public class HVRRenderMgrCore : MonoBehaviour
    {
        void Awake()
        {
            var eyes = transform.Find("Camera Center").GetComponentsInChildren<Camera>(true);
            HVRLayoutCore.m_LeftCamObj = eyes[0].transform;
            HVRLayoutCore.m_RightCamObj = eyes[1].transform;
        }
    }
}
