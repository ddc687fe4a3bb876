/*
 * Forms the graph that flies move across. Each node registers in the static positions list on
 * Awake and holds links to neighbours, a spread radius for targets around it, and a type. OnEnable
 * makes links two-way, and selected nodes draw their links and radius in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FlyFighting
{
    public class FlyPosition : MonoBehaviour
    {
        static public List<FlyPosition> positions = new List<FlyPosition>();

        public enum PositionType
        {
            Air,
            Land,
            Danger,
        }

        public List<FlyPosition> _connections = new List<FlyPosition>();

        /// <summary>
        /// At zero the node is an exact target, which FlyController treats as a hiding spot. Above
        /// zero, targets scatter around the node.
        /// </summary>
        public float _radius = 0f;

        public PositionType type;

        void Awake()
        {
            positions.Add(this);
        }

        void OnDestroy()
        {
            positions.Clear();
        }

        void OnEnable()
        {
            // Each neighbour that does not already list this node gets it added, so a link set on
            // either side works in both directions.
            for (int i = 0; i < _connections.Count; i++)
            {
                bool b = false;
                for (int j = 0; j < _connections[i]._connections.Count; j++)
                {
                    if (_connections[i]._connections[j] == this)
                    {
                        b = true;
                        break;
                    }
                }
                if (b == false)
                {
                    _connections[i]._connections.Add(this);
                }
            }
        }

        void Update()
        {

        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;
            for (int i = 0; i < _connections.Count; i++)
            {
                Gizmos.DrawLine(transform.position, _connections[i].transform.position);
            }

            Gizmos.color = Color.blue;
            if (_radius != 0)
            {
                Gizmos.DrawWireSphere(transform.position, _radius);
            }
        }
    }
}
