/*
 * Wraps the string-based flow node so that each node also carries its own name and its successor
 * as enum values. Every constructor passes the ToString names to the base, then sets the enum
 * properties, whose setters write the same strings again. Constructors without a successor use
 * Unknown.
 */
using UnityEngine;

namespace Com.BRATEVEL.UIFlow
{
    public class NextButtonUIFlowNode : UIFlowNode
    {
        public NextButtonUIFlowNode(NextButtonUIFlowEnum myNode, NextButtonUIFlowEnum nextNode, UIFlowNodeDelegate callback)
            : base(myNode.ToString(), nextNode.ToString(), callback)
        {
            NodeEnum = myNode;
            NextNodeEnum = nextNode;
        }

        public NextButtonUIFlowNode(NextButtonUIFlowEnum myNode, UIFlowNodeDelegate callback)
            : base(myNode.ToString(), NextButtonUIFlowEnum.Unknown.ToString(), callback)
        {
            NodeEnum = myNode;
            NextNodeEnum = NextButtonUIFlowEnum.Unknown;
        }

        public NextButtonUIFlowNode(NextButtonUIFlowEnum myNode, NextButtonUIFlowEnum nextNode)
            : base(myNode.ToString(), nextNode.ToString())
        {
            NodeEnum = myNode;
            NextNodeEnum = nextNode;
        }

        public NextButtonUIFlowNode(NextButtonUIFlowEnum myNode)
            : base(myNode.ToString(), NextButtonUIFlowEnum.Unknown.ToString())
        {
            NodeEnum = myNode;
            NextNodeEnum = NextButtonUIFlowEnum.Unknown;
        }

        /// <summary>
        /// Setting the enum also updates the base Name, so the two forms stay equal.
        /// </summary>
        public NextButtonUIFlowEnum NodeEnum
        {
            get
            {
                return nodeEnum;
            }
            set
            {
                nodeEnum = value;
                Name = value.ToString();
            }
        }

        /// <summary>
        /// The same for the successor. Unknown gives the name Unknown, and since no node is defined
        /// under it, the managers' JumpToNode ignores it and advancing stops at the current node.
        /// </summary>
        public NextButtonUIFlowEnum NextNodeEnum
        {
            get
            {
                return nextNodeEnum;
            }
            set
            {
                nextNodeEnum = value;
                NextNodeName = value.ToString();
            }
        }

        private NextButtonUIFlowEnum nodeEnum;
        private NextButtonUIFlowEnum nextNodeEnum;
    }
}
