/*
 * Deserialization target for player stats: a dictionary from id to maximum HP, attack power,
 * attack frequency and bullet speed, with ToString dumps for logging.
 */
using System.Collections.Generic;

namespace ShootGerm
{
    public class PlayerPropertyData
    {
        public Dictionary<string, PlayerPropertyDetail> propertyDetail;

        public struct PlayerPropertyDetail
        {
            public int Hp;						//最大生命值
            public int power;					//攻击强度
            public float attackFrequence;		//攻击频率
            public float bulletSpeed;           //子弹速度

            public override string ToString()
            {
                // The name is fixed text because the struct has no name field.
                return "Name:[player]|Hp:[" + Hp + "]|Power:[" + power + "]|AttackFrequence:[" + attackFrequence + "]BulletSpeed:" + bulletSpeed + "]";
            }
        }

        public override string ToString()
        {
            string txt = string.Empty;
            var list = new List<string>(propertyDetail.Keys);
            for (int i = 0; i < list.Count; ++i)
            {
                // One newline-prefixed line per id, so an empty table gives an empty string.
                txt += ("\nId:[" + list[i] + "]|" + propertyDetail[list[i]].ToString());
            }

            return txt;
        }
    }

}
