/*
 * Drives the menu panels from level messages and button callbacks. Start shows the how-to-play
 * panel on the first load only. Game_Started hides the four panels. Game_Stopped opens the menu
 * after a user stop, or otherwise the game-over panel one second later, and pause messages toggle
 * the paused panel. Buttons forward to GameController's static calls.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FlyFighting
{
    public class UIMain : MonoBehaviour
    {
        /// <summary>
        /// Static, so it outlives scene reloads: every Start after the first goes straight to the
        /// menu.
        /// </summary>
        static bool firstShow = true;

        public string scoreTextFormat;
        public Text scoreText;

        public GameObject uiGameOver;
        public GameObject uiMenu;
        public GameObject uiHowToPlay;
        public GameObject uiGamePaused;

        /// <summary>
        /// Set by StopGame, so a Game_Stopped arriving after a user stop is told apart from a
        /// natural end; it is cleared when used.
        /// </summary>
        bool userStopGameFlag;

        void Awake()
        {
            GameEventHandler.RegisterListner(OnMessage, MessageType.Level);
        }

        // Use this for initialization
        void Start()
        {
            uiGameOver.SetActive(false);
            uiMenu.SetActive(false);
            uiHowToPlay.SetActive(true);
            uiGamePaused.SetActive(false);
            if (!firstShow)
            {
                BtnHowToPlayOk();
            }
            firstShow = false;
        }

        private void OnDestroy()
        {
            GameEventHandler.UnregisterListner(OnMessage, MessageType.Level);
        }

        public bool OnMessage(MessageType msgType, int what, params object[] args)
        {
            if (msgType == MessageType.Level)
            {
                switch (what)
                {
                    case MsgLevel.Game_Started://开始游戏
                        uiGameOver.SetActive(false);
                        uiMenu.SetActive(false);
                        uiHowToPlay.SetActive(false);
                        uiGamePaused.SetActive(false);
                        break;
                    case MsgLevel.Game_Stopped://结果游戏
                        if (userStopGameFlag)
                        {
                            userStopGameFlag = false;
                            uiMenu.SetActive(true);
                        }
                        else
                        {
                            // Invoke finds the method by its name string, so renaming GameOvered
                            // breaks this call with no compile error.
                            Invoke("GameOvered", 1);
                        }
                        uiGamePaused.SetActive(false);
                        break;
                    case MsgLevel.Game_Paused:
                        uiGamePaused.SetActive(true);
                        break;
                    case MsgLevel.Game_Resumed:
                        uiGamePaused.SetActive(false);
                        break;
                }
            }
            return false;
        }

        void GameOvered()
        {
            uiGameOver.SetActive(true);
            uiMenu.SetActive(false);
            uiHowToPlay.SetActive(false);

            if (scoreText != null)
            {
                // Shows the score as it stands when the delayed call runs.
                scoreText.text = string.Format(scoreTextFormat, GameController.score);
            }
        }

        public void ContinueGame()
        {
            GameController.ContinuGame();
        }

        public void StopGame()
        {
            // The flag must be set before GameController.StopGame, so it is already in place if
            // the stop message is delivered during that call.
            userStopGameFlag = true;
            GameController.StopGame();
            GameController.PlayMenuMusic();
        }

        public void StartGame()
        {
            GameController.StartGame();
        }

        public void BtnReturnToMenu()
        {
            uiGameOver.SetActive(false);
            uiMenu.SetActive(true);
            uiHowToPlay.SetActive(false);
            GameController.PlayMenuMusic();
        }

        public void BtnHowToPlayOk()
        {
            uiGameOver.SetActive(false);
            uiMenu.SetActive(true);
            uiHowToPlay.SetActive(false);
        }

        public void QuitGame()
        {
            Destroy(FindObjectOfType<GameController>().gameObject);
            AppListController.BackToGameCenter();
        }
    }
}
