using System.Collections.Generic;
using UnityEngine;

namespace ShootGerm
{
    /// <summary>
    /// Brings in the stages of the spawn table in turn: stage "1" first, then the next each time
    /// every monster of the current stage is dead, until the stages run out or StopSpawn.
    /// </summary>
    public class MonsterSpawner : MonoBehaviour
    {
        public static MonsterSpawner instance;

        /// <summary>
        /// Matched to the table's monsterID by MonsterProperty.id.
        /// </summary>
        public GameObject[] monsterPrefabs;

        /// <summary>
        /// Indexed by the table's positionID.
        /// </summary>
        public Transform[] spawnPoints;

        private int m_stage;

        private bool m_stopped;

        private List<GameObject> m_stageMonsters = new List<GameObject>();

        public int Stage
        {
            get
            {
                return m_stage;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            NextStage();
        }

        public void StopSpawn()
        {
            m_stopped = true;
        }

        public void OnMonsterDead(GameObject monster)
        {
            // Monsters the boss spawned are not part of a stage and are ignored here.
            if (m_stageMonsters.Remove(monster) && m_stageMonsters.Count == 0)
            {
                NextStage();
            }
        }

        /// <summary>
        /// Makes one monster, chosen at random, at the position as a child of the waypoint.
        /// </summary>
        public void Spawn(Transform waypoint, Vector3 position)
        {
            if (m_stopped)
            {
                return;
            }
            GameObject prefab = monsterPrefabs[Random.Range(0, monsterPrefabs.Length)];
            Instantiate(prefab, position, waypoint.rotation).transform.parent = waypoint;
        }

        private void NextStage()
        {
            if (m_stopped || m_stage >= MonsterSpawnConfig.GetStages())
            {
                return;
            }
            m_stage++;
            List<MonsterSpawnData.MonsterSpawnDetail> details = MonsterSpawnConfig.GetDetail(m_stage.ToString());
            if (details == null)
            {
                return;
            }
            for (int i = 0; i < details.Count; i++)
            {
                Transform point = spawnPoints[details[i].positionID];
                m_stageMonsters.Add(Instantiate(GetPrefab(details[i].monsterID), point.position, point.rotation));
            }
        }

        private GameObject GetPrefab(string id)
        {
            for (int i = 0; i < monsterPrefabs.Length; i++)
            {
                if (monsterPrefabs[i].GetComponent<MonsterProperty>().id == id)
                {
                    return monsterPrefabs[i];
                }
            }
            return null;
        }
    }
}
