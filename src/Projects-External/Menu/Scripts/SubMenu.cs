using UnityEngine;

/// <summary>
/// Base class for all sub-menus displayed in a sub menu navigation system.
/// </summary>
public class SubMenu : MonoBehaviour, ISubMenu {
    // Serialized DI fields
    [SerializeField] public string Name;
    /// <summary>
    /// The game object that represents this menu in the scene.
    /// </summary>
    [SerializeField] private GameObject menuView;

    // Properties
    /// <summary>
    /// Gets the game object that represents this menu in the scene.
    /// </summary>
    protected GameObject MenuView { get { return menuView; } }
    /// <summary>
    /// Gets or sets the node the sub menu represents on the hierarchy graph.
    /// </summary>
    public SubMenuNode SubMenuNode { get; set; }
    
    // Methods
    public void NavigateToSubMenu(SubMenu target) {
        // Goes through the node's delegate so the manager decides the outcome; a locked current
        // menu gets BreakLock instead. Both menus need nodes assigned by SubMenuNode.Initialize.
        SubMenuNode.NavigateToNodeAction(target.SubMenuNode);
    }
    
    #region Initialization
    private void Awake() {
        VerifySerializedFields();
    }
    
    private void VerifySerializedFields() {
        DebugUtils.Assert(menuView != null, "SubMenu does not have its menuView set!");
    }
    
    public virtual void Initialize() { }
    
    /// <summary>
    /// The view is destroyed here, so Activate or Deactivate after this would touch a destroyed
    /// object.
    /// </summary>
    public virtual void Deinitialize() {
        Destroy(menuView);
    }
    #endregion
    
    #region Activation
    public virtual void Activate() {
        menuView.SetActiveRecursively(true);
    }
    
    public virtual void Deactivate() {
        menuView.SetActiveRecursively(false);
    }
    #endregion
    
    /// <summary>
    /// Called instead of a transition while this menu's node is locked; the default keeps the user
    /// where they are.
    /// </summary>
    public virtual void BreakLock(SubMenu target) { }
}
