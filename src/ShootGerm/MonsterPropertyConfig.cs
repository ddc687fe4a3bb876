/*
 * Lazily loaded singleton that holds monster stats keyed by id. The first GetDetail call, or an
 * explicit Init, loads a TextAsset from Resources. SaveHelper deserializes it into
 * MonsterPropertyData, whose dictionary replaces the empty default. Unknown keys yield a freshly
 * built detail rather than null or an exception.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ShootGerm
{
    public class MonsterPropertyConfig
    {
        private const string FILE_PATH = "MonsterPropertyConfig/monsterproperty";

        private static MonsterPropertyConfig mInstance = null;
        private MonsterPropertyConfig()
        {
        }

        private Dictionary<string, MonsterPropertyData.MonsterPropertyDetail> monsterData =
            new Dictionary<string, MonsterPropertyData.MonsterPropertyDetail>();

        private static string GetWinReadPath(string fileName)
        {
            return Application.dataPath + "/../" + fileName + ".csv";
        }

        private static string GetWinSavePath(string fileName)
        {
            return Application.dataPath + "/ShootGerm/Resources/MonsterPropertyConfig/" + fileName + ".txt";
        }

        private void ReadData()
        {
            TextAsset txtAsset = Resources.Load(FILE_PATH, typeof(TextAsset)) as TextAsset;

            // If the asset is missing, the dictionary stays empty, so every later lookup falls
            // back to the freshly built detail.
            if(null == txtAsset)
            {
                Debug.LogError("未检测到怪物属性配置文件");
                return;
            }

            var data = SaveHelper.ReadData(txtAsset.text, typeof(MonsterPropertyData), false) as MonsterPropertyData;

            monsterData = data.propertyDetail;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public static void Init()
        {
            // Calling Init again creates a new instance and rereads the file, discarding the
            // previous data.
            mInstance = new MonsterPropertyConfig();
            mInstance.ReadData();
        }

        public static MonsterPropertyData.MonsterPropertyDetail GetDetail(string key)
        {
            if (mInstance == null)
            {
                Init();
            }

            if (mInstance.monsterData.ContainsKey(key))
            {
                return mInstance.monsterData[key];
            }

            return new MonsterPropertyData.MonsterPropertyDetail() { name = string.Empty };
        }
    }
}
