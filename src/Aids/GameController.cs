/*
 * Holds the level's global state and drives its transitions. The static state and time can be read
 * anywhere, while StartGame, StopGame, LevelFail, LevelSuccess and LevelReady change state,
 * broadcast a MsgLevel code through GameEventHandler and play a clip on the instance's
 * AudioSource. The instance registers itself in Awake and clears itself in OnDestroy, so every
 * transition except StopGame needs a live instance. On Start it either announces ready or, with
 * ready set, starts the game.
 */
using UnityEngine;

namespace Aids
{
    public class GameController : MonoBehaviour
    {

        public AudioClip playSound;
        public AudioClip readySound;
        public AudioClip successSound;
        public AudioClip failedSound;

        public bool ready = false;

        AudioSource mAudio;

        void Awake()
        {
            _Instance = this;
            mAudio = GetComponent<AudioSource>();
        }

        static GameController _Instance;

        public static GameState state { get; private set; }
        /// <summary>
        /// Scaled seconds, counted only while Started and reset to zero by StartGame.
        /// </summary>
        public static float time { get; private set; }
        public static void StartGame()
        {
            time = 0;
            state = GameState.Started;
            GameEventHandler.SendMessage(MessageType.Level, MsgLevel.Game_Started);
            if (_Instance.playSound != null)
            {
                _Instance.mAudio.clip = _Instance.playSound;
                _Instance.mAudio.loop = true;
                _Instance.mAudio.Play();
            }
        }

        public static void StopGame()
        {
            state = GameState.Stoped;
            GameEventHandler.SendMessage(MessageType.Level, MsgLevel.Game_Stopped);
        }

        public static void LevelFail()
        {
            // Listeners get Game_Stopped before Game_Failed; LevelSuccess likewise sends it before
            // Game_Passed.
            StopGame();
            GameEventHandler.SendMessage(MessageType.Level, MsgLevel.Game_Failed);
            if (_Instance.failedSound != null)
            {
                _Instance.mAudio.clip = _Instance.failedSound;
                _Instance.mAudio.loop = false;
                _Instance.mAudio.Play();
            }
        }

        public static void LevelSuccess()
        {
            StopGame();
            GameEventHandler.SendMessage(MessageType.Level, MsgLevel.Game_Passed);
            if (_Instance.successSound != null)
            {
                _Instance.mAudio.clip = _Instance.successSound;
                // The success clip loops; the ready and failure clips play once.
                _Instance.mAudio.loop = true;
                _Instance.mAudio.Play();
            }
        }

        public static void LevelReady()
        {
            GameEventHandler.SendMessage(MessageType.Level, MsgLevel.Game_Ready);
            if (_Instance.readySound != null)
            {
                _Instance.mAudio.clip = _Instance.readySound;
                _Instance.mAudio.loop = false;
                _Instance.mAudio.Play();
            }
        }

        private void Start()
        {
            if (!ready)
            {
                LevelReady();
            }
            else
            {
                // StartG is run by name through Invoke rather than called directly, so renaming
                // StartG breaks this without a compile error.
                Invoke("StartG", 0f);
            }
        }

        private void OnDestroy()
        {
            // state is static and would otherwise outlive the scene.
            _Instance = null;
            state = GameState.Stoped;
        }

        void StartG()
        {
            StartGame();
        }

        // Update is called once per frame
        void Update()
        {
            if (state == GameState.Started)
            {
                time += Time.deltaTime;
            }
        }
    }
}
