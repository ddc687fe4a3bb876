/*
 * Lazily loaded singleton that maps a key to the list of monster placements for that key, read
 * once from a Resources text asset through SaveHelper. GetStages reports how many keys were
 * loaded, and GetDetail returns one key's list. Either getter runs Init when no instance exists,
 * so no setup call is needed before use.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ShootGerm
{
    public class MonsterSpawnConfig
    {
        private const string FILE_PATH = "MonsterSpawnConfig/monsterspawn";

        private static MonsterSpawnConfig mInstance = null;
        private MonsterSpawnConfig()
        {
        }

        private Dictionary<string, List<MonsterSpawnData.MonsterSpawnDetail>> spawnData =
            new Dictionary<string, List<MonsterSpawnData.MonsterSpawnDetail>>();

        private static string GetWinReadPath(string fileName)
        {
            return Application.dataPath + "/../" + fileName + ".csv";
        }

        private static string GetWinSavePath(string fileName)
        {
            return Application.dataPath + "/ShootGerm/Resources/MonsterSpawnConfig/" + fileName + ".txt";
        }

        private void ReadData()
        {
            TextAsset txtAsset = Resources.Load(FILE_PATH, typeof(TextAsset)) as TextAsset;

            if (null == txtAsset)
            {
                // A missing file leaves the dictionary empty, so GetStages then returns 0 and
                // GetDetail returns null.
                Debug.LogError("未检测到怪物生成配置文件");
                return;
            }

            var data = SaveHelper.ReadData(txtAsset.text, typeof(MonsterSpawnData), false) as MonsterSpawnData;

            spawnData = data.spawnDetail;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public static void Init()
        {
            mInstance = new MonsterSpawnConfig();
            mInstance.ReadData();
        }

        public static int GetStages()
        {
            if (mInstance == null)
            {
                Init();
            }

            return mInstance.spawnData.Count;
        }

        public static List<MonsterSpawnData.MonsterSpawnDetail> GetDetail(string key)
        {
            if (mInstance == null)
            {
                Init();
            }

            if (mInstance.spawnData.ContainsKey(key))
            {
                // The stored list itself is returned, so a caller that modifies it changes the
                // cached data for later calls.
                return mInstance.spawnData[key];
            }

            return null;
        }
    }
}
