using HVRCORE;
using UnityEngine;



namespace AntiSmoke
{
    public class VRInput : MonoBehaviour
    {
        public enum KeyCode
        {
            Back = 1,
        }

        /// <summary>
        /// Returns true as soon as any available valid controller reports the button down;
        /// unavailable controllers are skipped, and without a controller handle it is false.
        /// </summary>
        public static bool GetKeyDown(KeyCode keyCode)
        {
            foreach (var i in HvrApi.GetControllerHandle() != null ? HvrApi.GetControllerHandle().GetValidIndices() : new int[0])
            {
                var controller = HvrApi.GetControllerHandle().GetControllerByIndex(i);
                if (controller.IsAvailable())
                {
                    if (controller.IsButtonDown((ButtonType)keyCode))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
