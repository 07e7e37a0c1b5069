/*
 * Drives the race heads-up display from the player's RacerScript: each frame Update redraws the
 * speed digits, the three RPM needles and their tint, and the boost bar, and it turns gas and NOS
 * button presses into calls on that racer. Other changes arrive as named BRATEVELEventManager
 * events whose handlers are registered in Start and detached in OnDestroy; they relabel the gear,
 * reveal a shifter once the race starts, stop the NOS animation and show coloured shift or start
 * feedback. Feedback for the opponent follows the car whose Transform comes with the
 * "opponentCreated" event. The NOS lights and button are switched together through
 * SetNosButtonState.
 */
using UnityEngine;

public class GuiLayer : MonoBehaviour
{
	public UIButton nosButton;
	public UIButton gasButton;
    public tk2dSprite nosLightRed;
    public tk2dSprite nosLightGrey;
    public tk2dSprite rpmColorSprite;
    public tk2dTextMesh boostAmount;
    public tk2dTextMesh speedSpriteText;
    public tk2dTextMesh gearNumberSpriteText;

	public Animation gasPedalPressAnimation;
	public Animation nosPressAnimation;
	public Animation shifterAnimation;
	
	public GameObject rpmCirc1;
	public GameObject rpmCirc2;
	public GameObject rpmCirc3;
    public SegmentedProgressBar boostBar;

    public GameObject shiftFeedback;
    public GameObject feedbackDust;
    public GameObject feedbackComet;

    public GameObject shiftOpponentPosition;
    public GameObject shiftOpponentFeedback;
    public GameObject feedbackOpponentDust;
    public GameObject feedbackOpponentComet;
    /// <summary>
    /// Horizontal scale of shiftOpponentPosition taken in Start; it turns the local width of the
    /// opponent's text mesh into a world offset for the dust sprite.
    /// </summary>
    private float opponentShiftAnimScale;
    private tk2dTextMesh opponentTextMesh;
    private tk2dAnimatedSprite opponentDustAni;
    /// <summary>
    /// Stays null until the "opponentCreated" event supplies it, so Update does no opponent
    /// tracking before then.
    /// </summary>
    private Transform opponentCarTransform;

    /// <summary>
    /// These tints are public, but Start overwrites all three, so values set in the inspector don't
    /// last into the race.
    /// </summary>
    public Color redTintColor;
    public Color blueTintColor;
    public Color greenTintColor;
	
	private GameObject playerSprite;
	private GameObject mainCamera;
	private TutorialScript tutorialScript;
	private RacerScript racerScript;
	
	public GameObject shifterEasyBg;
	public GameObject shifterMediumBg;

	/// <summary>
	/// Set only by raceStateChanged; Update reads it to choose how the gas is driven.
	/// </summary>
	protected eRaceState curRaceState;
	
	private bool gasButtonPressed = false;
	private void Awake()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		// Both tags must exist in the scene, with a TutorialScript on the camera and a RacerScript
		// on the player sprite, or the lookups below fail.
		mainCamera = GameObject.FindWithTag("MainCamera");
		playerSprite = GameObject.FindWithTag("playerSprite");
		
		shifterEasyBg.SetActiveRecursively(false);
		shifterMediumBg.SetActiveRecursively(false);
		
		if(shifterEasyBg == null)
			Debug.LogError("Couldn't find shifter!!!!!");
		
		// Color32 channels from 0 to 255 become 0 to 1 floats when assigned to a Color.
		redTintColor = new Color32(193,60,58, 255);
		blueTintColor = new Color32(55, 153, 188, 255);
		greenTintColor = new Color32(152, 189, 61, 255);
		tutorialScript = mainCamera.GetComponent<TutorialScript>();
		racerScript = playerSprite.GetComponent<RacerScript>();
		
		// Looping keeps the NOS animation running after NosPressed starts it, until the
		// "nosReleased" handler stops it.
		nosPressAnimation.wrapMode = WrapMode.Loop;
		
		// Each name and handler pair here must have a matching DetachListener in OnDestroy,
		// because the manager is a shared instance that outlives this object.
		BRATEVELEventManager.Instance.AddListener( gearValueChanged, "gearValueChanged" );
		BRATEVELEventManager.Instance.AddListener( shifterMoved, "shifterMoved" );
		BRATEVELEventManager.Instance.AddListener( raceStateChanged, "raceStateChanged" );
		BRATEVELEventManager.Instance.AddListener( nosReleased, "nosReleased" );
		
		BRATEVELEventManager.Instance.AddListener( downShift, "downShift" );
		BRATEVELEventManager.Instance.AddListener( goodShift, "goodShift" );
		BRATEVELEventManager.Instance.AddListener( perfectShift, "perfectShift" );
		BRATEVELEventManager.Instance.AddListener( lateShift, "lateShift" );
		BRATEVELEventManager.Instance.AddListener( badShift, "badShift" );
		BRATEVELEventManager.Instance.AddListener( earlyShift, "earlyShift" );
		// The start-result sound events also drive feedback: the wheelie sound shows PERFECT START
		// and the burnout sound shows BAD START.
		BRATEVELEventManager.Instance.AddListener( perfectStart, "playWheelieSound" );
		BRATEVELEventManager.Instance.AddListener( badStart, "playBurnoutSound" );

        BRATEVELEventManager.Instance.AddListener( goodOpponentShift, "goodOpponentShift" );
        BRATEVELEventManager.Instance.AddListener( perfectOpponentShift, "perfectOpponentShift" );
        BRATEVELEventManager.Instance.AddListener( lateOpponentShift, "lateOpponentShift" );
        BRATEVELEventManager.Instance.AddListener( badOpponentShift, "badOpponentShift" );
        BRATEVELEventManager.Instance.AddListener( earlyOpponentShift, "earlyOpponentShift" );
        BRATEVELEventManager.Instance.AddListener( downOpponentShift, "downOpponentShift" );
        BRATEVELEventManager.Instance.AddListener( opponentCreated, "opponentCreated" );
		BRATEVELEventManager.Instance.AddListener (nosRefilled, "nosRefilled");
		
		nosButton.AddInputDelegate(pressNos);
		gasButton.AddInputDelegate(pressGas);

        // The opponent feedback objects are optional; without shiftOpponentFeedback the cached
        // text mesh and dust stay null, and the opponent methods below check for that before use.
        if (shiftOpponentFeedback != null)
        {
            opponentTextMesh = shiftOpponentFeedback.GetComponent<tk2dTextMesh>();
            opponentShiftAnimScale = shiftOpponentPosition.transform.localScale.x;
            opponentDustAni = feedbackOpponentDust.GetComponent<tk2dAnimatedSprite>();
        }

		// In a tutorial the NOS button is live even if the profile has no NOS; passing true also
		// enables or disables the button itself, not only the lights.
		SetNosButtonState (PlayerManager.ActiveProfile.DoesHaveNos () || ManagerFactory.Instance.RaceStatsManager.RaceType == eRaceType.TUTORIAL, true);
	}

	private void OnDestroy()
	{
		BRATEVELEventManager.Instance.DetachListener( gearValueChanged, "gearValueChanged" );
		BRATEVELEventManager.Instance.DetachListener( shifterMoved, "shifterMoved" );
		BRATEVELEventManager.Instance.DetachListener( raceStateChanged, "raceStateChanged" );
		BRATEVELEventManager.Instance.DetachListener( nosReleased, "nosReleased" );
		
		BRATEVELEventManager.Instance.DetachListener( downShift, "downShift" );
		BRATEVELEventManager.Instance.DetachListener( goodShift, "goodShift" );
		BRATEVELEventManager.Instance.DetachListener( perfectShift, "perfectShift" );
		BRATEVELEventManager.Instance.DetachListener( lateShift, "lateShift" );
		BRATEVELEventManager.Instance.DetachListener( badShift, "badShift" );
		BRATEVELEventManager.Instance.DetachListener( earlyShift, "earlyShift" );
		BRATEVELEventManager.Instance.DetachListener( perfectStart, "playWheelieSound" );
		BRATEVELEventManager.Instance.DetachListener( badStart, "playBurnoutSound" );

        BRATEVELEventManager.Instance.DetachListener( goodOpponentShift, "goodOpponentShift" );
        BRATEVELEventManager.Instance.DetachListener( perfectOpponentShift, "perfectOpponentShift" );
        BRATEVELEventManager.Instance.DetachListener( lateOpponentShift, "lateOpponentShift" );
        BRATEVELEventManager.Instance.DetachListener( badOpponentShift, "badOpponentShift" );
        BRATEVELEventManager.Instance.DetachListener( earlyOpponentShift, "earlyOpponentShift" );
        BRATEVELEventManager.Instance.DetachListener( downOpponentShift, "downOpponentShift" );
        BRATEVELEventManager.Instance.DetachListener( opponentCreated, "opponentCreated" );
		BRATEVELEventManager.Instance.DetachListener (nosRefilled, "nosRefilled");
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		// While STARTING, the gas follows the button being held (ACTIVE), so lifting the finger
		// releases it; once STARTED the gas is pressed every frame and the gas button has been
		// hidden.
		if (curRaceState == eRaceState.STARTING)
		{
			if(gasButton.controlState == UIButton.CONTROL_STATE.ACTIVE || gasButtonPressed)
			{
				racerScript.pressGas();
			}
			else
			{
				racerScript.releaseGas();
			}
		}
		else if(curRaceState == eRaceState.STARTED)
		{
			racerScript.pressGas();
		}
		
		// With the grey light on, the button is disabled only after it stops being held, so a
		// press in progress ends before it goes dead. NosPressed turns the grey light on but
		// leaves the button enabled, and this check finishes the job on release.
		if (nosButton.controlIsEnabled && nosLightGrey.gameObject.active)
        {
            if (nosButton.controlState != UIButton.CONTROL_STATE.ACTIVE)
            { 
                nosButton.controlIsEnabled = false;
            }
        }
			
		setSpeedText();
		setRpmMeter();
		setRpmTintColor();
        // The bar and count update only while the racer has NOS left; at zero the last drawn
        // values remain.
        if ( racerScript.NOS > 0f ) {updateNosBar();}
        if (opponentCarTransform != null && shiftOpponentFeedback != null) 
        { 
            updateOpponentShiftAnim(); 
        }
	}
	
	private void pressGas(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS){
			GasPressed();
		}
	}
		
	private void pressNos(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS){
			NosPressed();
		}
	}
	
	
	/// <summary>
	/// Plays the pedal animation, and in a tutorial still in its STARTING state also raises
	/// "tutorialGasPedalTapped" with the player sprite as sender.
	/// </summary>
	internal void GasPressed()
	{
		gasPedalPressAnimation.Play();
		
		if(ManagerFactory.Instance.RaceStatsManager.RaceType == eRaceType.TUTORIAL 
			&& tutorialScript.TutorialState == eTutorialState.STARTING)
		{
			 BRATEVELEventManager.Instance.TriggerEvent ("tutorialGasPedalTapped", playerSprite);
		}
	}
	
	internal void NosPressed()
	{
		// Effects run only when the profile has NOS and the racer accepts the press; the lights
		// switch to grey but the button stays enabled for Update to disable.
		if (PlayerManager.ActiveProfile.DoesHaveNos())
		{
			
			if(racerScript.pressNos())
			{
				BRATEVELEventManager.Instance.TriggerEvent ("nosPressed", playerSprite);
				BRATEVELEventManager.Instance.TriggerEvent("playBoostSound");
				nosPressAnimation.Play();
				SetNosButtonState(false, false);
	        }
		}
	}
	
	///////////////////
	// Delagate Members
	///////////////////
	
	
	private bool shifterMoved(object gear)
	{
		shifterAnimation.Play();
		return false;
	}
	
	private bool gearValueChanged(object gear)
	{
		// The gear arrives boxed as an int. 1 gives "1ST", 2 "2ND", 3 "3RD", and every other value
		// takes "TH", so 4 gives "4TH" and 0 gives "0TH".
		int g = (int)gear;
		string inp =  g.ToString();
		switch(g)
		{
		case 1:
			inp += "ST";
			break;
			
		case 2:
			inp+= "ND";
			break;
		case 3:
			inp+="RD";
			break;
		default:
			inp+= "TH";
			break;
		}
		gearNumberSpriteText.text = inp;
		gearNumberSpriteText.Commit();
		
		return false;
	}
	
	void setSpeedText()
	{
		// The cast truncates the scaled speed, and the two checks pad to three digits: 7 becomes
		// "007", 42 becomes "042", 123 stays "123".
		int kmSpeed = (int)(racerScript.RacerVelocity * GameParameters.SPEED_MULTIPLIER);
		string inp = kmSpeed.ToString();
		//temp hack to just add leading zeros to the heads up display
		if(kmSpeed < 100){
			inp = "0" + inp;
		}
		if(kmSpeed < 10){
			inp = "0" + inp;
		}
		
		speedSpriteText.text = inp;
		speedSpriteText.Commit();
	}
	
	void setRpmMeter()
	{
		// The three needles share one angle formula and sit 90 degrees apart.
		updateRpmAnimationState(rpmCirc1, -90);
		updateRpmAnimationState(rpmCirc2, 0);
		updateRpmAnimationState(rpmCirc3, 90);
	}
	
	void setRpmTintColor()
	{
		// Green is tested first, then blue, and red is the fallback.
		if (racerScript.IsGreenRPM()) {
			rpmColorSprite.color = greenTintColor;
		} else if (racerScript.IsBlueRPM()) {
			rpmColorSprite.color = blueTintColor;
		} else {
			rpmColorSprite.color = redTintColor;
		}
	}
	
	void updateRpmAnimationState(GameObject circ, int offset)
	{
		// Rotation is about -Z, so larger angles turn the other way from a positive Z turn. At RPM
		// 0.5 the base is 135, so the needles stand at 45, 135 and 180 (225 capped).
		float deg = 270f * racerScript.RPM + offset;
		deg = Mathf.Min(deg, 180f);  //allow for into the red meters!!, but don't go past top of meter
		circ.transform.localRotation = Quaternion.AngleAxis(deg, new Vector3(0,0,-1));
	}
	
	void updateNosBar()
	{
        // The bar shows the racer's NOS as a fraction of NOS_MAX_AMOUNT, while the label shows the
        // profile's NitrousCount clamped to 0 to 999.
        boostBar.Value = racerScript.NOS / GameParameters.NOS_MAX_AMOUNT;
		
		int count = Mathf.Clamp(PlayerManager.ActiveProfile.NitrousCount, 0, 999);

		string textVal = count.ToString();
		boostAmount.text = textVal;
        boostAmount.Commit();
	}
	
	private bool raceStateChanged(object sender){
		// The sender is a boxed int that is unboxed and then cast to eRaceState.
		eRaceState state = (eRaceState)((int)sender);
		curRaceState = state;
		
		// On STARTED the gas button is hidden and one shifter background is shown: easy for a
		// tutorial or Easy style, medium for Med style, none for any other style.
		if(curRaceState == eRaceState.STARTED){
			gasButton.gameObject.SetActiveRecursively(false);
			if(ManagerFactory.Instance.RaceStatsManager.RaceType == eRaceType.TUTORIAL  || (PlayerManager.ActiveProfile.ShiftStyle == eShiftStyle.Easy && shifterEasyBg != null)){
				shifterEasyBg.SetActiveRecursively(true);
			}else if(PlayerManager.ActiveProfile.ShiftStyle == eShiftStyle.Med && shifterMediumBg != null)
			{
				shifterMediumBg.SetActiveRecursively(true);
			}
		}
		return false;
	}
	
	
	private bool nosReleased(object sender){
		
		nosPressAnimation.Stop();
		return false;
	}
	
	/// <summary>
	/// Player shift feedback colours: early and down grey, good and late green, perfect blue, bad
	/// red.
	/// </summary>
	private bool earlyShift(object sender){
		doFeedbackAnimation("EARLY SHIFT", Color.grey);
		return false;
	}
	
	private bool goodShift(object sender){
		doFeedbackAnimation("GOOD SHIFT", greenTintColor);
		return false;
	}
	
	private bool perfectShift(object sender){
		doFeedbackAnimation("PERFECT SHIFT", blueTintColor);
		return false;
	}
	
	private bool lateShift(object sender){
		doFeedbackAnimation("LATE SHIFT", greenTintColor);
		return false;
	}
	
	private bool badShift(object sender){
		doFeedbackAnimation("BAD SHIFT", redTintColor);
		return false;
	}
	
	private bool downShift(object sender){	
		doFeedbackAnimation("DOWN SHIFT", Color.grey);
		return false;
	}

    /// <summary>
    /// These mirror the player's shift handlers with the same texts and colours, but draw on the
    /// opponent's feedback objects.
    /// </summary>
    private bool earlyOpponentShift(object sender)
    {
        doOpponentAnimation("EARLY SHIFT", Color.grey);
        return false;
    }

    private bool goodOpponentShift(object sender)
    {
        doOpponentAnimation("GOOD SHIFT", greenTintColor);
        return false;
    }

    private bool perfectOpponentShift(object sender)
    {
        doOpponentAnimation("PERFECT SHIFT", blueTintColor);
        return false;
    }

    private bool lateOpponentShift(object sender)
    {
        doOpponentAnimation("LATE SHIFT", greenTintColor);
        return false;
    }

    private bool badOpponentShift(object sender)
    {
        doOpponentAnimation("BAD SHIFT", redTintColor);
        return false;
    }

    private bool downOpponentShift(object sender)
    {	
        doOpponentAnimation("DOWN SHIFT", Color.grey);
        return false;
    }
	
	
	private bool perfectStart(object sender){
		doFeedbackAnimation("PERFECT START!!", blueTintColor);
		return false;
	}
	
	private bool badStart(object sender){
		doFeedbackAnimation("BAD START", redTintColor);
		return false;
	}

    private bool opponentCreated(object sender)
    {
        // The sender must be a Transform; storing it turns on per-frame tracking in Update.
        opponentCarTransform = (Transform)sender;
		
		return false;
	}
		
	private bool nosRefilled(object sender){
		// After a refill the lights and button follow whether the profile now has NOS; unlike
		// Start, tutorial races are not treated as having it.
		SetNosButtonState(PlayerManager.ActiveProfile.DoesHaveNos(), true);
		return false;
	}
	
    /// <summary>
    /// The text is drawn white and the shift colour goes to the comet and dust. The dust is moved
    /// to the text's right edge using the mesh bounds, read after Commit so they belong to the new
    /// text.
    /// </summary>
    private void doFeedbackAnimation(string txt, Color color)
	{
		tk2dTextMesh tm = shiftFeedback.GetComponent<tk2dTextMesh>();
		tm.text = txt;
		tm.color = Color.white;
		tm.Commit();
		
		tk2dSprite comet = feedbackComet.GetComponent<tk2dSprite>();
		comet.color = color;
		
		tk2dAnimatedSprite dust = feedbackDust.GetComponent<tk2dAnimatedSprite>();
		dust.color = color;
		
        dust.transform.position = new Vector3(tm.transform.position.x + tm.meshBounds.size.x,
                                                                        dust.transform.position.y,
                                                                        dust.transform.position.z);
		
		shiftFeedback.animation.Play();
	}

    private void doOpponentAnimation(string txt, Color color)
    {
        // Position is not set here; updateOpponentShiftAnim moves this feedback each frame to
        // follow the opponent car.
        if (shiftOpponentFeedback != null)
        {
            opponentTextMesh.text = txt;
            opponentTextMesh.color = Color.white;
            opponentTextMesh.Commit();
    
            tk2dSprite comet = feedbackOpponentComet.GetComponent<tk2dSprite>();
            comet.color = color;
    
            opponentDustAni.color = color;
    
            shiftOpponentFeedback.animation.Play();
        }
	}
	
	private void updateOpponentShiftAnim()
	{
		Vector3 feedbackPos = shiftOpponentPosition.transform.position;
		// Only x changes, keeping the feedback 150 units left of the opponent car; y and z stay as
		// placed.
		feedbackPos.x = opponentCarTransform.position.x - 150f;
		shiftOpponentPosition.transform.position = feedbackPos;

        // The mesh bounds are local, so the width is multiplied by the stored scale before it is
        // added to the text's world x.
        opponentDustAni.transform.position = new Vector3( opponentTextMesh.transform.position.x + (opponentTextMesh.meshBounds.size.x*opponentShiftAnimScale),
                                                                        opponentDustAni.transform.position.y,
                                                                        opponentDustAni.transform.position.z);
	}
	
	private void SetNosButtonState(bool isActive, bool changeBigButton)
	{
		// The red and grey lights are always opposite; with changeBigButton false the button keeps
		// its current enabled state.
		nosLightRed.gameObject.active = isActive;
		nosLightGrey.gameObject.active = !isActive;
		
		if( changeBigButton )
			nosButton.controlIsEnabled = isActive;
	}
}
