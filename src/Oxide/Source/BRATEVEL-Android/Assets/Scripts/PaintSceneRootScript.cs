/*
 * Runs the car paint screen. On enable it loads the active car, shows a paint button for each car
 * part it finds, and hooks finger input and popup events; disable undoes all of these. Touching
 * the colour palette samples a texture pixel and tints either the chosen part or every part, marks
 * each painted part as selected and recomputes the cost. Buying or going back raises a popup whose
 * OK event charges credits, saves the car and makes the new colours the revert point; Cancel keeps
 * the paint unsaved, and undo restores the old colours. The partsEnum values are indexes into the
 * per-part arrays and, by name, the GameObjects that get tinted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Com.BRATEVEL.BRATEVELLib.Data;
using Com.BRATEVEL.UIFlow;

public class PaintSceneRootScript : BRATEVELRootBase
{

    public Transform carPositionTransform;
    public Transform colorPaletteTransform;
    public Transform colorPickerTransform;
    /// <summary>
    /// Indicator sprites indexed by partsEnum value; PaintCircle tints them to show each part's
    /// chosen colour.
    /// </summary>
    public tk2dSprite[] partPaintButtonList;
    public GameObject colourButtons;
    public tk2dTextMesh paintCostText;

    int touchAreaPadding = 50;
    private int purchaseCost;
    private int numPartsSelected;

    private string purchaseMessage;
	private string backButtonPurchaseMessage;
	private string backButtonCRMessage;

    private bool isNewColour;
    private bool shouldLoadGarage;

    private GameObject curCar;
    /// <summary>
    /// One flag per part, indexed by partsEnum and set when that part gets painted; it has
    /// partCount entries, so wholeCar has no slot.
    /// </summary>
    private bool[] selectedParts;
    private int partCount;
    private int prevPartIndex;
    /// <summary>
    /// Target of the next palette touch; wholeCar paints every part at once.
    /// </summary>
    private partsEnum curPart;

    /// <summary>
    /// Palette's on-screen area in pixels, set in Start; touches are accepted and mapped to texture
    /// pixels through it.
    /// </summary>
    private Rect paletteRect;

    private List<string> partsList = new List<string>();
    private Texture2D colorPaletteTexture;

    private RenderTexture newRenderTex;
    private Texture2D newTex;

    private Vector3 origColorPickerPos;

    private float aspectRatioRatio;
    private float aspectRatioTexX;
    private float aspectRatioTexY;

    private string[] bodyParts;
    /// <summary>
    /// Colour each part reverts to on undo; it is refreshed after a purchase.
    /// </summary>
    private Color[] partInitialColour;

    //Unity callbacks
    void Awake()
    {
    }
    void OnEnable()
    {
        RootOnEnable();

        numPartsSelected = 0;
        partsList.Clear();

		CarListEntry ce = PlayerManager.ActiveProfile.GetActiveCar();
		curCar = ManagerFactory.Instance.CarManager.LoadCar(ce);
		SetCarTransform();

        //create colour-adjuster sprites for default car parts

        colourButtons.SetActiveRecursively(false);

        CarPart[] childCarParts = this.curCar.GetComponentsInChildren<CarPart>();
        // The true argument includes inactive objects, which is needed because colourButtons was
        // just deactivated recursively.
        EmptyPaintScript[] childSprites = this.GetComponentsInChildren<EmptyPaintScript>(true);
        ArrayList spriteNames = new ArrayList();

        foreach (EmptyPaintScript sprite in childSprites)
        {
            spriteNames.Add(sprite.gameObject);
        }

        foreach (CarPart c in childCarParts)
        {
            // A paint button is matched by name: a part whose parent is named X pairs with the
            // button named paint_X.
            string objName = "paint_"
                + c.transform.parent.gameObject.name;

            foreach (GameObject go in spriteNames)
            {
                if (go.name == objName)
                {
                    // The interior button is matched but stays hidden.
                    if (!objName.Equals("paint_interior"))
                    {
                        go.SetActiveRecursively(true);
                    }
                    break;
                }
            }

            partsList.Add(c.name);
        }

        bodyParts = new string[partsList.Count];
        partsList.CopyTo(bodyParts);

        // Finger down and finger move go to the same handler, so both a tap and a drag sample the
        // palette.
        FingerGestures.OnFingerDown += FingerGestures_OnFingerMove;
        FingerGestures.OnFingerUp += FingerGestures_OnFingerUp;
        FingerGestures.OnFingerMove += FingerGestures_OnFingerMove;

        // Each visit starts with no selection, zero cost, whole-car mode and no unsaved colour.
        ResetCircles();
        curPart = partsEnum.wholeCar;
        ResetNewColour();

        // Cleared so that a popup answer returns to the garage only after the back button has set
        // it.
        shouldLoadGarage = false;
		BRATEVELEventManager.Instance.AddListener(PaintOKButtonPressed, "PaintOKButtonPressed");
		BRATEVELEventManager.Instance.AddListener(PaintCancelButtonPressed, "PaintCancelButtonPressed");
		BRATEVELEventManager.Instance.AddListener(BuyMoreCRButtonPressed, "PaintSceneBuyCR");
    }
    void OnDisable()
    {
        RootOnDisable();
		// The car loaded in OnEnable belongs to this scene, so it is destroyed here and unused
		// assets are released.
		if (this.curCar != null)
		{
			GameObject.Destroy(this.curCar);
			Resources.UnloadUnusedAssets();
		}

		// Removes the same handlers OnEnable added, so enabling again does not subscribe twice.
		FingerGestures.OnFingerDown -= FingerGestures_OnFingerMove;
		FingerGestures.OnFingerUp -= FingerGestures_OnFingerUp;
		FingerGestures.OnFingerMove -= FingerGestures_OnFingerMove;
		
		BRATEVELEventManager.Instance.DetachListener(PaintOKButtonPressed, "PaintOKButtonPressed");
		BRATEVELEventManager.Instance.DetachListener(PaintCancelButtonPressed, "PaintCancelButtonPressed");
		BRATEVELEventManager.Instance.DetachListener(BuyMoreCRButtonPressed, "PaintSceneBuyCR");
    }

    // Use this for initialization
    void Start()
    {
        RootStart();
        // wholeCar is left out by subtracting one, so it must stay the last member; with the eight
        // members shown, partCount is 7.
        partCount = Enum.GetValues(typeof(partsEnum)).Length - 1;

        selectedParts = new bool[partCount];

        colorPaletteTransform = GameObject.Find("Palet").transform;

        // (W * default height) / (H * default width) is 1 whenever the screen has the default
        // aspect ratio, whatever its size.
        aspectRatioRatio = ((float)Screen.width * GameParameters.DEFAULT_SCREEN_HEIGHT) / ((float)Screen.height * GameParameters.DEFAULT_SCREEN_WIDTH);

        // Per-axis scale from default to actual screen pixels; a screen twice the default width
        // gives aspectRatioTexX = 2.
        aspectRatioTexX = ((float)Screen.width) / GameParameters.DEFAULT_SCREEN_WIDTH;
        aspectRatioTexY = ((float)Screen.height) / GameParameters.DEFAULT_SCREEN_HEIGHT;


        Renderer r = colorPaletteTransform.GetComponent<Renderer>().renderer;
        colorPaletteTexture = (Texture2D)r.material.mainTexture;

        Vector3 palletScreenPos = Camera.main.WorldToScreenPoint(r.bounds.center);
        Vector3 palletScale = r.bounds.size / aspectRatioRatio;

        // The rect is centred on the renderer's projected centre, with the bounds size divided by
        // aspectRatioRatio and scaled per axis.
        paletteRect = new Rect(palletScreenPos.x - aspectRatioTexX * palletScale.x / 2, palletScreenPos.y - aspectRatioTexY * palletScale.y / 2, palletScale.x * aspectRatioTexX, palletScale.y * aspectRatioTexY);


        // New Color Picker Values
        origColorPickerPos = this.colorPickerTransform.position;

        touchAreaPadding *= (int)aspectRatioRatio;

		backButtonCRMessage = "You don't have enough CR to buy paint. Would you like to buy CR before going back to garage?";
		this.paintCostText.text = this.purchaseCost.ToString();
		this.paintCostText.Commit();
        
        // Start runs once, after the first OnEnable has loaded the car, so these are that car's
        // colours, the baseline for undo.
        partInitialColour = new Color[partCount];
        for (int i = 0; i < partCount; ++i)
        {
            this.SetInitialPartColour(i);
        }
    }

    /// <summary>
    /// Cost is PAINT_PART_COST per non-frame part plus PAINT_FRAME_COST once if the frame is
    /// selected; three parts and the frame give 3 * PAINT_PART_COST + PAINT_FRAME_COST. It also
    /// updates the cost label and both confirmation messages.
    /// </summary>
    private int CalculatePurchaseCost(bool isFrameSelected, int numParts)
    {
        // check if they've selected enough sections
        int totalCost = GameParameters.PAINT_PART_COST * numParts;
        if (isFrameSelected)
        {
            totalCost += GameParameters.PAINT_FRAME_COST;
        }
		string textToWrite = totalCost.ToString();
		this.paintCostText.text = textToWrite;
		this.paintCostText.Commit();
        this.purchaseMessage = "Do you want to puchase paint for " + textToWrite
			+ " CR?";
        this.backButtonPurchaseMessage = "Do you want to purchase paint for "
            + textToWrite + " CR before going back to garage?";

        return totalCost;
    }

    /// <summary>
    /// Waits until the frame has rendered, targets HelperCamera at a palette-sized render texture
    /// and reads that many pixels into newTex.
    /// </summary>
    IEnumerator CreateRenderTexture()
    {
        yield return new WaitForEndOfFrame();

        RenderTexture newRenderTex = new RenderTexture((int)paletteRect.width, (int)paletteRect.height, 32, RenderTextureFormat.ARGB32);
        Camera c = GameObject.Find("HelperCamera").GetComponent<Camera>();
        c.targetTexture = newRenderTex;

        newTex = new Texture2D(c.targetTexture.width, c.targetTexture.height, TextureFormat.ARGB32, false);
        newTex.ReadPixels(new Rect(0, 0, c.targetTexture.width, c.targetTexture.height), 0, 0);
        newTex.Apply();
    }

    /// <summary>
    /// Tints the first child sprite of the object named after the part; returns false if either is
    /// missing, so callers mark only parts that were really painted.
    /// </summary>
    private bool PaintPart(Color col, partsEnum part)
    {

        GameObject gameObject = GameObject.Find(part.ToString());

        if (gameObject == null)
        {
            return false;
        }

        tk2dSprite sprite = gameObject.GetComponentInChildren<tk2dSprite>();

        if (sprite == null)
        {
            return false;
        }

        sprite.color = col;
        return true;
    }

    /// <summary>
    /// Falls back to opaque white when the part object or its sprite is missing.
    /// </summary>
    private void SetInitialPartColour(int part)
    {
        GameObject go = GameObject.Find(((partsEnum)part).ToString());
        if (go != null)
        {
            tk2dSprite spr = go.GetComponentInChildren<tk2dSprite>();
            if (spr != null)
            {
                this.partInitialColour[part] = spr.color;
            }
            else
            {
                this.partInitialColour[part] = new Color(1f, 1f, 1f, 1f);
            }
        }
        else
        {
            this.partInitialColour[part] = new Color(1f, 1f, 1f, 1f);
        }
    }

    private void ResetCarColor()
    {

        for (int i = 0; i < partCount; i++)
        {

            this.PaintPart(partInitialColour[i], (partsEnum)i);
        }
    }

    /// <summary>
    /// Hides every indicator tint with transparent white, clears the selection and zeroes the cost
    /// and its label.
    /// </summary>
    private void ResetCircles()
    {

        for (int i = 0; i < partCount; i++)
        {

            PaintCircle(i, new Color(1.0f, 1.0f, 1.0f, 0.0f));
            selectedParts[i] = false;
        }
        purchaseCost = 0;
        this.paintCostText.text = "0";
		this.paintCostText.Commit();
    }

    protected void SetCarTransform()
    {
        curCar.transform.parent = this.gameObject.transform;
        // x is pinned to 0; y, z and scale come from the anchor transform.
        curCar.transform.position = new Vector3(0.0f, carPositionTransform.position.y, carPositionTransform.position.z);
        curCar.transform.localScale = carPositionTransform.localScale;
    }

    private void FingerGestures_OnFingerMove(int fingerIndex, Vector2 fingerPos)
    {
        Vector3 fingerPosV3 = (Vector3)fingerPos;
        bool outsideOfPalette = false;


        // A touch on or beyond any edge is clamped and flagged, then ignored below, so only
        // strictly interior touches paint.
        if (fingerPosV3.x <= this.paletteRect.xMin)
        {
            outsideOfPalette = true;
            fingerPosV3.x = this.paletteRect.xMin;
        }
        if (fingerPosV3.x >= this.paletteRect.xMax)
        {
            outsideOfPalette = true;
            fingerPosV3.x = this.paletteRect.xMax;
        }

        if (fingerPosV3.y <= this.paletteRect.yMin)
        {
            outsideOfPalette = true;
            fingerPosV3.y = this.paletteRect.yMin;
        }
        if (fingerPosV3.y >= this.paletteRect.yMax)
        {
            outsideOfPalette = true;
            fingerPosV3.y = this.paletteRect.yMax;
        }

        if (outsideOfPalette)
        {
            return;
        }

        Vector3 worldPos = Camera.main.ScreenToWorldPoint(fingerPosV3);
        origColorPickerPos.x = worldPos.x;
        origColorPickerPos.y = worldPos.y;
        this.colorPickerTransform.position = origColorPickerPos;

        // The offset into the rect divided by the per-axis scale gives the texture pixel; a touch
        // 100 px right of the rect with aspectRatioTexX = 2 samples x = 50.
        int x = (int)((fingerPos.x - paletteRect.xMin) / aspectRatioTexX);
        int y = (int)((fingerPos.y - paletteRect.yMin) / aspectRatioTexY);

        Color pixelColor = this.colorPaletteTexture.GetPixel(x, y);

        // In whole-car mode, only parts that PaintPart found are selected and get their circle
        // tinted.
        if (this.curPart == partsEnum.wholeCar)
        {

            for (int i = partCount, j = 0; j < i; j++)
            {

                bool paintedPart = PaintPart(pixelColor, (partsEnum)j);

                if (paintedPart)
                {
                    this.selectedParts[j] = true;
                    this.PaintCircle(j, pixelColor);
                }
            }
        }
        else
        {
            // For a single part, the circle is tinted even if the part object is missing.
            PaintCircle((int)this.curPart, pixelColor);
            bool paintedPart = this.PaintPart(pixelColor, this.curPart);
            if (paintedPart)
            {
                this.selectedParts[(int)this.curPart] = true;
            }
        }

        // Recounted from scratch each touch, leaving out the frame, which is priced separately.
        this.numPartsSelected = 0;

        for (int i = 0; i < this.selectedParts.Length; ++i)
        {
            if (this.selectedParts[i] && i != (int)partsEnum.frame)
            {
                ++this.numPartsSelected;
            }
        }

        bool isFrameSelected = this.selectedParts[(int)partsEnum.frame];
        this.purchaseCost = this.CalculatePurchaseCost(isFrameSelected,
                    this.numPartsSelected);

        // Marks the paint as unsaved so back and purchase ask for confirmation.
        this.isNewColour = true;
    }

    private void FingerGestures_OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
    }

    private void FingerGestures_OnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
    }

    /// <summary>
    /// These handlers only pick the target of the next touch; parts painted earlier stay selected.
    /// </summary>
    private void CallPaintWholeCar()
    {

        curPart = partsEnum.wholeCar;
    }

    private void WingButtonPressed()
    {

        curPart = partsEnum.wing;
    }

    private void BkitButtonPressed()
    {

        curPart = partsEnum.bkit;
    }

    private void FrameButtonPressed()
    {

        curPart = partsEnum.frame;
    }

    private void SkitButtonPressed()
    {

        curPart = partsEnum.skit;
    }

    private void FkitButtonPressed()
    {

        curPart = partsEnum.fkit;
    }

    private void WindowButtonPressed()
    {

        curPart = partsEnum.window;
    }

    private void HoodButtonPressed()
    {

        curPart = partsEnum.hood;
    }


    private void PaintCircle(int index, Color color)
    {

        // Only active buttons, that is parts this car has, get tinted.
        if (this.partPaintButtonList[index].gameObject.active)
        {

            this.partPaintButtonList[index].color = color;
        }

    }

    private void UndoPaintButtonPressed()
    {

        // Restores the baseline colours, drops the unsaved flag, then clears selection and cost.
        ResetCarColor();
        ResetNewColour();
        ResetCircles();
    }

    public override void BackButtonPressed()
    {
        // Set first so that whichever popup answer follows goes on to the garage.
        this.shouldLoadGarage = true;

        if (this.isNewColour)
        {
            // With enough credits, Yes buys and leaves; without them, Yes opens the CR store.
            if (PlayerManager.ActiveProfile.GameCredits >= purchaseCost)
            {
                ManagerFactory.Instance.PopupManager.CreateGenericPopup("Purchase Paint", this.backButtonPurchaseMessage, "Yes", "No", "PaintOKButtonPressed","PaintCancelButtonPressed");
            }
            else
            {
				ManagerFactory.Instance.PopupManager.CreateGenericPopup("Purchase Paint", this.backButtonCRMessage, "Yes", "No", 
					"PaintSceneBuyCR",
                    "PaintCancelButtonPressed");
            }
        }
        else
        {
            LoadGarageScene();
        }
    }

    private void LoadGarageScene()
    {
		ManagerFactory.Instance.SceneManager.LoadGarageScene();
        GameObject.Destroy(this.gameObject);
        Resources.UnloadUnusedAssets();
    }

    private void PurchaseButtonPressed()
    {
		// Cleared so the popup answers keep the player on this screen.
		this.shouldLoadGarage = false;
		
		if(this.isNewColour){
			if(PlayerManager.ActiveProfile.GameCredits >= purchaseCost)
			{
				ManagerFactory.Instance.PopupManager.CreateGenericPopup("Purchase Paint" , purchaseMessage, "PaintOKButtonPressed", "PaintCancelButtonPressed");
			}
			else
			{
                ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreCR("Paint", "PaintSceneBuyCR");
			}
		}
		
		if(shouldLoadGarage)
		{
			LoadGarageScene();
		}

    }

	/// <summary>
	/// Charges purchaseCost in regular credits, clears the unsaved flag, stores the serialised car
	/// as the active car's data, and saves the profile locally and to the server.
	/// </summary>
	bool PaintOKButtonPressed(System.Object obj)
	{
			PlayerManager.ActiveProfile.RemoveCredits(purchaseCost, Com.BRATEVEL.BRATEVELLib.Networking.BRATEVELOnlineGameProfile.eCurrencyType.Regular);
			BRATEVELEventManager.Instance.QueueEvent("updateTopBarInfo");
			this.ResetNewColour();
			PlayerManager.ActiveProfile.PaintedCar();
			JSONObject carJSON = this.curCar.GetComponent<CarSprite>().Serialize();
			PlayerManager.ActiveProfile.ReplaceActiveCarDataAndSyncToServer(carJSON.ToString());
			PlayerManager.Save();
			BRATEVELUnityHelper.Instance.NetworkManager.SaveProfileToServer(true);

			//Analytics event tracking
			int numPartsPainted = numPartsSelected;
			if(selectedParts[(int)partsEnum.frame])
				++numPartsPainted;
			
			string[] partsList = new string[numPartsPainted];
			int partsIndex = 0;
			for(int i = 0; i < selectedParts.Length; ++i)
			{
				if(selectedParts[i])
				{
					this.SetInitialPartColour(i); //in case they just painted those parts, we need to update the initial colors for revert
					partsList[partsIndex] = ((partsEnum)i).ToString();
					++partsIndex;
				}
			}

			ManagerFactory.Instance.AnalyticsManager.Paint(partsList);

			// Must come after the loop, because it clears selectedParts.
			ResetCircles();

			if(shouldLoadGarage)
			{
				LoadGarageScene();
			}
		return false;
	}

	bool PaintCancelButtonPressed(System.Object obj)
    {
        // Keeps the paint unsaved; leaves only if the back button raised the popup.
        if (this.shouldLoadGarage)
        {
            this.LoadGarageScene();
        }
        return false;
    }

	bool BuyMoreCRButtonPressed(System.Object obj)
	{
		ManagerFactory.Instance.SceneManager.LoadStoreScene(this.gameObject, StoreScrollListTag.CR);
		return false;
	}

    private void ResetNewColour()
    {
        this.isNewColour = false;
    }

    private void OnlineButtonPressed()
    {

        // Offline shows a notice; a profile with a valid ID opens the online menu, returning to
        // this scene; otherwise a login popup appears.
        if (!BRATEVELUnityHelper.Instance.NetworkManager.IsConnectedToTheInternet())
        {
            BRATEVELUnityHelper.Instance.NetworkManager.PopupOfflineNotification();
        }
        else if (PlayerManager.ActiveProfile.HasValidXMGID)
        {
            ManagerFactory.Instance.SceneManager.LoadOnlineMenu(SceneEnum.ONLINE_MAIN_SCENE, SceneEnum.PAINT_SCENE);
        }
        else
        {
			ManagerFactory.Instance.PopupManager.CreateMenuPopup("UI/FacebookLoginPopup", ManagerFactory.Instance.PopupManager.gameObject);
        }
    }

    /// <summary>
    /// Values index the per-part arrays and names match scene objects, so the order matters and
    /// wholeCar must stay last.
    /// </summary>
    enum partsEnum
    {
        bkit,
        fkit,
        frame,
        hood,
        skit,
        wing,
        window,
        wholeCar
    }

}
