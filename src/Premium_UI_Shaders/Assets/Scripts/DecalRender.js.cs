/*
 * Masks a decal sprite with a frame sprite every frame. It builds a new texture from the decal
 * texture, multiplies each pixel's alpha by the frame texture's alpha at an offset worked out from
 * the two sprites' positions, and puts the result on the decal renderer. Sizes are read once at
 * start; positions are read again each frame.
 */
using UnityEngine;

public class DecalRender : MonoBehaviour {
	public Sprite frameSprite;
	public Sprite decalSprite;
	public Renderer decalRenderer;
	public Renderer frameRenderer;
	private Texture2D decalTex;
	private Texture2D frameTex;
	private Vector3 framePosition;
	private Vector3 decalPosition;
	private int decalWidth;
	private int decalHeight;
	private int frameWidth;
	private int frameHeight;

	
	void Start () {
		decalTex = (Texture2D) decalRenderer.material.mainTexture;
		frameTex = (Texture2D) frameRenderer.material.mainTexture;
		// Bounds sizes are truncated to whole units, and the halves used below drop any remaining
		// fraction in integer division.
		decalWidth = (int) decalSprite.renderer.bounds.size.x;
		decalHeight = (int) decalSprite.renderer.bounds.size.y;
		frameWidth = (int) frameSprite.renderer.bounds.size.x;
		frameHeight = (int) frameSprite.renderer.bounds.size.y;
		
		renderNewTexture();
	}
	
	// Update is called once per frame
	void Update () {
	renderNewTexture();
	}
	
	void renderNewTexture(){
		Texture2D tex = new Texture2D(decalTex.width, decalTex.height); // New texture
		
		framePosition = frameSprite.transform.position;
		decalPosition = decalSprite.transform.position;
		
		// Lower-left corner is centre minus half size: a frame at x 100 with width 50 starts at
		// 75, and a decal at x 90 with width 20 starts at 80, so xDiff is 5 and decal pixel i
		// reads frame pixel i + 5.
		int frameAlphaXStart = (int) framePosition.x - (frameWidth/2);
		int frameAlphaYStart = (int) framePosition.y - (frameHeight/2);
		int decalAlphaXStart = (int) decalPosition.x - (decalWidth/2);
		int decalAlphaYStart = (int) decalPosition.y - (decalHeight/2);
		
		int xDiff = Mathf.Abs(decalAlphaXStart - frameAlphaXStart);
		int yDiff = Mathf.Abs(frameAlphaYStart - decalAlphaYStart) - 95;
		
		for(int i = 0; i < decalTex.width; i++){
			for(int j = 0; j < decalTex.height; j++){
				tex.SetPixel(i, j, decalTex.GetPixel(i, j));
				
			}
		}
		
		for (int i = 0; i < decalTex.width; i++) {
			for (int j = 0; j < decalTex.height; j++) {
				Color decalTexPixel = decalTex.GetPixel(i, j);
				Color outputPixel = new Color(decalTexPixel.r, decalTexPixel.g, decalTexPixel.b,
					decalTexPixel.a * frameTex.GetPixel(i+xDiff, j+yDiff).a);
				tex.SetPixel(i, j, outputPixel);
			}
		}

        tex.Apply();
		// Destroys the texture made on the previous frame before replacing it; on the first call
		// the main texture is still decalTex, which is kept because every frame reads from it.
		if (decalRenderer.material.mainTexture != decalTex) Destroy(decalRenderer.material.mainTexture);
		decalRenderer.material.mainTexture = tex; 
    }

    void OnPostRender() {
    }
}
