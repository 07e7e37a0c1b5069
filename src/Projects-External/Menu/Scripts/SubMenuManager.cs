using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages a hierarchy of sub menus.
/// </summary>
public class SubMenuManager : MonoBehaviour {
    // Serialized DI fields
    /// <summary>
    /// The root node of the menu hierarchy.
    /// </summary>
    [SerializeField] private SubMenuNode subMenuHierarchy;
    
    // Delegates
    public Action<SubMenuNode> NavigateToNodeAction;
    public Action<SubMenuNode> TransitionedToNodeAction;
    
    // Fields
    private SubMenuNode currentNode;
    private IList<SubMenuNode> nodes;
    
    // Properties
    /// <summary>
    /// Gets the current visible sub menu.
    /// </summary>
    public SubMenuNode CurrentNode { get { return currentNode; } }
    public IList<SubMenuNode> Nodes { get { return nodes; } }
    
    // Methods
    public void Initialize() {
        // Must run before any navigation: it wires every node's delegate to NavigateToSubMenuNode
        // and makes the root current.
        nodes = subMenuHierarchy.Initialize(NavigateToSubMenuNode);
        NavigateToNodeAction += NavigateToSubMenuNode;
        currentNode = subMenuHierarchy;
    }
    
    private void NavigateToSubMenuNode(SubMenuNode target) {
        // Navigating to the current node does nothing. While it is locked, the target goes to
        // BreakLock and nothing changes until the menu unlocks and navigates again.
        if (target.Equals(currentNode)) { return; }
        if (currentNode.IsLocked) {
            currentNode.SubMenuScript.BreakLock(target.SubMenuScript);
        } else {
            currentNode.SubMenuScript.Deactivate();
            // The current node is updated before Activate and the event, so handlers already see
            // the target as current.
            currentNode = target;
            target.SubMenuScript.Activate();
            if (TransitionedToNodeAction != null) {
                TransitionedToNodeAction(target);
            }
        }
    }
}
