/*
 * Base node of the editable graph, serialized with its name, position and outgoing connections.
 * Update returns None unless overridden, and GetStatus picks the next node for a given result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Framework.FSM
{
    [System.Serializable]
    public class StatusNode
    {
        public string Name;

        public SerializeVector2 position = new SerializeVector2(100, 100);
        public System.Collections.Generic.List<NodeConnection> allConnections = new System.Collections.Generic.List<NodeConnection>(5);

        public virtual StatusReturn Update(float deltaTime, object target)
        {
            return StatusReturn.None;
        }

        public virtual void EnterNode()
        {

        }

        public virtual void ExitNode()
        {

        }


        public StatusNode GetStatus(StatusReturn condition)
        {
            // The first connection with a matching result wins. No match gives null, which callers
            // treat as stopping or passing the result up.
            for (int i = 0; i < allConnections.Count; i++)
            {
                if (allConnections[i].TransCondition == condition)
                {
                    return allConnections[i].NextNode;
                }
            }
            return null;
        }
    }
}
