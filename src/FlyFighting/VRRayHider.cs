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

        /// <summary>
        /// Registered for all message types but acts only on level messages. Pointer rays are
        /// hidden during play (start, resume) and shown for menus (end, pause).
        /// </summary>
        public bool OnMessage(MessageType msgType, int what, params object[] args)
        {
            if (msgType == MessageType.Level)
            {
                switch (what)
                {
                    case 1://开始游戏
                    case 6://继续游戏
                        foreach (VRRayController r in VRInputModule.rays)
                        {
                            r.enabled = false;
                        }
                        break;
                    case 4://结束游戏
                    case 5://暂停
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
