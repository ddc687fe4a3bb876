using HVRCORE;

namespace AntiSmoke
{
    /// <summary>
    /// The controller half of the hand input: each VR key answers through GetButtonState.
    /// </summary>
    public partial class HVRHandInput
    {
        protected override bool GetVRKeyDown(Button button)
        {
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
    }
}
