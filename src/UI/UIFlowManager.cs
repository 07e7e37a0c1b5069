/*
 * Holds the state that flow managers share: a table of nodes by name, the current node's name, and
 * a trail of visited node names. JumpToNode moves the current node, updates the trail and saves
 * the name to PlayerPrefs; TransitionToNextNode advances by running the current node's callback or
 * jumping to its successor. Subclasses fill nodesByName, and names that are not in it are ignored
 * by the navigation methods.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Com.BRATEVEL.UIFlow
{
    public abstract class UIFlowManager
    {
        //
        // Constructor
        //
        
        protected UIFlowManager()
        {
        }

        //
        // Member variables
        //

        public string CurrentNodeName { get; protected set; }

        private UIFlowNode CurrentNode
        {
            get
            {
                // Null when the current name is not in the table.
                if (!nodesByName.ContainsKey(CurrentNodeName))
                {
                    return null;
                }
                return nodesByName[CurrentNodeName];
            }
        }

        //
        // NextButtonUIFlowManager
        //

        public bool ContainsNodeInUIFlowTrail(string node)
        {
            return uiFlowTrail.Contains(node);
        }

        //
        // Methods
        // 

        public IList<string> CopyUIFlowTrail()
        {
            // Returns a separate list, so callers can edit it without changing the live trail.
            IList<string> copiedTrail = new List<string>();
            for(int i=0; i<uiFlowTrail.Count; i++)
            {
                copiedTrail.Add(uiFlowTrail[i]);
            }
            return copiedTrail;
        }

        /// <summary>
        /// Does nothing while the current node is undefined. A callback takes over the whole step,
        /// and the successor is then not followed automatically.
        /// </summary>
        public virtual void TransitionToNextNode()
        {
            if (CurrentNode == null)
            {
                return;
            }
            if (CurrentNode.TransitionToNextNodeCallback != null)
            {
                CurrentNode.TransitionToNextNodeCallback();
            }
            else if(CurrentNode.NextNodeName != null)
            {
                JumpToNode(CurrentNode.NextNodeName);
            }
        }

        public virtual void TransitionToNextNode(string currentNodeName)
        {
            JumpToNode(currentNodeName);
            TransitionToNextNode();
        }

        public virtual void TransitionToNextNode(string currentNodeName, UIFlowNodeDelegate callback)
        {
            JumpToNode(currentNodeName);
            callback();
            // The successor is taken from the node current after the callback; the null check
            // covers a current name that is not in the table.
            if (CurrentNode != null && CurrentNode.NextNodeName != null)
            {
                JumpToNode(CurrentNode.NextNodeName);
            }
        }

        public virtual void JumpToNode(string targetNodeName)
        {
            // An undefined target changes nothing: no save and no trail entry.
            if (!nodesByName.ContainsKey(targetNodeName))
            {
                return;
            }

            CurrentNodeName = targetNodeName;
            // Every successful jump overwrites the saved node.
            SaveCurrentNode();
            // Revisiting a node already on the trail cuts the trail back to it, and a new node is
            // appended. For trail A, B, C, jumping to B leaves A, B, while jumping to D gives A,
            // B, C, D.
            bool wasFilled = TrimUIFlowTrail(CurrentNodeName);
            if (!wasFilled)
            {
                uiFlowTrail.Add(targetNodeName);
            }
            Debug.Log("UI FLOW MANAGER - Jumped to node: " + CurrentNodeName);
        }

        /// <summary>
        /// Keeps the trail up to and including the first occurrence of the name, returning false
        /// when the name is absent so that the caller appends it.
        /// </summary>
        public virtual bool TrimUIFlowTrail(string currentNodeName)
        {
            if (!uiFlowTrail.Contains(currentNodeName))
            {
                return false;
            }

            IList<string> tempTrail = new List<string>();

            foreach (string node in uiFlowTrail)
            {
                tempTrail.Add(node);
                if (node.Equals(currentNodeName))
                {
                    break;
                }
            }

            if (uiFlowTrail.Count.Equals(tempTrail))
            {
                return false;
            }

            uiFlowTrail = tempTrail;

            return true;
        }

        /// <summary>
        /// Stores the given list itself, not a copy, so later changes the caller makes to that list
        /// show in the trail.
        /// </summary>
        public void SetUIFlowTrail(IList<string> newTrail)
        {
            uiFlowTrail = newTrail;
        }

        // SAVE #

        protected const string SAVE_KEY_CURRENT_NODE = "CurrentNode";
        public string SavedNodeName
        {
            get
            {
                // Empty string when nothing has been saved yet.
                if (PlayerPrefs.HasKey(SAVE_KEY_CURRENT_NODE))
                {
                    return PlayerPrefs.GetString(SAVE_KEY_CURRENT_NODE);
                }
                return string.Empty;
            }
            set
            {
                PlayerPrefs.SetString(SAVE_KEY_CURRENT_NODE, value.ToString());
            }
        }

        public void SaveCurrentNode()
        {
            SavedNodeName = CurrentNodeName;
        }

        //
        // Fields
        //
        
        protected IDictionary<string, UIFlowNode> nodesByName = new Dictionary<string, UIFlowNode>();
        /// <summary>
        /// Visited node names, oldest first; starts empty.
        /// </summary>
        private IList<string> uiFlowTrail = new List<string>();
    }
}
