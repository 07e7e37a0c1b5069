/*
 * List button that passes itself to OnPressAction when clicked, so handlers can read its WingId.
 */
using System;
using UnityEngine;

public class UIWingSelectorButton : UIDragPanelButton
{
    // Properties
    public string WingId { get; set; }

    public Action<UIWingSelectorButton> OnPressAction;

    #region Private Methods
    private void OnClick()
    {
        OnPressAction(this);
    }
    #endregion
}
