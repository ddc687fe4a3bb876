/*
 * Holds one language's key/value strings and renders them as text for inspection.
 */
using System.Collections.Generic;

namespace ShootGerm
{
    public class LTLocalizationData
    {
        public string LanguageType;
        public Dictionary<string, string> LanguageData;

        /// <summary>
        /// Produces "LanguageType:x" followed by one "Key:[k]|Value:[v]" line per entry.
        /// LanguageData must be non-null, because copying its keys throws otherwise.
        /// </summary>
        public override string ToString()
        {
            string content = "LanguageType:" + LanguageType;
            List<string> keys = new List<string>(LanguageData.Keys);
            for (int i = 0; i < keys.Count; i++)
            {
                content = content + "\nKey:[" + keys[i] + "]|Value:[" + LanguageData[keys[i]] + "]";
            }
            return content;
        }
    }
}
