/*
 * Values for the what argument of Level messages. GameController acts only on Fly_Dead, which
 * FlyController sends along with the dead fly.
 */
using UnityEngine;

namespace FlyFighting
{
    public class MsgLevel
    {
        public const int Game_Started = 1;
        public const int Game_Failed = 2;
        public const int Game_Passed = 3;
        public const int Game_Stopped = 4;
        public const int Game_Paused = 5;
        public const int Game_Resumed = 6;

        public const int Fly_Dead = 7;
    }
} 
