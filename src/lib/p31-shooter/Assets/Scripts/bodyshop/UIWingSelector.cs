/*
 * Builds a scrollable list of wing buttons from the car's wing transforms and keeps only the wings
 * whose game object name is in the caller's set of valid ids. Each button gets the wing's name as
 * its id and the wing object itself as its icon. The wing's sprite is tinted white and its
 * renderer enabled, and the button then goes to the caller's callback. Deinitialize clears the
 * list items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWingSelector : UIScrollableItems
{
    // Data
    GameObject[] wings;


    #region Private Methods

    public void Deinitialize()
    {
        RemoveAllListItems();
    }

    public void Initialize(ICollection<string> validWingIds, Transform[] wingTransforms, Action<UIWingSelectorButton> initializeWingButtonAction)
    {
        int wingCount = wingTransforms.Length;
        // Replaced on every Initialize by the game objects of the given transforms, in the same
        // order.
        wings = new GameObject[wingCount];

        for (int i = 0; i < wingCount; i++)
        {
            wings[i] = wingTransforms[i].gameObject;
        }

        CreateWingButtons(validWingIds, initializeWingButtonAction);
    }

    private void CreateWingButtons(ICollection<string> validWingIds, Action<UIWingSelectorButton> initializeWingButtonsAction)
    {
        int wingCount = wings.Length;
        UIWingSelectorButton[] wingButtons = new UIWingSelectorButton[wingCount];

        for (int i = 0; i < wingCount; i++)
        {
            string wingId = wings[i].name;

            // validWingIds must not be null; wings whose names it lacks get no button.
            if (!validWingIds.Contains(wingId))
            {
                continue;
            }

            GameObject wing = wings[i];

            GameObject wingButtonGameObject = (GameObject)Instantiate(itemConfig.Prefab);
            AddListItem(wingButtonGameObject);

            UIWingSelectorButton wingButtonScript = wingButtonGameObject.GetComponent<UIWingSelectorButton>();
            wingButtonScript.WingId = wing.name;
            wingButtonScript.Icon = wing;

            // Each listed wing object needs a tk2dSprite and a MeshRenderer component for these
            // two steps.
            tk2dSprite wingMat = wingButtonScript.Icon.GetComponent<tk2dSprite>();
            wingMat.color = Color.white;

            MeshRenderer wingRendererr = wingButtonScript.Icon.GetComponent<MeshRenderer>();
            wingRendererr.enabled = true;

            wingButtons[i] = wingButtonScript;

            initializeWingButtonsAction.Invoke(wingButtonScript);
        }
    }

    #endregion
    
}
