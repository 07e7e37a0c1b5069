/*
 * Runs the career-mode opponent grid: Awake decrypts a CSV text asset into static rows (row 0 is
 * the header) and a map from header label to column, and Start builds one button per opponent on
 * carousel pages of ten and then deactivates the object. Every later OnEnable restyles each button
 * as locked, unlocked or defeated by comparing its 1-based index with the profile's progress
 * number. Pressing a button fills the info popup with the painted opponent car, stats, saying and
 * reward; the race button moves that car into the versus popup, and starting a race stores the
 * opponent index in RaceStatsManager for OnEnable to read back. The static indexToLoad lets
 * another scene reopen this screen straight onto one opponent's popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class CareerModeScript : BRATEVELRootBase
{
	#region inspector fields
	public TextAsset opponentTextFile;
	public GameObject opponentInfoPopup;
	public GameObject raceVsOpponentPopup;
	public GameObject carouselObject;
	public GameObject leftScrollingGridArrow;
	public GameObject rightScrollingGridArrow;
	public GameObject leftScrollingPopupArrow;
	public GameObject rightScrollingPopupArrow;
	public GameObject challengeButtonObj;
	public CarouselContainer carouselContainer;
	public CarouselContainer scrollListChallengeContainer;
	public Transform opponentInfoCarTransform;
	public Transform raceVsOpponentPopupOpponentTransform;
	public Transform raceVsOpponentPopupPlayerTransform;
	public StatsBarScript playerStatsBar;
	public StatsBarScript opponentStatsBar;
	public tk2dSprite iconSprite;
	public tk2dSprite iconBGSprite;
	public tk2dTextMesh crReward;
	public tk2dTextMesh opponentCarNameText;
	public SpriteText opponentSayingText;
	public tk2dTextMesh opponentNameText;
	public tk2dSprite opponentPopupFaceIcon;
	public tk2dSprite opponentPopupEyesIcon;
	public GameObject opponentPopupNewTabIcon;
	public tk2dTextMesh levelInGridText;
	#endregion
	
	#region private fields
	/// <summary>
	/// Sprite name prefixes: a boss face gets its page number (index / 10) appended, and a defeated
	/// opponent also gets "_L".
	/// </summary>
	static string minionsIconName = "minion";
	static string bossIconName = "Face_";
	
	/// <summary>
	/// Filled in Start from every tk2dButtonWithIndex child; NextRacerButtonPressed and OnEnable
	/// read it by position.
	/// </summary>
	tk2dButtonWithIndex[] opponentButtonArray;
	
	GameObject curPlayerCar;
	GameObject opponentCar;
	
	/// <summary>
	/// Static, so the parsed rows and the label map outlive this object; rows are read by button
	/// index, which starts at 1 because row 0 is the header.
	/// </summary>
	static string[] opponentDataStringArray = null;
	static Dictionary<string, int> labelDict = null;
	
	//the static index is used by the RacerLineupScript. The RacerLineupScript needs to get back to the CareerMode by figure out what level the current opponent
	//is. This index will let it load the correct level.
	static int indexToLoad = -1;
	
	/// <summary>
	/// Number of CSV rows minus the header row, set in Start.
	/// </summary>
	int opponentCount = 0;
	/// <summary>
	/// Zero-based carousel page; the arrow handlers and scrollToNextWorld move it.
	/// </summary>
	int curScrollPage = 0;
	int lockedIconId = 0;
	int unlockedIconId = 0;
	int completedIconId = 0;
	
	string iconPrefabName = "UI/racer 1";
	/// <summary>
	/// Ten buttons per page laid out five to a row, so each page is two rows.
	/// </summary>
	int carouselIconCount = 10;
	int itemsInARow = 5;
	
	/// <summary>
	/// 1-based index of the opponent shown in the popup; it doubles as the CSV row and is stored
	/// for the race.
	/// </summary>
	int currentOpponentIndex = 0;
	Color opponentCarColor;
	Vector3 carScale = new Vector3(0.6f, 0.6f, 1f);
	
	string lockedIconName = "parts-1.3_0000_Vector-Smart-Object";
	string unlockedIconName = "parts-1.3_0001_Vector-Smart-Object";
	string completedIconName = "parts-1.3_0002_Vector-Smart-Object";
	string opponentLockedName = "racer outline";
	
	//minion eyes icons are appended with this string
	string minionEyesIconAppend = " eyes";
	
	/// <summary>
	/// Same index as currentOpponentIndex; enableNewTab reads the tries array at currentIndex - 1.
	/// </summary>
	int currentIndex;
	
	/// <summary>
	/// Set only in Start, so OnEnable restyles buttons only once they exist.
	/// </summary>
	bool isInit = false;
	/// <summary>
	/// True for the first enable, which happens while the scene is preloaded, before Start.
	/// </summary>
	bool isPreloading = true;
	#endregion
	
	/// <summary>
	/// Stores the index before loading the scene; the next non-preload OnEnable presses the button
	/// with that index, and OnDisable resets it to -1.
	/// </summary>
	public static void LoadCareerOpponent(SceneEnum previousScene, int index)
	{
		indexToLoad = index;
		ManagerFactory.Instance.SceneManager.LoadCareerModeScene(previousScene);
	}
	
	/// <summary>
	/// Decrypts the text, splits it into rows on '\n' and maps each header label to its column; a
	/// repeated header label makes Dictionary.Add throw.
	/// </summary>
	static void InitLabelDict(string encryptedText)
	{
		string plainTxt = BRATEVELSaveLoadUtils.Decrypt(encryptedText);
		opponentDataStringArray = plainTxt.Split('\n');
		string headerCSVRow = opponentDataStringArray[0];
		char[] delimit = {
			','
		};
		string[] headerLabels = headerCSVRow.Split(delimit);
		
		labelDict = new Dictionary<string, int>();
		
		for(int i = 0; i < headerLabels.Length; ++i)
		{
			labelDict.Add(headerLabels[i], i);
		}
	}
	
	//this works only because the string query is hardcoded
	public static string GetCareerModeOpponentInfo(int index, string query)
	{
		// The index is the CSV row, so opponent 1 is row 1; the static data must already be built
		// by Awake, and an unknown query throws KeyNotFoundException.
		string opponentCSVLine = opponentDataStringArray[index];
		char[] delimit = { ',' };
		string[] opponentInfo = opponentCSVLine.Split(delimit);
		return opponentInfo[labelDict[query]];
	}
	
	/// <summary>
	/// Picks the face sprite name for an opponent index. Example: progress 25, index 20 is a
	/// completed boss and gives "Face_2_L"; index 23 with progress 23 is an uncompleted minion and
	/// gives "minion".
	/// </summary>
	public static string GetSpriteNameByIndex(int index)
	{
		int levelInCareerMode = PlayerManager.ActiveProfile.CareerModeOpponentProgressNumber;
		
		bool isBoss = (index % 10 == 0);
		bool isCompleted = (index < levelInCareerMode);
		string indexString =  (index / 10).ToString();
		
		if(isBoss){
			if(isCompleted){
				return bossIconName + indexString + "_L";
			}else{
				return bossIconName + indexString;
			}
		}else{
			if(isCompleted){
				return minionsIconName + "_L";
			}
		}
		return minionsIconName;
	}
	
	/// <summary>
	/// Registers this object as a preloaded scene, caches the three status sprite ids and builds
	/// the static opponent data before any enable or Start.
	/// </summary>
	void Awake()
	{
		Debug.Log("preload career mode");
		ManagerFactory.Instance.SceneManager.AddPreloadedScene(gameObject);

		lockedIconId = iconSprite.GetSpriteIdByName(lockedIconName);
		unlockedIconId = iconSprite.GetSpriteIdByName(unlockedIconName);
		completedIconId = iconSprite.GetSpriteIdByName(completedIconName);
		
		InitLabelDict(opponentTextFile.text);
	}
	
	
	
	void OnEnable()
	{
		RootOnEnable();
		
		// The preload enable only clears the flag and returns, so an indexToLoad set at that
		// moment is not acted on.
		if (isPreloading)
		{
			Debug.Log("disable career mode preload");
			isPreloading = false;
			return;
		}
		
		if (isInit)
		{
			int progressNumber = PlayerManager.ActiveProfile.CareerModeOpponentProgressNumber;
			
			// Restyles every button from the current progress number, e.g. after coming back from
			// a race.
			tk2dButtonWithIndex[] carouselItems = carouselObject.GetComponentsInChildren<tk2dButtonWithIndex>();
			foreach (tk2dButtonWithIndex item in carouselItems)
			{
				Transform iconTransform = item.transform.FindChild("base").FindChild("icon");
				tk2dSprite iconBgSprite = iconTransform.GetComponent<tk2dSprite>();
				tk2dTextMesh itemText = iconTransform.FindChild("TextMesh").GetComponent<tk2dTextMesh>();
				
				GameObject newTab = item.transform.FindChild("Face Background").FindChild("New Tab").gameObject;

				//When the player figures that they have beat this opponent, or the app has been initialized (i.e. the user beats X opponent and opens Y opponent, Y's prorgress
				//will be set to >0), we don't have to put it on the 'New' tab.
				if(PlayerManager.ActiveProfile.CareerModeNumberOfTriesArray[item.index-1] > 0)
				{
					newTab.SetActiveRecursively(false);
				}
				
				tk2dSprite opponentSprite = item.transform.FindChild("Face Background").FindChild("Face").GetComponent<tk2dSprite>();
				
				bool isBoss = ((item.index % 10) == 0);
				string indexString =  (item.index / 10).ToString();
				tk2dSprite eyesSprite = item.transform.FindChild("Face Background").FindChild("Eyes").GetComponent<tk2dSprite>();
				
				// Example with progress 12: buttons 13 and up are locked, 12 is unlocked, 1 to 11
				// are defeated.
				if (item.index > progressNumber)
				{
					item.ButtonDisabled = true;
					iconBgSprite.spriteId = lockedIconId;
					itemText.text = "Locked";
					Vector3 itemScale = itemText.scale;
					// Only the x scale of the text is changed, to 100, for the "Locked" caption.
					itemText.scale = new Vector3(100.0f, itemScale.y, itemScale.z);
					SetOpponentIconSpriteId(opponentSprite, opponentSprite.GetSpriteIdByName(opponentLockedName));
					
					newTab.SetActiveRecursively(false);

					eyesSprite.renderer.enabled = false;
				}
				else if (item.index == progressNumber)
				{
					item.ButtonDisabled = false;
					iconBgSprite.spriteId = unlockedIconId;
					itemText.text = "Unlocked";
					SetOpponentIcon(opponentSprite, isBoss, false,indexString,eyesSprite);
				}
				else 
				{
					item.ButtonDisabled = false;
					iconBgSprite.spriteId = completedIconId;
					itemText.text = "Defeated";
					SetOpponentIcon(opponentSprite, isBoss, true,indexString,eyesSprite);
				}
				
				itemText.Commit();
				
				
				
				
				// Minion faces are tinted with the row's R, G, B columns, given as 0 to 255 and
				// divided into Unity's 0 to 1 range; bosses and locked buttons are not tinted
				// here.
				if (!item.buttonDisabled && !isBoss)
				{
					
					
					string opponentCSVLine = opponentDataStringArray[item.index];
					char[] delimit = { ',' };
					string[] opponentInfo = opponentCSVLine.Split(delimit);
					opponentSprite.color = new Color(float.Parse(opponentInfo[labelDict["R"]]) / 255.0f, float.Parse(opponentInfo[labelDict["G"]]) / 255.0f, float.Parse(opponentInfo[labelDict["B"]]) / 255.0f);
				}
			}
			
			//We only come back here from winning/loosing the race. If we beat this guy, we're gonna advance to the next grid.
			object obj = ManagerFactory.Instance.RaceStatsManager.GetParameter("currentOpponentIndex");
			// The value is put there by RaceButtonRacerVsOpponentPressed just before a race
			// starts.
			if(obj != null){
				int i = (int)obj;
				// Scrolls on only after a race against a boss (a nonzero multiple of 10), and only
				// when the button at position i is enabled; in creation order that button holds
				// index i + 1, the opponent after the boss.
				if(i % 10 == 0 && i != 0)
				{
					if(i < opponentButtonArray.Length)
					{
						if(!opponentButtonArray[i].buttonDisabled)
						{
							StartCoroutine(scrollToNextWorld());
						}
					}
				}
				// Cleared so the same race result does not trigger a scroll on a later enable.
				ManagerFactory.Instance.RaceStatsManager.ClearParameter("currentOpponentIndex");
			}
			
			// Puts the screen back to the bare grid and destroys any cars left from the popups.
			opponentInfoPopup.SetActiveRecursively(false);
			raceVsOpponentPopup.SetActiveRecursively(false);
			if(opponentCar != null)
				Destroy(opponentCar);
			if(curPlayerCar != null)
				Destroy(curPlayerCar);
			EnableScrollingArrows();
			challengeButtonObj.SetActiveRecursively(false);
		}
		
		// Opens the requested opponent's popup right away, as if its button had been tapped.
		if (indexToLoad >= 0)
		{
			foreach (tk2dButtonWithIndex item in gameObject.GetComponentsInChildren<tk2dButtonWithIndex>())
			{
				if (item.index == indexToLoad)
				{
					IconButtonPressed(item);
					break;
				}
			}
		}
	}
	
	// Use this for initialization
	void Start()
	{
		// Setting isInit here lets the next OnEnable restyle the buttons created below.
		isInit = true;
		
		RootStart();

		opponentCount = opponentDataStringArray.Length - 1;
		
		// One page per full group of ten opponents by integer division, e.g. 60 opponents give 6
		// pages.
		for (int i=0; i < (opponentCount / carouselIconCount); i++)
		{
			GameObject carouselItemGO = new GameObject("CarouselItem" + i);
			carouselItemGO.AddComponent<CarouselItem>();
			carouselContainer.AddItem(carouselItemGO);
		}
		// Grid cell size is the world-space size of the background sprite.
		float width = iconBGSprite.renderer.bounds.size.x;
		float height = iconBGSprite.renderer.bounds.size.y;
		
		Vector3 pos = new Vector3(0,0,0);
		
		int width_ind = 0;
		int height_ind = 0;
		
		for (int i=0; i < opponentCount; i++)
		{
			//instantiate and declare variables
			GameObject raceButtonGO = (GameObject)Object.Instantiate(Resources.Load(iconPrefabName));
			raceButtonGO.transform.parent = carouselContainer.GetItem(i / carouselIconCount).transform;
			raceButtonGO.transform.localPosition = pos;
			
			//do this so that when the activate icon button is tapped, it handles it properly.
			tk2dButtonWithIndex buttonWithIndex = raceButtonGO.GetComponentInChildren<tk2dButtonWithIndex>();
			buttonWithIndex.targetObject = gameObject;
			// Indices start at 1 so they match CSV rows, with row 0 being the header.
			buttonWithIndex.index = i+1;
			
			// Example i = 17: slot 7 on its page, column 7 % 5 = 2, row 7 / 5 = 1, so offset (2 *
			// width, -height).
			width_ind = (i % carouselIconCount) % itemsInARow;
			height_ind = (i % carouselIconCount) / itemsInARow;
			raceButtonGO.transform.localPosition += new Vector3(width * width_ind,-height * height_ind,0);
		}
		
		opponentButtonArray = GetComponentsInChildren<tk2dButtonWithIndex>();
		
		//Figure out what page is correct.
		curScrollPage = (PlayerManager.ActiveProfile.CareerModeOpponentProgressNumber - 1) / 10;
		//this is a catch to prevent a user from being on level 60 when there are only 59 careee mode levels.
		if(curScrollPage > (opponentCount / carouselIconCount) - 1) 
		{
			curScrollPage = (opponentCount / carouselIconCount) - 1;
		}
		carouselContainer.ScrollToItem(curScrollPage, 0);
		
		// Deactivating here fires OnDisable; the screen waits inactive until it is shown again.
		gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Bosses hide the eyes overlay; minions show an eyes sprite named with the " eyes" suffix.
	/// Both sprite ids are looked up in the face sprite's collection.
	/// </summary>
	void SetOpponentIcon(tk2dSprite opponentSprite, bool isBoss, bool isDefeated, string indString, tk2dSprite foregroundSprite)
	{
		if(isBoss)
		{
			if(isDefeated){
				SetOpponentIconSpriteId(opponentSprite, opponentSprite.GetSpriteIdByName(bossIconName+indString+"_L"));
				foregroundSprite.renderer.enabled = false;
				
			}else{
				SetOpponentIconSpriteId(opponentSprite, opponentSprite.GetSpriteIdByName(bossIconName+indString));
				foregroundSprite.renderer.enabled = false;
			}
		}else{
			if(isDefeated){
				SetOpponentIconSpriteId(opponentSprite, opponentSprite.GetSpriteIdByName(minionsIconName+"_L"));
				SetOpponentIconSpriteId(foregroundSprite, opponentSprite.GetSpriteIdByName(minionsIconName+"_L"+minionEyesIconAppend));
				foregroundSprite.renderer.enabled = true;
			}else{
				SetOpponentIconSpriteId(opponentSprite, opponentSprite.GetSpriteIdByName(minionsIconName));
				SetOpponentIconSpriteId(foregroundSprite, opponentSprite.GetSpriteIdByName(minionsIconName+minionEyesIconAppend));
				foregroundSprite.renderer.enabled = true;
			}
		}
	}
	
	void SetOpponentIconSpriteId(tk2dSprite oppSprite, int spId)
	{
		oppSprite.spriteId = spId;
	}
	
	/// <summary>
	/// Destroy the player car
	/// </summary>
	void OnDisable()
	{
		// Resetting indexToLoad stops a later enable from reopening the same opponent.
		if (curPlayerCar != null) {
			Destroy(curPlayerCar);	
		}
		
		indexToLoad = -1;
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Shows and enables both grid arrows, then hides the left one on page 0 or else the right one
	/// on the last page, and refreshes the level caption.
	/// </summary>
	void EnableScrollingArrows()
	{
		tk2dSprite leftScrollingArrowSprite = leftScrollingGridArrow.transform.FindChild("icon").GetComponent<tk2dSprite>();
		tk2dSprite rightScrollingArrowSprite = rightScrollingGridArrow.transform.FindChild("icon").GetComponent<tk2dSprite>();
		
		leftScrollingArrowSprite.gameObject.active = true;
		tk2dButton leftScrollingArrowButton = leftScrollingGridArrow.GetComponent<tk2dButton>();
		leftScrollingArrowButton.buttonDisabled = false;
		
		rightScrollingArrowSprite.gameObject.active = true;
		tk2dButton rightScrollingArrowButton = rightScrollingGridArrow.GetComponent<tk2dButton>();
		rightScrollingArrowButton.buttonDisabled = false;
		
		if (curScrollPage == 0)
		{
			leftScrollingArrowSprite.gameObject.active = false;
			leftScrollingArrowButton.buttonDisabled = true;
		}
		else if (curScrollPage == carouselContainer.Count - 1)
		{
			rightScrollingArrowSprite.gameObject.active = false;
			rightScrollingArrowButton.buttonDisabled = true;
		}
		
		updateLevelText();
	}
	
	public override void BackButtonPressed()
    {
        // The info popup is closed only when the screen was opened normally; otherwise back goes
        // to the versus popup's back step or leaves for the race wall.
        if (opponentInfoPopup.active && indexToLoad < 0)
        {
           CloseButtonOpponentInfoPressed();
        }
        else if (raceVsOpponentPopup.active)
        {
             BackButtonRacerVsOpponentPressed();
        }
        else
        {
            Com.BRATEVEL.UIFlow.NextButtonUIFlowEnum nodeEnum = ManagerFactory.Instance.NextButtonUIFlowManager.CurrentNodeEnum;
            ManagerFactory.Instance.NextButtonUIFlowManager.LoadRaceWallFromNode(nodeEnum);
        }
    }
	
	void NextRacerButtonPressed()
	{
		// The progress number is the 1-based index of the next unbeaten opponent, so its button
		// sits at position progress - 1; nothing happens when progress is past the last button.
		int nextUnbeatenOpponentIndex = PlayerManager.ActiveProfile.CareerModeOpponentProgressNumber;
		
		if(nextUnbeatenOpponentIndex <= opponentButtonArray.Length) {
			IconButtonPressed(opponentButtonArray[nextUnbeatenOpponentIndex - 1]);
		} 
	}
	
	/// <summary>
	/// Fills the info popup for the tapped button; the sender must be a tk2dButtonWithIndex. Face
	/// and eyes sprite ids are copied from the button so the popup matches the grid.
	/// </summary>
	void IconButtonPressed(object sender)
	{
		DRWProfile profile = PlayerManager.ActiveProfile;
		
		int index = ((tk2dButtonWithIndex)sender).index;
		
		currentIndex = index;
		
		int faceSpriteId = ((tk2dButtonWithIndex)sender).transform.FindChild("Face Background").FindChild("Face").GetComponent<tk2dSprite>().spriteId;
		int eyesSpriteId = ((tk2dButtonWithIndex)sender).transform.FindChild("Face Background").FindChild("Eyes").GetComponent<tk2dSprite>().spriteId;
		
		//since bosses are per 10, we can just check if the index % 10 == 0
		bool isBoss = (index % 10 == 0);
		
		//get the opponent text from the Text Asset
		
		
		string opponentCSVLine = opponentDataStringArray[index];
		char[] delimit = { ',' };
		string[] opponentInfo = opponentCSVLine.Split(delimit);
		
		string carName = opponentInfo[labelDict["Car Name"]];
		
		currentOpponentIndex = index;
		
		//load and paint the car
		opponentCar = ManagerFactory.Instance.CarManager.LoadCarByFakeName(carName);
		// The car is loaded by the CSV car name and parented under the info popup, using the world
		// position of opponentInfoCarTransform as its local position.
		opponentCar.transform.parent = opponentInfoPopup.transform;
		opponentCar.transform.localPosition = opponentInfoCarTransform.position;
		opponentCar.transform.localScale = carScale;
		Color curColor = new Color(float.Parse(opponentInfo[labelDict["R"]]) / 255.0f, float.Parse(opponentInfo[labelDict["G"]]) / 255.0f, float.Parse(opponentInfo[labelDict["B"]]) / 255.0f);
		ManagerFactory.Instance.CarManager.PaintCar(opponentCar, curColor);
		CarData carData = opponentCar.GetComponentInChildren<CarData>();
		
		//This fixes the potential problem when carData.FakeName doesn't equal carName, that would break unlocking determination. This should always be right.
		carData.FakeName = carName;
		
		CarStats carStats = carData.CarStats;
		
		// Stats are parsed with the invariant culture, so the CSV's decimal points read the same
		// on any device locale; they replace the loaded car's own values.
		carStats.hp = float.Parse(opponentInfo[labelDict["HP"]], CultureInfo.InvariantCulture);
		carStats.tq = float.Parse(opponentInfo[labelDict["TQ"]], CultureInfo.InvariantCulture);
		carStats.wt = float.Parse(opponentInfo[labelDict["WT"]], CultureInfo.InvariantCulture);
		carStats.accelCoefficient = float.Parse(opponentInfo[labelDict["AC"]], CultureInfo.InvariantCulture);
		
		opponentInfoPopup.SetActiveRecursively(true);
		
		// Must follow the popup's recursive activation, which also turns the New tab back on.
		enableNewTab();

        opponentCarNameText.text = carData.FakeName;
        opponentCarNameText.Commit();
		
		string opponentSaying = string.Empty;
		
		// An opponent below the progress number is beaten, so it shows its "Win Saying" column
		// instead of "Saying".
		bool isBeat = currentOpponentIndex < PlayerManager.ActiveProfile.CareerModeOpponentProgressNumber;
		
		if(isBeat){
			opponentSaying = opponentInfo[labelDict["Win Saying"]];
		}else{
			opponentSaying = opponentInfo[labelDict["Saying"]];
		}
		
		opponentPopupFaceIcon.spriteId = faceSpriteId;

		opponentPopupEyesIcon.spriteId = eyesSpriteId;
		
		if(!isBoss)
		{	
			opponentPopupEyesIcon.renderer.enabled = true;
			
			opponentPopupFaceIcon.color = new Color(float.Parse(opponentInfo[labelDict["R"]]) / 255.0f, float.Parse(opponentInfo[labelDict["G"]]) / 255.0f, float.Parse(opponentInfo[labelDict["B"]]) / 255.0f);
		}else{
			
			// Bosses are drawn untinted in white and have no eyes overlay.
			opponentPopupFaceIcon.color = new Color(1f,1f,1f,1f);
			opponentPopupEyesIcon.renderer.enabled = false;
		}
		
		opponentSayingText.Text = opponentSaying;
		
		opponentNameText.text = opponentInfo[labelDict["Name"]];
		
		opponentNameText.Commit(); 
		
		float rValue = float.Parse(opponentInfo[labelDict["RValue"]], CultureInfo.InvariantCulture);
		
		// The reward depends on the opponent count, this opponent's index and the row's RValue
		// column.
		crReward.text = profile.CalculateCreditsCareerMode(opponentCount, currentOpponentIndex, rValue).ToString();
		crReward.Commit();
		
		carouselObject.SetActiveRecursively(false);
		challengeButtonObj.SetActiveRecursively(true);
		
		SetNavigationArrowState(leftScrollingPopupArrow, true);
		SetNavigationArrowState(rightScrollingPopupArrow, false);
		
		ManagerFactory.Instance.NextButtonUIFlowManager.JumpToNode(Com.BRATEVEL.UIFlow.NextButtonUIFlowEnum.Career);
	}
	
	void RaceButtonOpponentInfoPressed()
	{
		// The player's car is loaded once and reused on later presses until OnDisable or OnEnable
		// destroys it.
		if (!curPlayerCar) {
			CarListEntry curPlayerCarEstr = PlayerManager.ActiveProfile.GetActiveCar();
			curPlayerCar = ManagerFactory.Instance.CarManager.LoadCar(curPlayerCarEstr);
			curPlayerCar.transform.parent = raceVsOpponentPopupPlayerTransform;
			curPlayerCar.transform.localPosition = Vector3.zero;
			curPlayerCar.transform.localScale = carScale;
			playerStatsBar.UpdateStatsBarSerialized(curPlayerCar.GetComponentInChildren<CarData>() as CarData, curPlayerCarEstr.NameFake);
		}
		
		// The same opponent car object moves into the versus popup rather than being loaded again.
		opponentCar.transform.parent = raceVsOpponentPopupOpponentTransform.transform;
		opponentCar.transform.localPosition = Vector3.zero;
		opponentCar.transform.localScale = carScale;
		opponentStatsBar.UpdateStatsBarSerialized(opponentCar.GetComponentInChildren<CarData>(), opponentCar.GetComponentInChildren<CarData>().FakeName);
		
		opponentInfoPopup.SetActiveRecursively(false);
		raceVsOpponentPopup.SetActiveRecursively(true);
		
		SetNavigationArrowState(rightScrollingPopupArrow, true);
		SetNavigationArrowState(leftScrollingPopupArrow, false);
	}
	
	void RaceButtonRacerVsOpponentPressed()
	{
	    // Without fuel, no race is created and the fuel screen is opened instead.
	    if (PlayerManager.ActiveProfile.DoesHaveFuel())
        {
    		ManagerFactory managerFactory = ManagerFactory.Instance;
    		
    		//set all necessary parameters
    		managerFactory.RaceStatsManager.CreateNewRace(eRaceType.CAREER_MODE,GameParameters.RACE_400M);
    		// OnEnable reads this back after the race to decide whether to scroll to the next
    		// page.
    		ManagerFactory.Instance.RaceStatsManager.AddParameter("currentOpponentIndex",currentOpponentIndex);
    		
    		// The previous root scene is set only when the screen was opened normally, not through
    		// LoadCareerOpponent.
    		if (indexToLoad < 0) {
    			BRATEVELRootBase.PreviousRootScene = SceneEnum.CAREER_MODE_SCENE;	
    		}
    		
    		managerFactory.CarManager.HandleSavedOpponentCar(opponentCar);
        	managerFactory.SceneManager.LoadRandomRaceScene();
        	managerFactory.AnalyticsManager.CareerModeRaceStarted();
        	
        	// triggers ending this race by the player via the back button
        	BRATEVELEventManager.Instance.TriggerEvent(BRATEVELEvents.OfflineRaceStarted);
            ManagerFactory.Instance.NextButtonUIFlowManager.TransitionToNextNode(Com.BRATEVEL.UIFlow.NextButtonUIFlowEnum.Career);
        } else {
            MenuEventHandler.Instance.FuelButtonPressed(this.gameObject);
        }
	}
	
	/// <summary>
	/// Calls OnEnable directly to restyle the grid; isPreloading is already false, so the full
	/// refresh runs.
	/// </summary>
	void CloseButtonOpponentInfoPressed()
	{
		opponentInfoPopup.SetActiveRecursively(false);
		carouselObject.SetActiveRecursively(true);
		EnableScrollingArrows();
		Destroy(opponentCar);
		challengeButtonObj.SetActiveRecursively(false);
        OnEnable();
	}
	
	/// <summary>
	/// Moves the opponent car back into the info popup and keeps the player car for the next time
	/// the versus popup opens.
	/// </summary>
	void BackButtonRacerVsOpponentPressed()
	{
		opponentCar.transform.parent = opponentInfoPopup.transform;
		opponentCar.transform.localPosition = opponentInfoCarTransform.position;
		opponentCar.transform.localScale = carScale;
		
		raceVsOpponentPopup.SetActiveRecursively(false);
		opponentInfoPopup.SetActiveRecursively(true);
		
		enableNewTab();
		
		SetNavigationArrowState(leftScrollingPopupArrow, true);
		SetNavigationArrowState(rightScrollingPopupArrow, false);
	}
	
	/// <summary>
	/// Unlike closing the info popup, this does not call OnEnable, so the grid is not restyled
	/// here.
	/// </summary>
	void CloseButtonRacerVsOpponentPressed()
	{
		raceVsOpponentPopup.SetActiveRecursively(false);
		carouselObject.SetActiveRecursively(true);
		EnableScrollingArrows();
		Destroy(opponentCar);
		challengeButtonObj.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Disabling hides the arrow's icon and turns off its button; enabling does the reverse.
	/// </summary>
	void SetNavigationArrowState(GameObject navArrowObj, bool isDisabled)
	{
		navArrowObj.transform.FindChild("icon").gameObject.active = !isDisabled;
		
		tk2dButton navArrowButton = navArrowObj.GetComponent<tk2dButton>();
		navArrowButton.buttonDisabled = isDisabled;
	}

	/// <summary>
	/// No bounds check here; the arrow is disabled on page 0 by EnableScrollingArrows.
	/// </summary>
	void LeftArrowButtonPressed()
	{
		curScrollPage--;
		carouselContainer.ScrollToItem(curScrollPage, 0.5f);
		
		EnableScrollingArrows();
	}
	
	/// <summary>
	/// No bounds check here; the arrow is disabled on the last page by EnableScrollingArrows.
	/// </summary>
	void RightArrowButtonPressed()
	{
		curScrollPage++;
		carouselContainer.ScrollToItem(curScrollPage, 0.5f);
		
		EnableScrollingArrows();
	}
	
	void updateLevelText()
	{
		// Shows the carousel's selected item as a 1-based level, e.g. item 0 reads "Level 1".
		levelInGridText.text = "Level " + (carouselContainer.SelectedItem.Index + 1).ToString();
		levelInGridText.Commit();
	}
	
	void enableNewTab(){
		// This only ever hides the icon; IconButtonPressed reactivates it through the popup's
		// recursive activation.
		if(PlayerManager.ActiveProfile.CareerModeNumberOfTriesArray[currentIndex-1] > 0)
		{
			opponentPopupNewTabIcon.SetActiveRecursively(false);
		}
	}
	
	
	IEnumerator scrollToNextWorld()
	{
		// Waits half a second, then picks and clamps the page from progress as Start does, and
		// scrolls there over one second.
		yield return new WaitForSeconds(0.5f);
		curScrollPage = (PlayerManager.ActiveProfile.CareerModeOpponentProgressNumber - 1) / 10;
		//this is a catch to prevent a user from being on level 60 when there are only 59 careee mode levels.
		if(curScrollPage > (opponentCount / carouselIconCount) - 1) 
		{
			curScrollPage = (opponentCount / carouselIconCount) - 1;
		}
		carouselContainer.ScrollToItem(curScrollPage, 1.0f);
		
		EnableScrollingArrows();
	}
}
