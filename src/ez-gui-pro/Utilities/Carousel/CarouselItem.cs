using System;
using UnityEngine;

/// <summary>
/// Prefab : None
/// Type   : Modifiers
/// Desc   : Complex container item for a list
/// 
/// Purpose:
/// This container class serves to manage preloading, from a datasource base, such that
/// a complete clipping of the item in our CarouselContainer will result in also decomposing
/// our underlying item.
/// </summary>
[AddComponentMenu("BRATEVEL/Controls - EZ GUI/Carousel Item")]
public class CarouselItem : UIListItemContainer {
	public string prefabName;
	public GameObject prefabParent;
	
	private GameObject prefabInstance;

    // NO TOUCHIE
    private static int ITEMS_BTWN_GC_CALLS = 0;
    private static readonly int MAX_GC_CALLS = 10;
		
	public override Vector2 TopLeftEdge {
		get {
			Vector2 ret = base.TopLeftEdge;
			// Scaled so the edges match the size applied in CarouselContainer.LateUpdate. At scale
			// 0.5, an edge of -100 becomes -50.
			ret.x *= transform.localScale.x;
			ret.y *= transform.localScale.y;
			return ret;
		}
	}
	
	public override Vector2 BottomRightEdge {
		get {			
			Vector2 ret = base.BottomRightEdge;
			ret.x *= transform.localScale.x;
			ret.y *= transform.localScale.y;
			return ret;
		}
	}

	bool isVisible = false;

	/// <summary>
	/// Basic toggle function that, when active, tells the Item to update itself to the new values
	/// given to it by the structure. This is the method in which the item is brought "to life",
	/// as well as pushed off into obscurity.
	/// </summary>
	/// <param name="tf">
	/// A <see cref="System.Boolean"/>
	/// </param>
	public override void Hide(bool tf) {
		base.Hide(tf);

		// If we're hiding, we want to purge out our data, as well as toggle off all
		// UI components that are currently managed.
		if(tf)
		{
			// isVisible limits destruction to instances this method created. Hiding twice does
			// nothing.
			if( prefabInstance != null && isVisible)
			{
				GameObject.Destroy(prefabInstance);
				prefabInstance = null;

                // The static counter is shared by all items. Every MAX_GC_CALLS destroyed
                // instances it resets to 0 and runs the block below.
                ITEMS_BTWN_GC_CALLS++;
                if (ITEMS_BTWN_GC_CALLS >= MAX_GC_CALLS)
                {
                    ITEMS_BTWN_GC_CALLS = 0;
                    Debug.LogWarning("CALLING GARBAGE COLLECTOR");
                    GameObject go2 = (GameObject)GameObject.Instantiate(Resources.Load("UI/LoadingPopup"), Vector3.zero, Quaternion.identity);
                    GameObject.Destroy(go2);
                    go2 = null;
                }
				isVisible = false;
			}
		} else if( String.IsNullOrEmpty( prefabName ) == false ) {
			if( prefabInstance == null ) {
				isVisible = true;
				prefabInstance = (GameObject)GameObject.Instantiate(Resources.Load(prefabName), Vector3.zero, Quaternion.identity);
				if( prefabParent == null ) {
					// Parented first, then reset to zero position and unit scale, so the instance
					// takes its parent's space.
					prefabInstance.transform.parent = this.transform;
				} else {
					prefabInstance.transform.parent = prefabParent.transform;
				}
				prefabInstance.transform.localPosition = Vector3.zero;
				prefabInstance.transform.localScale = Vector3.one;
			}
		}
	}
}
