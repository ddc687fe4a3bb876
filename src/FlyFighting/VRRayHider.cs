/*
 * Listens to every message type but acts only on level messages. It disables each VR pointer ray
 * in VRInputModule.rays when the game starts or resumes, and re-enables them when it stops or
 * pauses. OnMessage returns false in every case.
 */
using UnityEngine;
namespace FlyFighting
{
    public class VRRayHider : MonoBehaviour
    {
        void Awake()
        {
            GameEventHandler.RegisterListner(OnMessage, MessageType.All);
        }

        private void OnDestroy()
        {
            GameEventHandler.UnregisterListner(OnMessage, MessageType.All);
        }

        public bool OnMessage(MessageType msgType, int what, params object[] args)
        {
            if (msgType == MessageType.Level)
            {
                switch (what)
                {
                    case MsgLevel.Game_Started://开始游戏
                    case MsgLevel.Game_Resumed://继续游戏
                        // The rays list is read at message time, so rays added later keep their
                        // state until the next message.
                        foreach (VRRayController r in VRInputModule.rays)
                        {
                            r.enabled = false;
                        }
                        break;
                    case MsgLevel.Game_Stopped://结束游戏
                    case MsgLevel.Game_Paused://暂停
                        foreach (VRRayController r in VRInputModule.rays)
                        {
                            r.enabled = true;
                        }
                        break;
                }
            }
            return false;
        }
    }
}
