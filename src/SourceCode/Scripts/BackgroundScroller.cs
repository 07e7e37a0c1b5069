/*
 * Scrolls layered background sprites sideways so the scene moves opposite to the player's travel,
 * each layer at its own speed for parallax. Start reads each layer's position, tile count and tile
 * width. LateUpdate then turns the player's distance change this frame into a pixel offset and
 * moves every tile by that offset times its layer speed. A tile that leaves the left side is moved
 * to the far right, so each layer repeats endlessly. The start lights move with the layer named
 * "Midground" until they are off screen.
 */
using UnityEngine;

public class BackgroundScroller : MonoBehaviour {
	private float screenWidth = Screen.width;
	public ScrollableBackground[] backgroundsArray;
	public Transform startLightsTransform;
	Vector3 initStartLightPosition;
	float startLightScrollingSpeed;
	GameObject playerSprite;
	RacerScript playerScript;
	
	float pixelsPerMeter;
	float playerOffset;
	
	/// <summary>
	/// Per-layer inspector settings; the three properties are not set by hand but filled in Start
	/// from the layer's transform.
	/// </summary>
	[System.Serializable]
	public class ScrollableBackground
	{
		public string bgName;
		public Transform backgroundTransform;
		public float scrollingSpeed;
		private float initXOffset;
		public float InitXOffset{
			get{ return initXOffset;}
			set{ initXOffset = value;}
		}
		private int childCount;
		public int ChildCount{
			get{ return childCount;}
			set{ childCount = value; }
		}
		private float childWidth;
		public float ChildWidth{
			get{ return childWidth;}
			set{ childWidth = value; }
		}
	}
	
	void Awake () {
		playerSprite = GameObject.FindWithTag("playerSprite");
		pixelsPerMeter = GameParameters.PIXELS_PER_METER;
		
		
	}
	
	void Start () {
		playerScript = playerSprite.GetComponent<RacerScript>();
		foreach(ScrollableBackground scrollBg in backgroundsArray)
		{
			Transform bgTransform = scrollBg.backgroundTransform;
			scrollBg.InitXOffset = bgTransform.position.x;
			scrollBg.ChildCount = bgTransform.GetChildCount();
			// Every tile is taken to be as wide as the first child, less one unit, so wrapped
			// tiles overlap slightly rather than leaving a gap.
			scrollBg.ChildWidth = bgTransform.GetChild(0).GetComponent<tk2dSprite>().renderer.bounds.size.x-1;
			
			// The match is exact and case-sensitive; with no layer of that name the lights' speed
			// stays 0 and they never move.
			if(scrollBg.bgName.Equals("Midground")){
				startLightScrollingSpeed = scrollBg.scrollingSpeed;
			}
		}
		initStartLightPosition = startLightsTransform.position;
		
	}
	
	
	void LateUpdate ()
	{
		// Negated so that moving forward shifts the scenery left.
		playerOffset = -playerScript.deltaD() * pixelsPerMeter;
		foreach(ScrollableBackground scrollBg in backgroundsArray){
			foreach(Transform child in scrollBg.backgroundTransform){
				positionBgSprites(child, scrollBg.ChildCount, scrollBg.scrollingSpeed, scrollBg.InitXOffset, scrollBg.ChildWidth);
			}
		}
		// Lights keep scrolling only while still right of this bound; once past it they are left
		// where they are.
		if(startLightsTransform.position.x >= -(Screen.width) - initStartLightPosition.x){
			updateObjectPosition(startLightsTransform, playerOffset, startLightScrollingSpeed);
		}
	}
	
	void positionBgSprites(Transform childTrans, int bgCount, float speed, float initBgXOffset, float width){
		Vector3 childPosition = childTrans.position;
		childPosition.x = childPosition.x + (playerOffset * speed);
		// Example: screenWidth 1200, width 100, 3 tiles gives a threshold of -1100; a tile at
		// -1105 jumps by 300 to -805, behind the other two.
		if(childPosition.x <=  -screenWidth/1.2f - width){
			childPosition.x = childPosition.x + (width* bgCount);
		}
		childTrans.position = childPosition;
	}
	
	void updateObjectPosition(Transform trans, float offset, float speed){
		Vector3 transPosition = trans.position;
		transPosition.x = transPosition.x + (offset*speed);
		trans.position = transPosition;
	}
	
	
}
