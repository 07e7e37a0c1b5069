using UnityEngine;

/// <summary>
/// The base class for all popups.
/// - Used to organize the lists of popups in the popup manager.
/// </summary>
public class BasePopupScript : MonoBehaviour
{
    public ePopupType popupType;

    public ePopupType PopupType
    {
        get { return popupType; }
        set { popupType = value; }
    }

    private void Start()
    {
    }

    /// <summary>
    /// Drops this popup from the manager's list so destroyed popups are not kept there.
    /// </summary>
    private void OnDestroy()
    {
        ManagerFactory.Instance.PopupManager.RemovePopupFromList(gameObject);
    }

    private void Update()
    {
        
    }
}
