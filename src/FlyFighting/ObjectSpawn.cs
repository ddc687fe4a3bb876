/*
 * Runs timed creature spawning, driven by an XML text asset, for one level run at a time. One kept
 * instance listens for level messages: Game_Started launches the Spwan coroutine, and Game_Stopped
 * stops it and destroys the FlyController objects under the shared "Spawns" parent. Spwan walks
 * the Random entries in order and waits on each entry's time or delay. It then holds until few
 * spawns are alive and clones random prefabs of a group through RandomSpwan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace FlyFighting
{
    /// <summary>
    /// 负责生成物体的类
    /// </summary>
    public class ObjectSpawn : MonoBehaviour
    {
        public TextAsset te;
        /// <summary>
        /// 设置路径，必须以Data/开始
        /// </summary>
        const string XmlPath = "Data/Spawn";

        /// <summary>
        /// 开始的时间
        /// </summary>
        float mStartTime;

        /// <summary>
        /// 已生成的对象父结点
        /// </summary>
        GameObject mSpawnParent;

        /// <summary>
        /// 操作单例
        /// </summary>
        static ObjectSpawn mInstance;
        void Awake()
        {
            // Only the first instance is kept; a later one removes just this component and returns
            // before registering, so messages reach one spawner.
            if (mInstance == null)
            {
                mInstance = this;
            }
            else
            {
                Destroy(this);
                return;
            }
            GameEventHandler.RegisterListner(OnMessage, MessageType.Level);
        }

        private void OnDestroy()
        {
            GameEventHandler.UnregisterListner(OnMessage, MessageType.Level);
        }

        /// <summary>
        /// Game_Started starts a spawn run, and Game_Stopped stops it and clears live creatures;
        /// returning false does not mark the message as handled.
        /// </summary>
        public bool OnMessage(MessageType msgType, int what, params object[] args)
        {
            if (msgType == MessageType.Level)
            {
                switch (what)
                {
                    case MsgLevel.Game_Started://开始游戏
                        StartSpwan();
                        break;
                    case MsgLevel.Game_Stopped://游戏结束
                        StopSpwan();
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// 停止生成物体，并销毁已经生成的物体
        /// </summary>
        public static void StopSpwan()
        {
            if (mInstance != null)
            {
                mInstance.StopAllCoroutines();
                if (mInstance.mSpawnParent != null)
                {
                    // Only objects carrying a FlyController are destroyed; the Spawns object
                    // itself stays and is reused by the next run.
                    FlyController[] fs = mInstance.mSpawnParent.GetComponentsInChildren<FlyController>();
                    foreach (FlyController f in fs)
                    {
                        Destroy(f.gameObject);
                    }
                }
            }
        }

        public static void StartSpwan()
        {
            if (mInstance != null)
            {
                mInstance.StartCoroutine(mInstance.Spwan());
            }
        }

        /// <summary>
        /// Each run reparses the asset and resets mStartTime, so "time" attributes are measured
        /// from this run's start.
        /// </summary>
        IEnumerator<YieldInstruction> Spwan()
        {
            XmlDocument doc = new XmlDocument();
            using (MemoryStream stream = new MemoryStream(te.bytes))
            {
                doc.Load(stream);
            }
            mStartTime = Time.time;
            XmlNode spawn = doc.DocumentElement.SelectSingleNode("./Spawn");
            foreach (XmlNode node in spawn.ChildNodes)
            {
                // Every child node costs one frame before it is examined, whatever its name.
                yield return (null);
                string name = node.Name;
                if (name == "Random")
                {
                    float time = Util.RangeTime(node.Attributes["time"]);
                    if (time > 0)
                    {
                        // An absolute "time" is turned into the wait still left: with time="10"
                        // and 4 s already gone, it waits 6 s.
                        time -= (Time.time - mStartTime);
                        yield return (new WaitForSeconds(time));
                    }
                    else if ((time = Util.RangeTime(node.Attributes["delay"])) > 0)
                    {
                        // "delay" waits relative to the previous entry instead; with neither
                        // attribute, RangeTime gives 0 and the entry proceeds at once.
                        yield return (new WaitForSeconds(time));
                    }
                    else if (time < -0.001)
                    {
                        // Reached when delay is unparsable, since RangeTime returns -1 then; the
                        // entry is skipped.
                        continue;//防止误操作导致无限循环
                    }
                    // Random.Range with int bounds excludes 4, so the threshold is 1, 2 or 3.
                    int minCount = UnityEngine.Random.Range(1, 4);
                    if (mSpawnParent == null) { mSpawnParent = new GameObject("Spawns"); }
                    // Holds the entry until the live count under Spawns falls to the threshold,
                    // checking once per frame.
                    while (mSpawnParent.transform.childCount > minCount)
                    {
                        yield return (null);
                    }
                    int count = Util.RangeCount(node.Attributes["count"]);
                    if (count > 0)
                    {
                        int gid = Util.ParseInt(node.Attributes["gid"], -1);
                        float chance = Util.ParseFloat(node.Attributes["chance"], 1);
                        if (gid >= 0)
                        {
                            // The chance is drawn per creature and the loop ends at the first
                            // miss: count 3 with chance 0.5 spawns all three with probability
                            // 0.125. A missing chance defaults to 1, which always passes.
                            while (count-- > 0 && UnityEngine.Random.value <= chance)//判断生成概率
                            {
                                RandomSpwan(ObjectManager.GetRandomObject(gid).gameObject);
                            }
                        }
                    }
                }
            }
        }

        private void RandomSpwan(GameObject o)
        {
            if (mSpawnParent == null)
            {
                mSpawnParent = new GameObject("Spawns");
            }
            FlyPosition p = null;
            do
            {
                p = FlyPosition.positions[UnityEngine.Random.Range(0, FlyPosition.positions.Count)];
            } while (p.type == FlyPosition.PositionType.Danger);//不在危险的地方生成
            o = Instantiate(o, mSpawnParent.transform);
            o.transform.position = p.transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));//随机位置
        }
    }
}
