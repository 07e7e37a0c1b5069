/*
 * List button that sends its car part and label to OnPressAction when it is clicked.
 */
using System;
using UnityEngine;

public class UICarPartSelectorButton : UIDragPanelButton
{
    // Properties
    public CarPartsEnum CarPart { get; set; }
    public string Name { get; set; }

    public Action<CarPartsEnum, string> OnPressAction;

    #region Private Methods
    private void OnClick()
    {
        OnPressAction(CarPart, Text);
    }
    #endregion
}
