/*
 * Lets the player tune the active car's gear ratios, boost pressure and tire compound, one popup
 * at a time, and writes slider values straight into the car's tuning object every frame. Start
 * binds the gear sliders and opens the main popup. Each pressed handler opens one tuning popup and
 * loads the stored value into its slider. Update then copies slider values back while that popup
 * is active. BackButtonPressed saves the tuning only if a tuning popup was opened, then returns to
 * the garage; activePopup, currentSlider and the flags are the state these paths share.
 */
using UnityEngine;

[System.Serializable]
public class SliderStruct
{
    public UISlider slider;
    public tk2dTextMesh sliderText;
}

public class TuneSceneScript : BRATEVELRootBase
{
    public SliderStruct[] gearSliderStructs;
    public GameObject popupParent;
    /// <summary>
    /// When true, floatToString appends a percent sign to every slider readout.
    /// </summary>
    public bool isPercentageFactor = false;

    public AnimatedPopupScript mainAnimationPopup;
    public AnimatedPopupScript gearRatiosAnimationPopup;
    public AnimatedPopupScript tireCompoundAnimationPopup;

    public AnimatedPopupScript valveAnimationPopup;
    
    public GameObject activePopup;
    
    /// <summary>
    /// Holds the slider of the last opened valve or tire popup. ShowPopup leaves it unchanged for
    /// the gear and main popups, so the reset methods act on whichever of those two was opened most
    /// recently.
    /// </summary>
    private UISlider currentSlider;
    
    public tk2dSprite tuneGearRatiosButton;
    public tk2dSprite tireCompoundButton;
    public tk2dSprite valveTimingButton;

    public SliderStruct tireCompoundSliderStruct;
    public SliderStruct tuneValvesSliderStruct;
    private UISlider[] gearSliders = new UISlider[GameParameters.NUM_GEARS];

    private GameObject curCar;
    private CarListEntry entry;
    /// <summary>
    /// False means the gear sliders still need loading from the stored ratios. Update loads them on
    /// one frame and sets this true, and only after that reads the sliders back, so old slider
    /// positions never overwrite the stored ratios.
    /// </summary>
    private bool isSettingGearRatios = false;
    
    private bool hasChangedGearRatios = false;
    /// <summary>
    /// Set as soon as any tuning popup opens, even if nothing is moved, and gates the save in
    /// BackButtonPressed.
    /// </summary>
    private bool hasTuned = false;
    
    public override void BackButtonPressed() {
        if(hasTuned) {
            // Rewrites only the tuning field inside the car-data object of the stored JSON and
            // keeps the rest of CarInfo, then saves locally and to the server.
            JSONObject jsonObject = new JSONObject(entry.CarInfo);
            JSONObject jsonCarData = jsonObject.GetField(DRWProtocol.CAR_DATA);
            jsonCarData.SetField(DRWProtocol.CAR_TUNING, entry.CarStats.carTuning.Serialize());
            entry.CarInfo = jsonObject.ToString();
            PlayerManager.ActiveProfile.ReplaceActiveCarDataAndSyncToServer(entry.CarInfo);
            PlayerManager.Save();
            BRATEVELUnityHelper.Instance.NetworkManager.SaveProfileToServer(true);

            BRATEVELEventManager.Instance.TriggerEvent("changedGearRatios", hasChangedGearRatios);
        }
        // Tracked apart from hasTuned, so the tune count and analytics fire only when a gear ratio
        // actually differed.
        if(hasChangedGearRatios) {
            PlayerManager.ActiveProfile.TunedCar();
            ManagerFactory.Instance.AnalyticsManager.Tune();
        }

        ManagerFactory.Instance.SceneManager.LoadGarageScene();
        GameObject.Destroy(this.gameObject);
        Resources.UnloadUnusedAssets();
    }

    // Use this for initialization
    private void Start () {
        RootStart();
        
        // gearSliders has NUM_GEARS slots, so more slider structs than gears would overrun it, and
        // Update also expects one struct per gear.
        for (int i = 0; i < gearSliderStructs.Length; ++i)
        {
            gearSliders[i] = gearSliderStructs[i].slider;
        }
        
        entry = PlayerManager.ActiveProfile.GetActiveCar();

        ShowPopup(mainAnimationPopup);
        
        gearRatiosAnimationPopup.AddCloseButtonDelegate(ClosePressed);
        valveAnimationPopup.AddCloseButtonDelegate(ClosePressed);
        tireCompoundAnimationPopup.AddCloseButtonDelegate(ClosePressed);
        tireCompoundSliderStruct.slider.Start();
        tuneValvesSliderStruct.slider.Start();
    }

    private void ShowPopup(AnimatedPopupScript animatedPopup) {
        popupParent.SetActiveRecursively(false);
        animatedPopup.gameObject.SetActiveRecursively(true);
        animatedPopup.ResetAnimation();
        animatedPopup.PlayAnimation();
        if(animatedPopup != gearRatiosAnimationPopup && animatedPopup != mainAnimationPopup)
        {
            // The gear popup holds several sliders and the main popup none, so only the
            // single-slider popups set currentSlider.
            currentSlider = animatedPopup.GetComponentInChildren<UISlider>();
        }
        activePopup = animatedPopup.gameObject;
    }
    
    private void boostPressurePressed() {
        tuneGearRatiosButton.spriteId = tuneGearRatiosButton.GetComponent<tk2dButton>().buttonUpSpriteId;
        tireCompoundButton.spriteId = tireCompoundButton.GetComponent<tk2dButton>().buttonUpSpriteId;
        valveTimingButton.spriteId = valveTimingButton.GetComponent<tk2dButton>().buttonDownSpriteId;

        // ShowPopup must run first, because it points currentSlider at this popup's slider before
        // the stored value is loaded into it.
        ShowPopup(valveAnimationPopup);
        
        currentSlider.Value = entry.CarStats.carTuning.boostPressure;
        hasTuned = true;
    }
    
    private void tireCompoundPressed() {
        tuneGearRatiosButton.spriteId = tuneGearRatiosButton.GetComponent<tk2dButton>().buttonUpSpriteId;
        tireCompoundButton.spriteId = tireCompoundButton.GetComponent<tk2dButton>().buttonDownSpriteId;
        valveTimingButton.spriteId = valveTimingButton.GetComponent<tk2dButton>().buttonUpSpriteId;
        
        ShowPopup(tireCompoundAnimationPopup);
        currentSlider.Value = entry.CarStats.carTuning.tireCompound;
        hasTuned = true;
    }
    
    private void gearRatiosPressed() {  
        tuneGearRatiosButton.spriteId = tuneGearRatiosButton.GetComponent<tk2dButton>().buttonDownSpriteId;
        tireCompoundButton.spriteId = tireCompoundButton.GetComponent<tk2dButton>().buttonUpSpriteId;
        valveTimingButton.spriteId = valveTimingButton.GetComponent<tk2dButton>().buttonUpSpriteId;
        
        ShowPopup(gearRatiosAnimationPopup);
        // Makes the next Update push the stored ratios into the sliders before reading any back.
        isSettingGearRatios = false;
        hasTuned = true;
    }
    
    private void resetGearRatios() {
        // The loop indexes these six defaults, so it relies on NUM_GEARS being at most six. A
        // change is marked only when a stored ratio differed from its default.
        float[] refGearRatios = new float[] {GameParameters.GEAR1_RATIO, GameParameters.GEAR2_RATIO, GameParameters.GEAR3_RATIO, GameParameters.GEAR4_RATIO, GameParameters.GEAR5_RATIO, GameParameters.GEAR6_RATIO};

        for(int i = 0; i < GameParameters.NUM_GEARS; ++i)
        {
            if(refGearRatios[i] != entry.CarStats.carTuning.gearRatios[i]) {
                hasChangedGearRatios = true;
            }
            entry.CarStats.carTuning.gearRatios[i] = refGearRatios[i];
        }
        // Lets the next Update move the sliders to the defaults instead of reading the old
        // positions back.
        isSettingGearRatios = false;
    }
    
    private void resetBoostPressure() {
        float defaultPressure = GameParameters.DefaultBoostPressure;
        entry.CarStats.carTuning.boostPressure = defaultPressure;
        currentSlider.Value = defaultPressure;
    }
    
    private void resetTireCompound() {
        float defaultCompound = GameParameters.DefaultTireCompound;
        entry.CarStats.carTuning.tireCompound = defaultCompound;
        currentSlider.Value = defaultCompound;
    }

    private void UpdateGearSlider(SliderStruct sliderStruct)
    {
        // Maps the slider to a reversed 0-to-6 readout: Value 1 shows 0, 0.5 shows 3, and 0.01
        // (the lowest Update stores) shows 5.94. The cap keeps any lower raw value at 5.94 too.
        float val = (sliderStruct.slider.Value - 1f) * -6f;
        if(val > 5.94f) {val = 5.94f;}
        sliderStruct.sliderText.text = floatToString(val);
        sliderStruct.sliderText.Commit();                
    }

    private void UpdateRegularSlider(SliderStruct sliderStruct)
    {
        // Same reversed scale as the gear readout but without the cap, so Value 0 shows 6.
        float val = (sliderStruct.slider.Value - 1f) * -6f;
        sliderStruct.sliderText.text = floatToString(val);
        sliderStruct.sliderText.Commit();
    }
    
    private void Update () {
        if(activePopup == gearRatiosAnimationPopup.gameObject) {
            for (int i = 0; i < GameParameters.NUM_GEARS; ++i)
            {
                if(isSettingGearRatios) {
                    // Ratios are held within 0.01 to 1, so a slider at 0 stores 0.01.
                    float curGearVal = Mathf.Clamp(gearSliders[i].Value, 0.01f, 1f);
                    if(curGearVal != entry.CarStats.carTuning.gearRatios[i]) {
                        hasChangedGearRatios = true;
                    }
                    entry.CarStats.carTuning.gearRatios[i] = curGearVal;
                    UpdateGearSlider(gearSliderStructs[i]);
                } else {
                    // On the first frame after opening or a reset, the sliders take the stored
                    // ratios.
                    gearSliders[i].Value = entry.CarStats.carTuning.gearRatios[i];
                }

            }
            if(!isSettingGearRatios) {
                isSettingGearRatios = true;
            }
        } else if(activePopup == valveAnimationPopup.gameObject) {
            // Copied every frame while this popup is active, so the tuning always matches the
            // slider.
            entry.CarStats.carTuning.boostPressure = tuneValvesSliderStruct.slider.Value;
            UpdateRegularSlider(tuneValvesSliderStruct);
        }  else if(activePopup == tireCompoundAnimationPopup.gameObject) {
            entry.CarStats.carTuning.tireCompound = tireCompoundSliderStruct.slider.Value;
            UpdateRegularSlider(tireCompoundSliderStruct);
        }
    }

    private void ClosePressed() {
        ShowPopup(mainAnimationPopup);
    }
    
    private void OnlineButtonPressed() {
        // When offline, a notice is shown. With a valid online ID, the online menu opens with this
        // scene to return to. Otherwise the login popup opens.
        if(!BRATEVELUnityHelper.Instance.NetworkManager.IsConnectedToTheInternet()) {
            BRATEVELUnityHelper.Instance.NetworkManager.PopupOfflineNotification();
        } else if(PlayerManager.ActiveProfile.HasValidXMGID) {
            ManagerFactory.Instance.SceneManager.LoadOnlineMenu(SceneEnum.ONLINE_MAIN_SCENE, SceneEnum.TUNE_SCENE);
        } else {
            ManagerFactory.Instance.PopupManager.CreateMenuPopup("UI/FacebookLoginPopup", ManagerFactory.Instance.PopupManager.gameObject); //FB login popup;
        }
    }

    private string floatToString(float val) {
        // Truncates toward zero to two decimals: 5.947 gives 594, then 5.94, and -0.019 gives
        // -0.01.
        int i1 = (int)(val * 100);
        float val2 = ((float)i1 / 100);

        if(isPercentageFactor) {
            return val2 + "%";
        } else {
            return "" + val2;
        }
    }
}
