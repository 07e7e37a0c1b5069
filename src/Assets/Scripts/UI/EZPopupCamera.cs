/*
 * Points this object's EZScreenPlacement at the popup manager's popup camera each time the object
 * is enabled.
 */
using UnityEngine;

public class EZPopupCamera : MonoBehaviour
{
    void OnEnable()
    {
        EZScreenPlacement screenPlacement = GetComponent<EZScreenPlacement>();
        screenPlacement.RenderCamera = ManagerFactory.Instance.PopupManager.popupCamera;
    }
}
