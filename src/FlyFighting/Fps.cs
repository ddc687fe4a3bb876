/*
 * Shows a frames-per-second value on the attached Text, averaged over windows of at least one
 * second of unscaled time. It also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FlyFighting
{
    [RequireComponent(typeof(Text))]
    [ExecuteInEditMode]
    public class Fps : MonoBehaviour
    {
        Text mText;

        float mDeltaTime;

        float mDeltaFrameCount;

        float mFps;

        void OnEnable()
        {
            mText = GetComponent<Text>();
        }

        void LateUpdate()
        {
            mDeltaTime += Time.unscaledDeltaTime;
            mDeltaFrameCount++;
            if (mDeltaTime >= 1)
            {
                // For example, 75 frames over 1.02 seconds gives about 73.5. Because the time is
                // unscaled, a paused timeScale does not stall it.
                mFps = mDeltaFrameCount / mDeltaTime;
                // Each window starts afresh, its time with its frame count.
                mDeltaTime = 0;
                mDeltaFrameCount = 0;
            }

            if (mText != null)
                mText.text = string.Format("Fps: {0}", mFps);
        }
    }
}
