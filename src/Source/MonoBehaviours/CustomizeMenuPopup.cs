/*
 * Sets the customize menu popup type on start. Each button handler destroys the active popup
 * before loading the upgrade, tune or body shop scene.
 */
using UnityEngine;

/// <summary>
/// Used to handle popup input and destruction
/// </summary>
public class CustomizeMenuPopup : BasePopupScript
{
    private void Start()
    {
        popupType = ePopupType.MenuPopup;
    }

    private void UpgradeButtonPressed()
    {
        ManagerFactory.Instance.PopupManager.DestroyActivePopup();
        ManagerFactory.Instance.SceneManager.LoadUpgradeScene();
    }

    private void TuneButtonPressed()
    {
        ManagerFactory.Instance.PopupManager.DestroyActivePopup();
        ManagerFactory.Instance.SceneManager.LoadTuneScene();
    }

    private void PaintButtonPressed()
    {
        ManagerFactory.Instance.PopupManager.DestroyActivePopup();
        ManagerFactory.Instance.SceneManager.LoadBodyShopScene();
    }
}
