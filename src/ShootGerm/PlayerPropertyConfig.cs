/*
 * Lazily loaded singleton that holds player stats keyed by id. Init loads a Resources text asset,
 * SaveHelper deserializes it, and its dictionary replaces the empty default. GetDetail calls Init
 * on first use and returns default(PlayerPropertyDetail), with all fields zero, for unknown keys.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ShootGerm
{
    public class PlayerPropertyConfig
    {
        private const string FILE_PATH = "PlayerPropertyConfig/playerproperty";

        private static PlayerPropertyConfig mInstance = null;
        private PlayerPropertyConfig()
        {
        }

        private Dictionary<string, PlayerPropertyData.PlayerPropertyDetail> playerData =
            new Dictionary<string, PlayerPropertyData.PlayerPropertyDetail>();

        private static string GetWinReadPath(string fileName)
        {
            return Application.dataPath + "/../" + fileName + ".csv";
        }

        private static string GetWinSavePath(string fileName)
        {
            return Application.dataPath + "/ShootGerm/Resources/PlayerPropertyConfig/" + fileName + ".txt";
        }

        private void ReadData()
        {
            TextAsset txtAsset = Resources.Load(FILE_PATH, typeof(TextAsset)) as TextAsset;

            // If the asset is absent, every lookup returns the zeroed default; for example,
            // Bullet's hit cooldown would then read an attackFrequence of 0.
            if (null == txtAsset)
            {
                Debug.LogError("未检测到怪物属性配置文件");
                return;
            }

            var data = SaveHelper.ReadData(txtAsset.text, typeof(PlayerPropertyData), false) as PlayerPropertyData;

            playerData = data.propertyDetail;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public static void Init()
        {
            mInstance = new PlayerPropertyConfig();
            mInstance.ReadData();
        }

        public static PlayerPropertyData.PlayerPropertyDetail GetDetail(string key)
        {
            if (mInstance == null)
            {
                Init();
            }

            if (mInstance.playerData.ContainsKey(key))
            {
                return mInstance.playerData[key];
            }

            // There is no marker field, so callers cannot tell a missing key from a stored entry
            // whose values are all zero.
            return default(PlayerPropertyData.PlayerPropertyDetail);
        }
    }
}
