using UnityEngine;
using UnityEngine.UI;

namespace Aids
{
    [RequireComponent(typeof(CanvasGroup))]
    public class CursorHider : MonoBehaviour
    {
        CanvasGroup mGroup;

        // Start is called before the first frame update
        void Start()
        {
            mGroup = GetComponent<CanvasGroup>();
        }

        // Update is called once per frame
        void Update()
        {
            // Visible in every state except Started. Only alpha changes; the group's other
            // settings are left untouched.
            if (GameController.state != GameState.Started)
            {
                mGroup.alpha = 1f;
            }
            else
            {
                mGroup.alpha = 0f;
            }
        }
    }
}
