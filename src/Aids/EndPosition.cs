/*
 * Ends a level when a player collider enters this trigger, or once when test is ticked. With
 * nextLevel set it loads that scene through UILoadScene; otherwise it reports LevelSuccess if the
 * game is running.
 */
using UnityEngine;

namespace Aids
{
    public class EndPosition : MonoBehaviour
    {
        public string nextLevel;

        public bool test;

        private void OnTriggerEnter(Collider ohter)
        {
            if (ohter.GetComponentInParent<Player>() != null)
            {
                OnEnd();
            }
        }

        void OnEnd()
        {
            if (enabled && !string.IsNullOrEmpty(nextLevel))
            {
                // Disabling stops a second load; a later call takes the success branch instead.
                enabled = false;
                FindObjectOfType<UILoadScene>().LoadScene(nextLevel);
            }
            else
            {
                if (GameController.state == GameState.Started)
                {
                    GameController.LevelSuccess();
                }
            }

        }

        private void Update()
        {
            if(test)
            {
                // Cleared first so the inspector toggle fires OnEnd only once.
                test = false;
                OnEnd();
            }
        }
    }
}
