/*
 * Works as a static message bus. Callbacks register for one MessageType or for All. SendMessage
 * calls the type's listeners in registration order, then the All listeners. A true return from a
 * type listener skips the rest of that type's list but not the All list, while true from an All
 * listener ends dispatch. ToArray snapshots let callbacks register or unregister during dispatch.
 */
using System.Collections.Generic;
using UnityEngine;


namespace FlyFighting
{
    public class GameEventHandler
    {
        public delegate bool OnMessage(MessageType msgType, int what, params object[] args);

        /// <summary>
        /// One lazily created list per MessageType, indexed by its integer value, so values must
        /// stay below 255.
        /// </summary>
        private List<OnMessage>[] mLisnters = new List<OnMessage>[255];
        private List<OnMessage> mLisnersAll = new List<OnMessage>();

        private static GameEventHandler mHandler;

        public static void RegisterListner(OnMessage handler, MessageType msgType)
        {
            // The bus is created on first registration; sending before that does nothing.
            if (mHandler == null)
                mHandler = new GameEventHandler();

            if(msgType == MessageType.All)
            {
                mHandler.mLisnersAll.Add(handler);
            }
            else
            {
                var lisnters = mHandler.mLisnters[(int)msgType];
                if(lisnters == null)
                {
                    lisnters = mHandler.mLisnters[(int)msgType] = new List<OnMessage>();
                }
                lisnters.Add(handler);
            }
        }

        public static bool UnregisterListner(OnMessage handler, MessageType msgType)
        {
            if (mHandler == null)
                return false;

            if (msgType == MessageType.All)
            {
                return mHandler.mLisnersAll.Remove(handler);
            }
            else
            {
                var lisnters = mHandler.mLisnters[(int)msgType];
                return lisnters != null && lisnters.Remove(handler);
            }
        }

        public static void SendMessage(MessageType msgType, int what, params object[] args)
        {
            if (mHandler == null)
                return;

            var lisnters = mHandler.mLisnters[(int)msgType];

            if(lisnters != null)
            {
                foreach (var e in lisnters.ToArray())
                {
                    if (e.Invoke(msgType, what, args))
                        break;
                }
            }

            foreach (var e in mHandler.mLisnersAll.ToArray())
            {
                if (e.Invoke(msgType, what, args))
                    return;
            }
        }

        public static void ClearAllListner()
        {
            // Drops every listener by discarding the bus; the next registration starts a new one.
            mHandler = null;
        }
    }
}
