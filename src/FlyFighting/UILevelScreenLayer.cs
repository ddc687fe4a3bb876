/*
 * Each frame refreshes the HUD's time and score texts from GameController while the game state is
 * Started, and blanks them in any other state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FlyFighting
{
    public class UILevelScreenLayer : MonoBehaviour
    {
        public string timeTextFormat = "时间 {0:00.}:{1:00.}";
        public string scoreTextFormat = "分数：{0}";

        public Text timeText;
        public Text scoreText;

        // Update is called once per frame
        void Update()
        {

            if (timeText != null)
            {
                if (GameController.gameState == GameController.GameState.Started)
                {
                    // The cast applies before the division, so 125.7 s becomes 125 and splits into
                    // minutes 2 and seconds 5, shown as "02:05" with the default format.
                    timeText.text = string.Format(timeTextFormat, (int)GameController.currentTime / 60, (int)GameController.currentTime % 60);
                }
                else
                {
                    timeText.text = null;
                }
            }

            if (scoreText != null)
            {
                if (GameController.gameState == GameController.GameState.Started)
                {
                    scoreText.text = string.Format(scoreTextFormat, GameController.score);
                }
                else
                {
                    scoreText.text = null;
                }
            }
        }
    }
}
