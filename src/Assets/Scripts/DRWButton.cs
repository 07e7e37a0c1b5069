using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tints a tk2dSprite or, when there is none, an EZGUI UIButton's mesh. It pulses all the time, or
/// only while a listed goal is active, or else shows the disabled colour while the tk2dButton is
/// disabled.
/// </summary>
public class DRWButton : MonoBehaviour 
{	
	public bool continuousPulse = false;

	// images
	private tk2dSprite image;
	private tk2dButton button;
	private UIButton ezguiButton;
	
	// pulse
	public Color initialColour = new Color(1f, 1f, 1f, 1f); // initial colour
	public Color glowColour = new Color(0.55f, 1f, 0f, 1f); // how much red/green/blue/alpha to add
	public Color disabledColour = new Color(0.3f, 0.3f, 0.3f, 1f);
	public float pulseInterval = 1.4f; // how long to glow for in seconds
	public bool pulseSize = false; // whether to change the scale of the button when pulsing
	public Vector3 sizeChange = new Vector3(1.2f, 1.2f, 1f);
	private Vector3 initialScale;
	
	// dynamic pulsing
	public List<string> goalIds;
	
	// pulse log
	private float currPulseTime = 0;
	private float lastTime = 0;
	
	// image
	Color[] meshColors = new Color[4];

	public bool ContinuousPulse {
		get {
			return this.continuousPulse;
		}
		set {
			// Returning early keeps the pulse phase from restarting when the value does not
			// change.
			if(this.continuousPulse == value) {
				return;
			}

			this.continuousPulse = value;
			// A switch in either direction restores the base colour and scale. It also restarts
			// the timing so the next pulse step does not count idle time.
			this.SetColour(this.initialColour);
			this.SetSize(this.initialScale);
			this.lastTime = Time.realtimeSinceStartup;
		}
	}
	
	// Use this for initialization
	void Start () {
		// A tk2dSprite takes priority, and ezguiButton stays null whenever one is found.
		image = GetComponent<tk2dSprite>();
		if(image == null) {
			ezguiButton = GetComponent<UIButton>();
			if(ezguiButton == null) {
				Debug.LogError("No button found for DRWButton script. Attach this script to an object with a tk2dSprite or EZGUI UIButton!");
			}
		}
		
		initialScale = transform.localScale;
		
		button = GetComponent<tk2dButton>();
	}
	
	/// <summary>
	/// Unity calls the first OnEnable before Start, when button is still null, so this only takes
	/// effect on later re-enables.
	/// </summary>
	void OnEnable() {
		if(button != null) {
			if(button.ButtonDisabled) {
				this.SetIsEnabled(false);
			} else {
				SetColour(initialColour);
				currPulseTime = 0;
				lastTime = Time.realtimeSinceStartup;
			}
		}
	}

	// Update is called once per frame
	void Update () {
		// always glow button
		if(continuousPulse) {
			UpdatePulse();
		// only glow for goals
		} else if(goalIds != null && goalIds.Count > 0) {
			// check if we're active for the goals we're keeping track of
			var goalsList = goalIds;
			foreach(string goalId in goalsList) {
				// skip empty goals
				if(string.IsNullOrEmpty(goalId)) {
					continue;
				}
				if(PlayerManager.HasActiveProfile && PlayerManager.ActiveProfile.GoalController.IsGoalActive(goalId)) {
					UpdatePulse();
					return;
				}
			}
			// otherwise, turn off
			SetColour(initialColour);
		// only glow if the button is enabled
		} else if( (button != null && button.ButtonDisabled) ){
			SetColour(disabledColour);
			currPulseTime = 0;
		} else { 
			SetColour(initialColour);
			currPulseTime = 0;
		}
	}
	
	// update the glow level
	void UpdatePulse() {
		// work out how much time has passed since this was last called
		float deltaTime = Time.realtimeSinceStartup - lastTime;
		// realtimeSinceStartup ignores timeScale, so the pulse keeps running while the game is
		// paused. The phase wraps every pulseInterval seconds.
		currPulseTime = (currPulseTime + deltaTime) % pulseInterval;

		float mod = currPulseTime;
		// This forms a triangle wave. With pulseInterval 1.4, mod climbs from 0 to 0.7 and back,
		// and Lerp clamps t to 0..1, so the colour gets 70% of the way to glowColour.
		if(mod > pulseInterval / 2f){
			mod = pulseInterval - mod;
		}

		// colour fading
		Color newColor = Color.Lerp(initialColour, glowColour, mod);
		SetColour (newColor);

		// size fading
		if(pulseSize) {
			Vector3 newSize = Vector3.Lerp(initialScale, sizeChange, mod);
			SetSize(newSize);
		}

		this.lastTime = Time.realtimeSinceStartup;
	}
	
	private void SetColour(Color colour) {
		if(image != null) {
			image.color = colour;
		} else if (ezguiButton != null) {
			// Mesh.colors must have the same length as the mesh's vertex count, which here is
			// four.
			for(int i = 0; i < meshColors.Length; i++) {
				this.meshColors[i] = colour;
			}
			// MeshFilter.mesh gives this renderer its own mesh instance, so other users of the
			// shared mesh keep their colours.
			Mesh m = ezguiButton.gameObject.GetComponent<MeshFilter>().mesh;
			m.colors = meshColors;
		}
	}

	private void SetSize(Vector3 size) {
		this.transform.localScale = size;
	}
	
	public void SetIsEnabled(bool isEnabled) {
		if(isEnabled) {
			SetColour(this.initialColour);
		} else {
			SetColour(this.disabledColour);
		}
		// A disabled component gets no Update calls, so the disabled colour stays until it is
		// re-enabled.
		this.enabled = isEnabled;
	}
}
