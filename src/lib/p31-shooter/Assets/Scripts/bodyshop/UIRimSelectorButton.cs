/*
 * List button that passes itself to OnPressAction when clicked, so handlers can read its RimId.
 */
using System;

public class UIRimSelectorButton : UIDragPanelButton
{
    // Properties
    public string RimId { get; set; }

    public Action<UIRimSelectorButton> OnPressAction;

    #region Private Methods
    private void OnClick()
    {
        OnPressAction(this);
    }
    #endregion
}
