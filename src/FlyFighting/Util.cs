/*
 * Static helpers that turn XML attribute text into numbers. Single values fall back to a default
 * when missing or unparsable, and "min-max" text picks a random value in that range. The separator
 * arrays are single shared instances handed out by their properties.
 */
using System;
using System.Xml;
using UnityEngine;

namespace FlyFighting
{
    public static class Util
    {
        /// <summary>
        /// The properties return this array itself, not a copy, so writing into it would change
        /// later splits everywhere.
        /// </summary>
        static char[] _separatorSpace = new char[] { ' ' };
        /// <summary>
        /// 空格分隔符
        /// </summary>
        public static char[] separatorSpace { get { return _separatorSpace; } }

        static char[] _separatorRange = new char[] { '-' };
        /// <summary>
        /// 范围分隔符
        /// </summary>
        public static char[] separatorRange { get { return _separatorRange; } }

        static char[] _separatorColon = new char[] { ':' };
        /// <summary>
        /// 冒号分隔符
        /// </summary>
        public static char[] separatorColon { get { return _separatorColon; } }

        /// <summary>
        /// 换为整数
        /// </summary>
        /// <param name="s"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static int Parse(this string s, int defaultValue)
        {
            int value;
            // Null, empty or non-numeric text returns defaultValue.
            if (int.TryParse(s, out value))
            {
                return value;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 转为浮点型
        /// </summary>
        /// <param name="s"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static float ParseFloat(this string s, float defaultValue = float.NaN)
        {
            float value;
            if (float.TryParse(s, out value))
            {
                return value;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 取随机时间
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static float RangeTime(XmlNode node)
        {
            if (node != null)
            {
                // Empty pieces are dropped, so a leading minus vanishes: "-2" splits to "2" and
                // yields 2, and an empty text yields 0.
                string[] ss = node.InnerText.Split(separatorRange, StringSplitOptions.RemoveEmptyEntries);
                if (ss.Length > 1)
                {
                    // The bounds may be fractional, as in "1.5-3".
                    float min = ParseFloat(ss[0], -1);
                    float max = ParseFloat(ss[1], -1);
                    if (min >= 0 && max >= 0)
                    {
                        // The float overload of Random.Range includes both ends, so "1.5-3" gives
                        // a value from 1.5 to 3. Only the first two pieces are used, and an
                        // unparsable bound falls through to return 0.
                        return UnityEngine.Random.Range(min, max);
                    }
                }
                else if (ss.Length > 0)
                {
                    // A single value that does not parse gives -1, which callers can tell apart
                    // from the 0 returned for a missing node.
                    return ParseFloat(ss[0], -1);
                }
            }
            return 0;
        }

        /// <summary>
        /// 取随机数
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static int RangeCount(XmlNode node)
        {
            if (node != null)
            {
                string[] ss = node.InnerText.Split(separatorRange, StringSplitOptions.RemoveEmptyEntries);
                if (ss.Length > 1)
                {
                    int min = Parse(ss[0], -1);
                    int max = Parse(ss[1], -1);
                    if (min >= 0 && max >= 0)
                    {
                        // The int overload excludes max: "2-5" gives 2, 3 or 4, and "3-3" gives 3.
                        return UnityEngine.Random.Range(min, max);
                    }
                }
                else if (ss.Length > 0)
                {
                    return Parse(ss[0], -1);
                }
            }
            return 0;
        }

        /// <summary>
        /// 解析整数
        /// </summary>
        /// <param name="node"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static int ParseInt(XmlNode node, int defaultValue)
        {
            // A missing attribute arrives as a null node and returns defaultValue.
            if (node != null)
            {
                return Parse(node.InnerText, defaultValue);
            }
            return defaultValue;
        }

        /// <summary>
        /// 解析浮点
        /// </summary>
        /// <param name="node"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static float ParseFloat(XmlNode node, int defaultValue)
        {
            // defaultValue is an int here and widens to float, so a default of 1 becomes 1f.
            if (node != null)
            {
                return ParseFloat(node.InnerText, defaultValue);
            }
            return defaultValue;
        }
    }
}
