/*
 * Runs the level session as a persistent singleton. Static methods start, pause, resume and stop
 * the game; they set Time.timeScale and the pause low-pass filter, switch music, and broadcast the
 * matching Level messages. Update counts the level timer down while started and, at zero, stops
 * the game, plays the completion music and calls Unlock on the scene's UnlockLevel. The Menu
 * button toggles pause. On each Fly_Dead message, score grows by the value ObjectManager lists for
 * the dead object's id.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FlyFighting
{
    public class GameController : MonoBehaviour
    {
        public enum GameState
        {
            Stoped,
            Started,
            Paused,
        }

        public float levelTime = 90f;
        /// <summary>
        /// Seconds left in the level; set to levelTime by StartGame and extended by AddTime.
        /// </summary>
        public static float currentTime
        {
            get; private set;
        }

        public KeyCode pauseKey = KeyCode.Escape;

        public static int score
        {
            get;
            private set;
        }

        private static GameState _gameState = GameState.Stoped;
        public static GameState gameState => _gameState;

        /// <summary>
        /// The first instance to wake. Later copies remove this component, and the static methods
        /// that touch mInstance rely on it existing.
        /// </summary>
        private static GameController mInstance;

        void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
                // Survives scene loads and listens for Level messages for its whole life.
                DontDestroyOnLoad(gameObject);
                GameEventHandler.RegisterListner(OnMessage, MessageType.Level);

                mAudio = GetComponent<AudioSource>();
                mAudioFilter = GetComponent<AudioLowPassFilter>();
                // Needs an AudioSource and an AudioLowPassFilter on the same object. The filter is
                // enabled only while paused.
                mAudioFilter.enabled = false;
            }
            else Destroy(this);

            // This runs for every copy and gathers hand inputs once, so IsBackDown polls only
            // hands present at that time.
            mVRHandInputs = FindObjectsOfType<VRHandInput>();
        }

        void OnDestroy()
        {
            GameEventHandler.UnregisterListner(OnMessage, MessageType.Level);
        }

        public bool OnMessage(MessageType msgType, int what, params object[] args)
        {
            if(msgType == MessageType.Level)
            {
                switch (what)
                {
                    case MsgLevel.Game_Started:
                        break;
                    case MsgLevel.Game_Failed:
                        break;
                    case MsgLevel.Game_Passed:
                        break;
                    case MsgLevel.Game_Stopped:
                        break;
                    case MsgLevel.Game_Paused:
                        break;
                    case MsgLevel.Game_Resumed:
                        break;
                    case MsgLevel.Fly_Dead:
                        // The dead fly object arrives as the first argument, and the id of its
                        // IdentifiedObject selects the score from ObjectManager.
                        score += ObjectManager.GetScore((args[0] as GameObject).GetComponent<IdentifiedObject>().id);
                        break;
                }
            }

            // Returning false lets later listeners receive the message too.
            return false;
        }

        public AudioClip levelComplete;
        public AudioClip level;
        public AudioClip menu;

        AudioSource mAudio;
        AudioLowPassFilter mAudioFilter;

        public static void PlayMenuMusic()
        {
            mInstance.mAudio.clip = mInstance.menu;
            mInstance.mAudio.Play();
            mInstance.mAudio.loop = true;
        }

        public static void PlayLevelCompleteMusic()
        {
            mInstance.mAudio.clip = mInstance.levelComplete;
            mInstance.mAudio.Play();
            mInstance.mAudio.loop = false;
        }

        public static void PlayLevelMusic()
        {
            if(mInstance.level != null)
            {
                mInstance.mAudio.clip = mInstance.level;
                mInstance.mAudio.Play();
                mInstance.mAudio.loop = true;
            }
        }

        public static void StartGame()
        {
            if (mInstance != null)
            {
                // Restores normal time speed even when a paused game is restarted.
                Time.timeScale = 1;
                currentTime = mInstance.levelTime;
                score = 0;
                _gameState = GameState.Started;
                mInstance.mAudioFilter.enabled = false;

                PlayLevelMusic();

                GameEventHandler.SendMessage(MessageType.Level, MsgLevel.Game_Started);
            }
        }

        public static void PauseGame()
        {
            if (_gameState == GameState.Started)
            {
                _gameState = GameState.Paused;
                // With timeScale at 0, deltaTime-based timers stop advancing.
                Time.timeScale = 0;
                mInstance.mAudioFilter.enabled = true;

                GameEventHandler.SendMessage(MessageType.Level, MsgLevel.Game_Paused);
            }
        }

        public static void ContinuGame()
        {
            if (_gameState == GameState.Paused)
            {
                _gameState = GameState.Started;
                Time.timeScale = 1;
                mInstance.mAudioFilter.enabled = false;

                GameEventHandler.SendMessage(MessageType.Level, MsgLevel.Game_Resumed);
            }
        }

        public static void StopGame()
        {
            if (mInstance != null)
            {
                Time.timeScale = 1;
                _gameState = GameState.Stoped;
                mInstance.mAudioFilter.enabled = false;

                GameEventHandler.SendMessage(MessageType.Level, MsgLevel.Game_Stopped);
            }
        }

        VRHandInput[] mVRHandInputs;

        public static void AddTime(int time)
        {
            currentTime += time;
        }

        void Update()
        {
            if(gameState == GameState.Started)
            {
                currentTime -= Time.deltaTime;
                // At zero the timer is clamped, the game stops, the completion music plays and the
                // level unlock runs, all in the same frame.
                if(currentTime <= 0)
                {
                    currentTime = 0;

                    StopGame();

                    PlayLevelCompleteMusic();

                    FindObjectOfType<UnlockLevel>().Unlock();
                }
                else
                {
                    // Menu pauses only while time remains. The next press while paused resumes,
                    // and each frame handles only one branch.
                    if (IsBackDown())
                    {
                        PauseGame();
                    }
                }
            }
            else if(gameState == GameState.Paused)
            {
                if (IsBackDown())
                {
                    ContinuGame();
                }
            }
        }

        bool IsBackDown()
        {
            foreach(var e in mVRHandInputs)
            {
                // Uses GetKeyDown, so holding the button toggles pause only once.
                if(e.GetKeyDown(VRHandInput.Button.Menu))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
