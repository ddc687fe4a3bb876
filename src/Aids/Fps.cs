using UnityEngine;
using UnityEngine.UI;

namespace Aids
{
    [RequireComponent(typeof(Text))]
    [ExecuteInEditMode]
    public class Fps : MonoBehaviour
    {
        Text mText;
        float mDeltaTime = 0f;
        float mDeltaFrameCount = 0;
        float mFps;
        void OnEnable()
        {
            mText = GetComponent<Text>();
        }

        /// <summary>
        /// Averages over at least one unscaled second, unaffected by timeScale; each second starts
        /// afresh. Example: 61 frames in 1.02 s gives about 59.8.
        /// </summary>
        void LateUpdate()
        {
            mDeltaTime += Time.unscaledDeltaTime;

            mDeltaFrameCount += 1;
            if (mDeltaTime >= 1f)
            {
                mFps = mDeltaFrameCount / mDeltaTime;
                mDeltaTime = 0f;
                mDeltaFrameCount = 0f;
            }
            if (mText != null)
            {
                mText.text = $"Fps: {mFps}";
            }
        }
    }
}
