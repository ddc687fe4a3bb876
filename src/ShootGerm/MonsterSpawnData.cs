/*
 * Deserialization target for spawn tables: each key maps to a list of entries, each pairing a
 * position id with a monster id.
 */
using System.Collections.Generic;

namespace ShootGerm
{
    public class MonsterSpawnData
    {
        public Dictionary<string, List<MonsterSpawnDetail>> spawnDetail;

        public struct MonsterSpawnDetail
        {
            public int positionID;
            public string monsterID;

            public override string ToString()
            {
                return "PositionID:[" + positionID + "]|MonsterID:[" + monsterID + "]";
            }
        }

        public override string ToString()
        {
            string txt = string.Empty;
            var list = new List<string>(spawnDetail.Keys);
            for (int i = 0; i < list.Count; ++i)
            {
                // Only each key and its entry count are printed, not the individual entries, and
                // the result begins with a newline.
                txt += ("\nKey:[" + list[i]
                    + "]|Number:[" + spawnDetail[list[i]].Count
                    + "]");
            }

            return txt;
        }
    }
}
