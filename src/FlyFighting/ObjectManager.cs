/*
 * Loads object data once from the XML text asset te, in the persistent singleton's Awake, and
 * answers static lookups. Object elements link an id to an entry of the inspector objects array
 * and to a score. RObject elements define weighted groups of those ids, which GetRandomObject
 * draws from. Object elements are read first because groups resolve their ids through mId2Object.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace FlyFighting
{
    public class ObjectManager : MonoBehaviour
    {
        const string XmlPath = "Data/Objects";

        public IdentifiedObject[] objects;
        public TextAsset te;

        //id, obj
        private Dictionary<int, IdentifiedObject> mId2Object = new Dictionary<int, IdentifiedObject>();

        //rid, weighted obj
        private Dictionary<int, WeightedObject[]> mId2Group = new Dictionary<int, WeightedObject[]>();

        /// <summary>
        /// Score per object id, filled from the score attribute with a default of 0.
        /// </summary>
        private Dictionary<int, int> mScore = new Dictionary<int, int>();

        /// <summary>
        /// Within a group, weights are normalized to sum to 1 after loading.
        /// </summary>
        private class WeightedObject
        {
            public IdentifiedObject obj;
            public float weight;
        }

        private static ObjectManager _Instance;

        void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
                DontDestroyOnLoad(this);

                Init();
            }
            else Destroy(this);
        }

        /// <summary>
        /// 根据id获得对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static IdentifiedObject GetObject(int id)
        {
            IdentifiedObject obj = null;
            // An unknown id logs an error and returns null.
            if (!_Instance.mId2Object.TryGetValue(id, out obj))
            {
                Debug.LogErrorFormat("Object(id={0}) not found", id);
            }
            return obj;
        }

        /// <summary>
        /// 根据对象id来获取分数
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int GetScore(int id)
        {
            // An id missing from the XML makes the indexer throw KeyNotFoundException.
            return _Instance.mScore[id];
        }

        /// <summary>
        /// 根据元素id获取一个ObjectGroup中config的随机对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static IdentifiedObject GetRandomObject(int id)
        {
            WeightedObject[] objects = null;
            if (!_Instance.mId2Group.TryGetValue(id, out objects))
            {
                Debug.LogErrorFormat("Object Group(id={0}) not found", id);
                return null;
            }

            // Walks the cumulative weights. With weights 0.25 and 0.75 and r = 0.6, the running
            // sum 0.25 is passed and 1.0 covers r, so the second object is returned.
            float r = Random.value;
            float s = 0f;
            for (int i = 0; i < objects.Length; i++)
            {
                s += objects[i].weight;
                if (r <= s) return objects[i].obj;
            }

            // Covers the case where rounding leaves the final cumulative sum below r.
            return objects[objects.Length - 1].obj;
        }

        void Init()
        {
            XmlDocument xml = new XmlDocument();
            // With no resolver, external references in the document are not fetched.
            xml.XmlResolver = null;
            using (MemoryStream stream = new MemoryStream(te.bytes))
            {
                xml.Load(stream);
            }

            XmlNodeList objectNodes = xml.DocumentElement.SelectNodes("Object");

            foreach (XmlNode xn in objectNodes)
            {
                // An id of -1 skips the array search and is logged as not found.
                int id = Util.ParseInt(xn.Attributes["id"], -1);

                IdentifiedObject obj = null;

                if (id >= 0)
                {
                    // Takes the first array entry with a matching id.
                    for (int i = 0; i < objects.Length; i++)
                    {
                        if (objects[i].id == id && id >= 0)
                        {
                            obj = objects[i];
                            break;
                        }
                    }
                }

                if (obj != null)
                {
                    int score = Util.ParseInt(xn.Attributes["score"], 0);

                    //add to dic
                    mScore.Add(id, score);
                    // Dictionary.Add throws if the XML repeats an id.
                    mId2Object.Add(id, obj);
                }
                else
                {
                    Debug.LogErrorFormat("Object(id={0}) not found", id);
                }
            }


            XmlNodeList groupNodes = xml.DocumentElement.SelectNodes("RObject");

            foreach (XmlNode xn in groupNodes)
            {
                int rid = Util.ParseInt(xn.Attributes["rid"], -1);

                XmlNode objectsAttribute = null;
                // Groups with a negative rid or no objects attribute are skipped.
                if (rid >= 0)
                {
                    objectsAttribute = xn.Attributes["objects"];
                    if (objectsAttribute != null)
                    {
                        // The objects attribute is split by Util.separatorSpace into entries, and
                        // each entry by Util.separatorColon into an id and an optional weight.
                        string[] entries = objectsAttribute.InnerText.Split(Util.separatorSpace, System.StringSplitOptions.RemoveEmptyEntries);
                        WeightedObject[] weightedObjects = new WeightedObject[entries.Length];
                        float total = 0f;
                        for (int i = 0; i < entries.Length; i++)
                        {
                            var splits = entries[i].Split(Util.separatorColon, System.StringSplitOptions.RemoveEmptyEntries);
                            weightedObjects[i] = new WeightedObject();
                            // Without a colon the weight is 1.
                            weightedObjects[i].weight = 1;
                            if (splits.Length > 1)
                            {
                                weightedObjects[i].weight = Util.ParseFloat(splits[1], 1);
                            }
                            int id;
                            if (!int.TryParse(splits[0], out id)
                                || !_Instance.mId2Object.TryGetValue(id, out weightedObjects[i].obj))
                            {
                                // One unparsable or unknown id drops the whole group.
                                weightedObjects = null;
                                break;
                            }
                            total += weightedObjects[i].weight;
                        }

                        if (weightedObjects != null)
                        {
                            //normalize
                            for (int i = 0; i < weightedObjects.Length; i++)
                            {
                                // For example, weights 1 and 3 total 4 and become 0.25 and 0.75.
                                weightedObjects[i].weight /= total;
                            }
                            
                            //add to dic
                            _Instance.mId2Group.Add(rid, weightedObjects);
                        }
                    }
                }
            }
        }
    }
}
