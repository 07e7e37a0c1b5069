using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Prefab : None
/// Type   : Modifiers
/// Desc   : Scrolling containership with special effects for changing image size for items
///          based off of the closest item to the center
/// 
/// Dependencies:
/// * UIScrollList.cs - Scroll list to derive from 
/// </summary>
[AddComponentMenu("BRATEVEL/Controls - EZ GUI/Carousel Container")]
public class CarouselContainer : UIScrollList {
	/// <summary>
	/// Raised after an update with the item closest to the center and how close it is, as a percent.
	/// </summary>
	public delegate void ScrollListItemPercentUpdate( IUIListObject item, float percentClosest );
	/// <summary>
	/// Starts with an empty handler so raising the event never needs a null check, even with no
	/// subscribers.
	/// </summary>
	public event ScrollListItemPercentUpdate ClosestItemPosition = delegate(IUIListObject a, float b) {};
	
	/// <summary>
	/// Indicates whether or not our carousel container has positioned itself on
	/// the first (center) item.
	/// </summary>
	public bool hasPositioned = false;

	public float maxScaleFactor = 1f;
	public float minScaleFactor = 0.5f;
	
	public void LateUpdate() {
		// Have to wait till our list is done moving to figure out who's closest.
		if( isScrolling || autoScrolling || !hasPositioned ) {
			// Set before the scan so the block runs once after a reset even when nothing is
			// scrolling, then waits for the next scroll.
			hasPositioned = true;
			
			float closestDistAsPercent	= 0;
			IUIListObject closestItem	= null;
			// Distances are measured along x only, from this container's world position, even for
			// vertical lists.
			float screenCenter 			= base.transform.position.x;
			
			foreach (IUIListObject item in visibleItems) {
	            float itemDist			= Mathf.Abs( item.transform.position.x - screenCenter );
				// Half the viewable width maps distance to scale. With width 400 and
				// maxScaleFactor 1, an item 50 away scales to 1 - 50/200 = 0.75. An item 180 away
				// gives 0.1, which is raised to minScaleFactor 0.5. Items past the half width go
				// negative and also land on the minimum.
				float scalePercent		= Mathf.Max( ( 1f - (itemDist / ( viewableArea.x / 2f ) ) ) * maxScaleFactor, minScaleFactor ); // between 0 & 1
				item.transform.localScale = new Vector3( scalePercent, scalePercent, item.transform.localScale.z );
				
				// Handle updating our closest item
				float posClosestAsPercent = 1f - (itemDist / ( viewableArea.x / 2f ));
				// Starts from 0, so only items inside the half width can win. If none do, the
				// event fires with a null item and 0.
				if( closestDistAsPercent < posClosestAsPercent ) {
					closestDistAsPercent	= posClosestAsPercent;
					closestItem				= item;
				}
			}
			
			// The event is raised after the base update, so handlers see the list after this
			// frame's base processing.
			base.LateUpdate();

			// Notify someone we're done updating our list so they can do whatever
			ClosestItemPosition( closestItem, closestDistAsPercent );
		} else base.LateUpdate();
	}


	/// <summary>
	/// Scrolls to the desired item and then selects it.
	/// </summary>
	public override void ScrollToItem( IUIListObject item, float scrollTime, EZAnimation.EASING_TYPE easing ) {
		// Selection is set straight after the scroll is started, using item.Index, so item must
		// not be null.
		base.ScrollToItem(item, scrollTime, easing);
		base.SetSelectedItem( item.Index );
	}
	
	public void ForceClipItems() {
		ClipItems();
	}
	
	public void ForceAutoScroll() {
		scrollPos = autoScrollPos;
		// Jumps to the auto-scroll target instead of animating there, then clips at that position.
		autoScrolling = false;
		ScrollListTo_Internal(scrollPos);
		ForceClipItems();
		// Cleared so the LateUpdate call below rescales and reports the closest item, even though
		// neither scrolling flag is set now.
		hasPositioned = false;
		LateUpdate();
	}
	
	// For carousel implementations, we will use visibleItems to cache our arrays for us.
	/// <summary>
	/// This function has the responsibility of enabling/ disabling items on the list
	/// based on whether or not they should be visible to the user. The primary use of
	/// this function is to create the effect of an endless or highly complex list.
	/// </summary>
	protected override void ClipItems() {
		// Ignore our clipping if it's not required.
		if(mover == null || items.Count < 1 || !clipContents || !this.gameObject.active)
			return;
			
		// Stays null if no item reaches the screen edge. The method then returns before
		// visibleItems is replaced.
		IUIListObject mostVisibleItem = null;
		
		// First determine the furthest item on the list that should still remain visible.
		if(orientation == ORIENTATION.HORIZONTAL) {
			float moverPos		= mover.transform.localPosition.x;				// How far over has our mover been moved?
			// The screen bounds are expressed in the mover's local space. With width 400 and the
			// mover at -300, screenLeft = -200 + 300 = 100 and screenRight = 500.
			float screenLeft	= viewableAreaActual.x * -0.5f - moverPos;		// How far is the left of the screen from the mover.
			float screenRight	= viewableAreaActual.x *  0.5f - moverPos;		// How far is the right of the screen from the mover.
				
			// This is the furthest forward our list can be in an individual frame. This is because
			// the very last element to be scrolled to will be the most negative value.
			int ind				= (int)((items.Count - 1) * Mathf.Clamp01(scrollPos));	
			
			float itemPos ;
			if( direction == DIRECTION.LEFT_TO_RIGHT ) {
				// Determine if our most likely candidate for the last visible is actually still visible.
				// We need our item to be on the right of the screen.
				itemPos = items[ind].transform.localPosition.x;
				// Edges come from the item, and CarouselItem scales them by localScale, so
				// clipping follows the sizes set in LateUpdate.
				if( items[ind].BottomRightEdge.x + itemPos >= screenLeft ) {
					// Run backwards until we find the exact one (Deal with weirdness on the band)
					ind--;
					for(; ind > -1; ind-- ) {
						itemPos = items[ind].transform.localPosition.x;
						if(items[ind].BottomRightEdge.x + itemPos < screenLeft)
							break;
					}
					// The loop can end at -1, so ind + 1 is either the first item or the one just
					// after the last item that fails the edge test.
					mostVisibleItem = items[ind + 1];
				} else {
					// Run forwards through the list until we find one to be visible.
					for( ; ind < items.Count; ind++ ) {
						itemPos = items[ind].transform.localPosition.x;
						if( items[ind].BottomRightEdge.x + itemPos >= screenLeft ) {
							mostVisibleItem = items[ind];
							break;
						}
					}
				}
				
				// Items are added to tempVisItems from here on, so on the early-return path that
				// list is still empty.
				if( mostVisibleItem != null ) {
					tempVisItems.Add( mostVisibleItem );
					if( !( mostVisibleItem.gameObject.active ) )
						mostVisibleItem.gameObject.SetActiveRecursively( true );
					mostVisibleItem.Hide(false);
					mostVisibleItem.ClippingRect = clientClippingRect;
					itemPos = mostVisibleItem.transform.localPosition.x;
					// If we aren't clipping past our last item, we should at least see one more.
					if( mostVisibleItem.BottomRightEdge.x + itemPos < screenRight ) {
						// Assumes each item's Index equals its position in items.
						ind = mostVisibleItem.Index + 1;
						for(; ind < items.Count; ind++ ) {
							itemPos = items[ind].transform.localPosition.x;
							// The first item to cross the far edge is the last one kept. It gets
							// the clipping rect, while the items before it are fully unclipped.
							if( items[ind].BottomRightEdge.x + itemPos >= screenRight) {
								if( !items[ind].gameObject.active )
									items[ind].gameObject.SetActiveRecursively( true );
								items[ind].Hide(false);
								items[ind].ClippingRect = clientClippingRect;
								tempVisItems.Add( items[ind] );
								break;
							} else {
								if( !items[ind].gameObject.active )
									items[ind].gameObject.SetActiveRecursively( true );
								items[ind].Hide( false );
								items[ind].Clipped = false;
								tempVisItems.Add( items[ind] );
							}
						}
					}
				}
				
			} else {
				// Determine if our most likely candidate for the last visible is actually still visible.
				// We need our item to be on the right of the screen.
				itemPos = items[ind].transform.localPosition.x;
				if( items[ind].TopLeftEdge.x + itemPos <= screenRight ) {
					// Run backwards until we find the exact one (Deal with weirdness on the band)
					ind--;
					for(; ind > -1; ind-- ) {
						itemPos = items[ind].transform.localPosition.x;
						if(items[ind].TopLeftEdge.x + itemPos > screenRight)
							break;
					}
					mostVisibleItem = items[ind + 1];
				} else {
					// Run forwards through the list until we find one to be visible.
					for( ; ind < items.Count; ind++ ) {
						itemPos = items[ind].transform.localPosition.x;
						if( items[ind].TopLeftEdge.x + itemPos <= screenRight ) {
							mostVisibleItem = items[ind];
							break;
						}
					}
				}
				
				if( mostVisibleItem != null ) {
					tempVisItems.Add( mostVisibleItem );
					if( !( mostVisibleItem.gameObject.active ) )
						mostVisibleItem.gameObject.SetActiveRecursively( true );
					mostVisibleItem.Hide(false);
					mostVisibleItem.ClippingRect = clientClippingRect;
					itemPos = mostVisibleItem.transform.localPosition.x;
					// If we aren't clipping past our last item, we should at least see one more.
					if( mostVisibleItem.TopLeftEdge.x + itemPos > screenLeft) {
						ind = mostVisibleItem.Index + 1;
						for(; ind < items.Count; ind++ ) {
							itemPos = items[ind].transform.localPosition.x;
							if( items[ind].TopLeftEdge.x + itemPos <= screenLeft) {
								if( !items[ind].gameObject.active )
									items[ind].gameObject.SetActiveRecursively( true );
								items[ind].Hide(false);
								items[ind].ClippingRect = clientClippingRect;
								tempVisItems.Add( items[ind] );
								break;
							} else {
								if( !items[ind].gameObject.active ) {
									items[ind].gameObject.SetActiveRecursively( true );
								}
								items[ind].Hide(false);
								items[ind].Clipped = false;
								tempVisItems.Add( items[ind] );
							}
						}	
					}
				}
			}
			
		} else { // Vertical
			// Same scheme as horizontal, using y with top as positive.
			float moverPos			= mover.transform.localPosition.y;				// How far over has our mover been moved?
			float screenTop			= ( viewableAreaActual.y *  0.5f ) - moverPos;	// How far is the top of the screen from the mover.
			float screenBottom		= ( viewableAreaActual.y * -0.5f ) - moverPos;  // How far is the bottom of the screen from the mover.

			// This is the furthest forward our list can be in an individual frame. This is because
			// the very last element to be scrolled to will be the most negative value.
			int ind				= (int)((items.Count - 1) * Mathf.Clamp01(scrollPos));	
			
			float itemPos ;
			if( direction == DIRECTION.LEFT_TO_RIGHT ) {
				// Determine if our most likely candidate for the last visible is actually still visible.
				// We need our item to be on the right of the screen.
				itemPos = items[ind].transform.localPosition.y;
				if( items[ind].BottomRightEdge.y + itemPos <= screenTop ) {
					// Run backwards until we find the exact one (Deal with weirdness on the band)
					ind--;
					for(; ind > -1; ind-- ) {
						itemPos = items[ind].transform.localPosition.y;
						if(items[ind].BottomRightEdge.y + itemPos > screenTop)
							break;
					}
					mostVisibleItem = items[ind + 1];
				} else {
					// Run forwards through the list until we find one to be visible.
					for( ; ind < items.Count; ind++ ) {
						itemPos = items[ind].transform.localPosition.y;
						if( items[ind].BottomRightEdge.y + itemPos <= screenTop ) {
							mostVisibleItem = items[ind];
							break;
						}
					}
				}

				if( mostVisibleItem != null ) {
					tempVisItems.Add( mostVisibleItem );
					if( !( mostVisibleItem.gameObject.active ) )
						mostVisibleItem.gameObject.SetActiveRecursively( true );
					mostVisibleItem.Hide(false);
					mostVisibleItem.ClippingRect = clientClippingRect;
					itemPos = mostVisibleItem.transform.localPosition.y;
					// If we aren't clipping past our last item, we should at least see one more.
					if( mostVisibleItem.BottomRightEdge.y + itemPos > screenBottom ) {
						ind = mostVisibleItem.Index + 1;
						for(; ind < items.Count; ind++ ) {
							itemPos = items[ind].transform.localPosition.y;
							if( items[ind].BottomRightEdge.y + itemPos <= screenBottom) {
								if( !items[ind].gameObject.active )
									items[ind].gameObject.SetActiveRecursively( true );
								items[ind].Hide(false);
								items[ind].ClippingRect = clientClippingRect;
								tempVisItems.Add( items[ind] );
								break;
							} else {
								if( !items[ind].gameObject.active )
									items[ind].gameObject.SetActiveRecursively( true );
								items[ind].Hide( false );
								items[ind].Clipped = false;
								tempVisItems.Add( items[ind] );
							}
						}
					}
				}
			} else {
				// Determine if our most likely candidate for the last visible is actually still visible.
				// We need our item to be on the right of the screen.
				itemPos = items[ind].transform.localPosition.y;
				if( items[ind].TopLeftEdge.y + itemPos >= screenBottom ) {
					// Run backwards until we find the exact one (Deal with weirdness on the band)
					ind--;
					for(; ind > -1; ind-- ) {
						itemPos = items[ind].transform.localPosition.y;
						if(items[ind].TopLeftEdge.y + itemPos < screenBottom)
							break;
					}
					mostVisibleItem = items[ind + 1];
				} else {
					// Run forwards through the list until we find one to be visible.
					for( ; ind < items.Count; ind++ ) {
						itemPos = items[ind].transform.localPosition.y;
						if( items[ind].TopLeftEdge.y + itemPos >= screenBottom ) {
							mostVisibleItem = items[ind];
							break;
						}
					}
				}
				
				if( mostVisibleItem != null ) {
					tempVisItems.Add( mostVisibleItem );
					if( !( mostVisibleItem.gameObject.active ) )
						mostVisibleItem.gameObject.SetActiveRecursively( true );
					mostVisibleItem.Hide(false);
					mostVisibleItem.ClippingRect = clientClippingRect;
					itemPos = mostVisibleItem.transform.localPosition.y;
					// If we aren't clipping past our last item, we should at least see one more.
					if( mostVisibleItem.TopLeftEdge.y + itemPos < screenTop ) {
						ind = mostVisibleItem.Index + 1;
						for(; ind < items.Count; ind++ ) {
							itemPos = items[ind].transform.localPosition.y;
							if( items[ind].TopLeftEdge.y + itemPos >= screenTop) {
								if( !items[ind].gameObject.active )
									items[ind].gameObject.SetActiveRecursively( true );
								items[ind].Hide(false);
								items[ind].ClippingRect = clientClippingRect;
								tempVisItems.Add( items[ind] );
								break;
							} else {
								if( !items[ind].gameObject.active ) {
									items[ind].gameObject.SetActiveRecursively( true );
								}
								items[ind].Hide(false);
								items[ind].Clipped = false;
								tempVisItems.Add( items[ind] );
							}
						}
					}
				}
			}
		}
		
		// If our search for a visible item failed for some reason (probably Update() being out of sync
		// with our mover) then we should return early.
		if(mostVisibleItem == null) {
			return;
		}
		
		// Now that we know where we need to start looking, run our algorithm.
        if( tempVisItems.Count > 0 ) {
            // Linear Contains inside the loop makes this O(items × visible), which is fine for
            // short visible ranges.
            for (int i = 0; i < items.Count; i++) {
				if( tempVisItems.Contains( items[i] ) ) {
					if( !( items[i].gameObject.active ) ) {
						// Managed items are never activated or deactivated here, only shown or
						// hidden.
						if( !items[i].Managed )
							items[i].gameObject.SetActiveRecursively( true );
						items[i].Hide(false);
					}
                } else if ( items[i].gameObject.active ) {
                    // Hidden before being deactivated, so a CarouselItem destroys its loaded
                    // prefab while still active.
                    items[i].Hide( true );
					if( !items[i].Managed )
						items[i].gameObject.SetActiveRecursively( false );
                }
            }
        }
		
		// Finally, flip our array references so we don't need to reallocate space
		List<IUIListObject> swap = visibleItems;
		// The lists are swapped rather than copied. LateUpdate scales and picks the closest item
		// only from visibleItems, so only items kept by the last clip take part.
		visibleItems = tempVisItems;
		tempVisItems = swap;
		
		// The old list is emptied for reuse as the scratch buffer on the next call.
		tempVisItems.Clear();
	}
	
	// for carousel, we want everything to be re-enabled, as we can have everything visible
	public override void OnEnable() {
		base.OnEnable();

		// Enable all of our items for future use.
		for( int i = 0; i < items.Count; i++ ) {
			// Shows every item, so each CarouselItem with a prefabName instantiates its prefab
			// here. Clipping later hides the ones out of view.
			if( !( items[i].Managed ) )
				items[i].gameObject.SetActiveRecursively( true );
			items[i].Hide( false );
		}
	}
	
	protected override void OnDisable() {
		base.OnDisable();
		
		for( int i = 0; i < items.Count; i++ ) {
			// Hide comes first so each CarouselItem releases its prefab instance before its object
			// is deactivated.
			items[i].Hide(true);
			// Managed items are disabled on their own time.
			if( !( items[i].Managed ) && items[i] != null && items[i].gameObject != null ) {
				items[i].gameObject.SetActiveRecursively( false );
			}
		}
	}
}
