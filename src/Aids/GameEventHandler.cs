/*
 * A static message bus: listeners register for one MessageType or for all types, and SendMessage
 * calls them synchronously with the type, an int code and optional arguments. The backing instance
 * is created on the first registration and dropped by ClearAllListner, which discards every list
 * at once. GameController uses it to broadcast level state changes with the MsgLevel codes.
 */
using System.Collections.Generic;

namespace Aids
{
    public class GameEventHandler
    {
        /// <summary>
        /// Returning true stops the remaining listeners in the list being dispatched.
        /// </summary>
        public delegate bool OnMessage(MessageType msgType, int what, params object[] args);

        private static GameEventHandler mHandler;
        /// <summary>
        /// One list per type, indexed by the enum value cast to byte and created on first
        /// registration; the cast keeps only the low 8 bits, so each type's low byte must be below
        /// 255 to fit the 255 slots.
        /// </summary>
        List<OnMessage>[] mLisnters = new List<OnMessage>[255];
        List<OnMessage> mLisnersAll = new List<OnMessage>();

        public static void RegisterListner(OnMessage handler, MessageType msgType)
        {
            if (mHandler == null)
            {
                mHandler = new GameEventHandler();
            }
            if (msgType == MessageType.All)
            {
                // There is no duplicate check, so a handler added twice is called twice per
                // message.
                mHandler.mLisnersAll.Add(handler);
            }
            else
            {
                List<OnMessage> m = mHandler.mLisnters[(byte)msgType];
                if (m == null)
                {
                    m = mHandler.mLisnters[(byte)msgType] = new List<OnMessage>();
                }
                m.Add(handler);
            }
        }

        public static bool UnregisterListner(OnMessage handler, MessageType msgType)
        {
            if (mHandler == null)
            {
                return false;
            }
            if (msgType == MessageType.All)
            {
                // List.Remove drops only the first matching entry and returns false if none is
                // found, so a handler registered twice needs two calls.
                return mHandler.mLisnersAll.Remove(handler);
            }
            else
            {
                List<OnMessage> m = mHandler.mLisnters[(byte)msgType];
                return m != null && m.Remove(handler);
            }
        }

        /// <summary>
        /// Does nothing before any registration. Typed listeners run first, in registration order;
        /// a true result stops only that list, and the All list still runs. Each list is copied
        /// before dispatch, so a listener may register or unregister during it.
        /// </summary>
        public static void SendMessage(MessageType msgType, int what, params object[] args)
        {
            if (mHandler == null)
            {
                return;
            }
            List<OnMessage> m = mHandler.mLisnters[(byte)msgType];
            if (m != null)
            {
                foreach (var l in m.ToArray())
                {
                    if (l(msgType, what, args))
                    {
                        break;
                    }
                }
            }
            foreach (var l in mHandler.mLisnersAll.ToArray())
            {
                if (l(msgType, what, args))
                {
                    break;
                }
            }
        }

        public static void ClearAllListner()
        {
            // Messages sent after this are ignored until the next registration creates a fresh
            // handler.
            mHandler = null;
        }
    }

    /// <summary>
    /// Codes sent as what with MessageType.Level by GameController.
    /// </summary>
    public class MsgLevel
    {
        public const int Game_Started = 1;
        public const int Game_Failed = 2;
        public const int Game_Passed = 3;
        public const int Game_Stopped = 4;
        public const int Game_Ready = 5;
    }
}
