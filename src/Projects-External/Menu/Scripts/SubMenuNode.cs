using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node that maintains an instance of a sub menu object and a list of child nodes.
/// </summary>
[Serializable]
public class SubMenuNode {
    
    // Serialized DI fields
    /// <summary>
    /// The reference to the sub menu script instance.
    /// </summary>
    [SerializeField] private SubMenu subMenuScript;
    /// <summary>
    /// The list of children nodes to this node.
    /// </summary>
    [SerializeField] private SubMenuNode[] children;
    
    // Fields
    private bool isLocked;
    
    // Properties
    /// <summary>
    /// Gets the reference to the sub menu script instance.
    /// </summary>
    public SubMenu SubMenuScript { get { return subMenuScript; } }
    /// <summary>
    /// Gets the list of children nodes to this node.
    /// </summary>
    public SubMenuNode[] Children { get { return children; } }
    /// <summary>
    /// Gets or sets the parent of this node.
    /// </summary>
    public SubMenuNode Parent { get; set; }
    /// <summary>
    /// Gets or sets whether this node is locked.
    /// </summary>
    public bool IsLocked { get { return isLocked; } set { isLocked = value; } }
    
    // Delegates
    public Action<SubMenuNode> NavigateToNodeAction;
    
    // Methods
    /// <summary>
    /// Initializes the node and the rest of the nodes in the hierarchy.
    /// </summary>
    /// <param name="navigateToNodeAction">A method to navigate to another node.</param>
    /// <returns>A list of all nodes in the hierarchy.</returns>
    public List<SubMenuNode> Initialize(Action<SubMenuNode> navigateToNodeAction) {
        // The script gets its node before its own Initialize so overrides can use SubMenuNode
        // there.
        subMenuScript.SubMenuNode = this;
        subMenuScript.Initialize();
        // Delegates accumulate, so initializing a node twice would run each navigation twice.
        NavigateToNodeAction += navigateToNodeAction;
        List<SubMenuNode> allNodes = new List<SubMenuNode>();
        // Pre-order list: this node, then each child's subtree in array order. Root with children
        // A (holding A1) and B gives root, A, A1, B.
        allNodes.Add(this);
        for (int i = 0; i < children.Length; i++) {
            SubMenuNode child = children[i];
            // Parent is set before the child initializes so its menu can reach the parent during
            // Initialize.
            child.Parent = this;
            List<SubMenuNode> childHierarchyNodes = child.Initialize(navigateToNodeAction);
            allNodes.AddRange(childHierarchyNodes);
        }
        return allNodes;
    }
}
