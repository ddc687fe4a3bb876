/*
 * Deserialization target for monster stats: a dictionary from monster id to a struct of tunable
 * values such as hit points, attack power, bullet HP and speed. Both ToString overrides build a
 * readable dump, one line per id.
 */
using System.Collections.Generic;
using System;

namespace ShootGerm
{
    public class MonsterPropertyData
    {
        public Dictionary<string, MonsterPropertyDetail> propertyDetail;

        /// <summary>
        /// This is a value type, so entries returned from the config are copies, and editing one
        /// does not change the stored table.
        /// </summary>
        public struct MonsterPropertyDetail
        {
            public string name;                             ////怪物类型
            public string type;
            public int Hp;						            //最大生命值
            public int power;						        //攻击强度
            public int bulletHp;						    //子弹Hp
            public float attackFrequence;					//攻击频率
            public float attackChance;                      //攻击概率
            public float bubbleTime;
            public float bulletSpeed;					    //子弹速度

            public override string ToString()
            {
                return "Name:[" + name + "]|Type:[" + type
                    + "]|Hp:[" + Hp + "]|Power:[" + power
                    +"]|BulletHp:[" + bulletHp + "]|AttackFrequence:[" + attackFrequence + "]|AttackChance:[" + attackChance 
                    + "]|BubbleTime:[" + bubbleTime + "]|BulletSpeed:" + bulletSpeed + "]";
            }
        }

        public override string ToString()
        {
            string txt = string.Empty;
            var list = new List<string>(propertyDetail.Keys);
            for(int i = 0; i < list.Count; ++i)
            {
                // Each line starts with a newline, so the result begins with one, and an empty
                // dictionary yields an empty string.
                txt += ("\nId:[" + list[i] + "]|" + propertyDetail[list[i]].ToString());
            }

            return txt;
        }
    }

}
