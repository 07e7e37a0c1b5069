/*
 * A node in the flow graph: its own name, the name of the node that follows it, and an optional
 * callback that the manager runs instead of moving to that name.
 */
using UnityEngine;

namespace Com.BRATEVEL.UIFlow
{
    public class UIFlowNode
    {
        public UIFlowNode(string name, string nextNode, UIFlowNodeDelegate transitionCallback)
        {
            InitNodes(name, nextNode);
            TransitionToNextNodeCallback = transitionCallback;
        }

        public UIFlowNode(string name, string nextNode)
        {
            InitNodes(name, nextNode);
            // Null here makes the manager follow NextNodeName when advancing.
            TransitionToNextNodeCallback = null;
        }

        //
        // Member Variables
        //

        public string Name { get; protected set; }
        public string NextNodeName { get; protected set; }
        public UIFlowNodeDelegate TransitionToNextNodeCallback { get; protected set; }

        //
        // Initialization
        //
        private void InitNodes(string name, string nextNode)
        {
            Name = name;
            NextNodeName = nextNode;
        }
    }
}
