/*
 * Builds a scrollable list of car-part buttons from the serialized carParts configs and skips any
 * part the caller excludes. Initialize creates one button per remaining config from the base
 * class's item prefab. It sets the button's part, text and icon, then passes the button to the
 * caller's callback so the caller can attach handlers. Deinitialize removes the list items, and
 * Awake only asserts that carParts is set and non-empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UICarPartButtonConfig
{
    [SerializeField] private CarPartsEnum carPart = CarPartsEnum.wholeCar;
    [SerializeField] private string text = null;

    [SerializeField] private GameObject iconPrefab = null;

    public CarPartsEnum CarPart
    {
        get
        {
            return carPart;
        }
    }

    public string Text
    {
        get
        {
            return text;
        }
    }

    public GameObject Icon
    {
        get
        {
            return iconPrefab;
        }
    }
}

public class UICarPartSelector : UIScrollableItems
{
    /// <summary>
    /// Buttons are created in this array's order.
    /// </summary>
    [SerializeField] private UICarPartButtonConfig[] carParts = null;

    #region Private Methods

    private void VerifySerializedFields()
    {
        if (carParts == null)
        {
            DebugUtils.Assert(false, "UICarPartSelectorRoot does not have its carParts set!");
        }
        else
        {
            DebugUtils.Assert(carParts.Length > 0, "UICarPartSelectorRoot must have at least one carPart set!");
        }
    }

    public void Deinitialize()
    {
        RemoveAllListItems();
    }

    /// <summary>
    /// excludedCarParts must not be null, because Contains is called on it for every config.
    /// </summary>
    public void Initialize(IList<CarPartsEnum> excludedCarParts, Action<UICarPartSelectorButton> initializeCarPartButtonsAction)
    {
        CreateCarPartButtons(excludedCarParts, initializeCarPartButtonsAction);
    }

    private void CreateCarPartButtons(IList<CarPartsEnum> excludedCarParts, Action<UICarPartSelectorButton> initializeCarPartButtonsAction)
    {
        int carPartCount = carParts.Length;
        UICarPartSelectorButton[] carPartButtons = new UICarPartSelectorButton[carPartCount];

        for (int i = 0; i < carParts.Length; i++)
        {
            UICarPartButtonConfig carPartConfig = carParts[i];

            // If this carpart is not allowed to be shown...
            if (excludedCarParts.Contains(carPartConfig.CarPart))
            {
                continue;
            }

            GameObject carPartButtonGameObject = (GameObject)Instantiate(itemConfig.Prefab);
            AddListItem(carPartButtonGameObject);

            UICarPartSelectorButton carPartButtonScript = carPartButtonGameObject.GetComponent<UICarPartSelectorButton>();
            carPartButtonScript.CarPart = carParts != null && carParts.Length > 0 ? carParts[i].CarPart : CarPartsEnum.wholeCar;
            carPartButtonScript.Text = carPartConfig.Text;
            carPartButtonScript.Icon = carPartConfig.Icon;

            carPartButtons[i] = carPartButtonScript;

            // The callback runs only after part, text and icon are set, so it always sees a fully
            // configured button.
            initializeCarPartButtonsAction.Invoke(carPartButtonScript);
        }
    }

    #endregion

    #region MonoBehaviour Lifecycle
    protected override void Awake()
    {
        base.Awake();

        VerifySerializedFields();
    }
    #endregion
}
