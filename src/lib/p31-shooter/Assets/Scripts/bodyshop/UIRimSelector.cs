/*
 * Builds a scrollable list of rim buttons, one for each serialized rim config whose icon prefab
 * name is in the caller's set of valid ids. The icon's name becomes the button's rim id. Each
 * created button goes to the caller's callback after its id and icon are set. Deinitialize clears
 * the list items, and Awake asserts that rims is set and non-empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UIRimButtonConfig
{
    [SerializeField] private GameObject iconPrefab = null;

    public GameObject Icon
    {
        get
        {
            return iconPrefab;
        }
    }
}

public class UIRimSelector : UIScrollableItems
{
    [SerializeField] private UIRimButtonConfig[] rims = null;

    #region Private Methods

    private void VerifySerializedFields()
    {
        if (rims == null)
        {
            DebugUtils.Assert(false, "UIRimSelector does not have its rims set!");
        }
        else
        {
            DebugUtils.Assert(rims.Length > 0, "UIRimSelector must have at least one rim set!");
        }
    }

    public void Deinitialize()
    {
        RemoveAllListItems();
    }

    /// <summary>
    /// validRimIds must not be null; rims whose ids are not in it get no button.
    /// </summary>
    public void Initialize(ICollection<string> validRimIds, Action<UIRimSelectorButton> initializeRimButtonAction)
    {
        CreateRimButtons(validRimIds, initializeRimButtonAction);
    }

    private void CreateRimButtons(ICollection<string> validRimIds, Action<UIRimSelectorButton> initializeRimButtonsAction)
    {
        int rimCount = rims.Length;
        UIRimSelectorButton[] rimButtons = new UIRimSelectorButton[rimCount];

        for (int i = 0; i < rims.Length; i++)
        {
            UIRimButtonConfig rimConfig = rims[i];
            // The prefab's name is the id, so it must equal an entry in validRimIds exactly under
            // that collection's own comparison.
            string rimId = rimConfig.Icon.name;

            if (!validRimIds.Contains(rimId))
            {
                continue;
            }
            
            GameObject rimButtonGameObject = (GameObject)Instantiate(itemConfig.Prefab);
            AddListItem(rimButtonGameObject);

            UIRimSelectorButton rimButtonScript = rimButtonGameObject.GetComponent<UIRimSelectorButton>();
            rimButtonScript.RimId = rimId;
            rimButtonScript.Icon = rimConfig.Icon;

            rimButtons[i] = rimButtonScript;

            // The callback runs after RimId and Icon are set, so the handlers it attaches can rely
            // on both.
            initializeRimButtonsAction.Invoke(rimButtonScript);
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
