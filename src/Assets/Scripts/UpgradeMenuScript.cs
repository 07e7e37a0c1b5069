/*
 * Drives the upgrade menu for the player's active car: each carousel item stands for one upgrade
 * type, chosen by the item's index. Start registers snap and store listeners, reads the active
 * car, then fills every item with price, level and stat previews through UpdateCarouselItems and
 * SetCarouselUpgradeInfo. A purchase press charges CR or DRP for the next level, bumps the level,
 * saves the profile and refreshes all items again; a failed charge opens a buy-more popup whose
 * buttons come back through the event listeners. BackButtonPressed pushes any upgrades to the
 * server, then leaves for the post-race or garage scene based on the static fromPostRaceScene
 * flag.
 */
using System.Collections;
using UnityEngine;
using Com.BRATEVEL.Utility;
using Com.BRATEVEL.BRATEVELLib.Networking;

public class UpgradeMenuScript : BRATEVELRootBase
{
	/// <summary>
	/// Callback set through RegisterUpgradeSoundDelegate and invoked once after each successful
	/// purchase; only one can be registered at a time.
	/// </summary>
	public delegate void UpgradeSoundDelegate();
	
	public Color positiveUpgradeColor = new Color( 0.0f, 1.0f, 0.0f );
	public Color negativeUpgradeColor = new Color( 1.0f, 0.0f, 0.0f );
	public Color neutralUpgradeColor = new Color( 1.0f, 1.0f, 1.0f );
	public GameObject purchaseSuccess;

	private bool hasUpgraded = false;
	/// <summary>
	/// Class-dependent price factor picked in UpdateCarouselItems; every displayed and charged
	/// price is the category cost times this value.
	/// </summary>
	private int upgradeMultiplier = 1;
	/// <summary>
	/// UpgradeButton components gathered from each carousel item in Start, so
	/// EnableUpgradePurchaseButton can disable them all before enabling one.
	/// </summary>
	private ArrayList upgradeButtons = new ArrayList();

	private CarouselContainer carouselContainer;
	private CarListEntry curEntry;
	/// <summary>
	/// Static so it can be set before this menu exists; cleared again in OnDestroy so a later visit
	/// defaults to the garage.
	/// </summary>
	private static bool fromPostRaceScene = false;
	
	/// <summary>
	/// Index of the last snapped carousel item; Start scrolls back to it, which is 0 on a fresh
	/// instance.
	/// </summary>
	private int lastActiveItemIndex;

	private UpgradeSoundDelegate upgradeSoundDelegate;

	public void RegisterUpgradeSoundDelegate( UpgradeSoundDelegate del )
	{
		upgradeSoundDelegate = del;
	}

	void Awake()
	{
	}

	void Start () 
	{
		RootStart();
		
		// Everything below depends on the carousel being a child of this object.
		carouselContainer = GetComponentInChildren<CarouselContainer>();
		
		carouselContainer.AddItemSnappedDelegate( new UIScrollList.ItemSnappedDelegate( ItemSnappedDelegate ) );
		
		for( int i = 0; i < carouselContainer.Count; i++ )
		{
			// Index i here must line up with the CarouselItem.Index values cast to UpgradeType in
			// SetCarouselUpgradeInfo.
			upgradeButtons.Add( carouselContainer.GetItem( i ).transform.GetComponentInChildren<UpgradeButton>() );
		}
		
		// These event names are the ones passed to the fail popups in
		// PurchaseUpgradeButtonPressed, so the popup's buy-more buttons land here.
		BRATEVELEventManager.Instance.AddListener( BuyMoreCRButtonPressed, "BuyMoreCRButtonPressedInUpgradeScript" );
		BRATEVELEventManager.Instance.AddListener( BuyMoreDRPButtonPressed, "BuyMoreDRPButtonPressedInUpgradeScript" );
		
		curEntry = PlayerManager.ActiveProfile.GetActiveCar();

		// Items are filled before scrolling so the first visible item already shows real prices
		// and stats.
		UpdateCarouselItems();
		
		CarouselItem item = (CarouselItem)carouselContainer.GetItem( lastActiveItemIndex );
		carouselContainer.ScrollToItem( lastActiveItemIndex, 0.0f );
		// Called by hand because a zero-time scroll is not relied on to raise the snap callback;
		// this sets the initial button states.
		ItemSnappedDelegate( item );
	}
	
	void OnDestroy()
	{
		RootOnDestroy();		
		fromPostRaceScene = false;
		BRATEVELEventManager.Instance.DetachListener( BuyMoreCRButtonPressed, "BuyMoreCRButtonPressedInUpgradeScript" );
		BRATEVELEventManager.Instance.DetachListener( BuyMoreDRPButtonPressed, "BuyMoreDRPButtonPressedInUpgradeScript" );
	}

	void OnEnable()
	{
		RootOnEnable();
	}

	public static void FromPostRaceScene()
	{
		fromPostRaceScene = true;
	}

	/// <summary>
	/// Leaves at most one purchase button enabled: every collected button is disabled first, then
	/// the given one is enabled unless it is flagged as already at max level.
	/// </summary>
	void EnableUpgradePurchaseButton( UpgradeButton button )
	{
		foreach( UpgradeButton upgradeButton in upgradeButtons )
		{
			if( upgradeButton != null )
			{
				upgradeButton.ButtonDisabled = true;
			}
		}
		
		if( button.isMaxUpgradeLevel )
		{
			button.ButtonDisabled = true;
		} 
		else 
		{
			button.ButtonDisabled = false;
		}
	}

	void ItemSnappedDelegate( IUIListObject listObject )
	{
		// Remembered so Start can restore the same item.
		lastActiveItemIndex = listObject.transform.GetComponentInChildren<CarouselItem>().Index;
		UpgradeButton button = listObject.transform.GetComponentInChildren<UpgradeButton>();
		EnableUpgradePurchaseButton( button );
	}
	
	/// <summary>
	/// Fills one carousel item for the upgrade type equal to its index: the level label, which
	/// price button (DRP or CR) is visible, the price text, and HP/TQ/WT bars and labels previewing
	/// the stats after one more level. At max level the preview shows current stats in the neutral
	/// color and the button is locked.
	/// </summary>
	void SetCarouselUpgradeInfo( CarouselItem item )
	{
		CarStats curCarStats = curEntry.CarStats;
		UpgradeType upgradeType = (UpgradeType)item.Index;
		UpgradeCategory upgradeCategory = ManagerFactory.Instance.UpgradeDatabase.GetUpgradeCategory( upgradeType );
		
		CategoryPercentage catPercentage = upgradeCategory.categoryPercentage;

		Transform upgradeDescription = item.gameObject.transform.FindChild( "upgrade description" );
		Transform upgradeMiddleColour = upgradeDescription.FindChild( "Green Level Triangle" );
		tk2dSprite upgradeLevelTriangle = upgradeMiddleColour.GetComponent<tk2dSprite>();
		Transform upgradeMaxLevelColour = upgradeDescription.FindChild( "Orange Max Level Colour" );
		tk2dTextMesh currentLevelText = upgradeMiddleColour.FindChild( "Level Number" ).GetComponent<tk2dTextMesh>();
		currentLevelText.text = curCarStats.GetUpgradeValue( item.Index ).ToString();
		currentLevelText.Commit();
		
		int curLevel = curCarStats.GetCurrentUpgradeLevel( upgradeType );
		int maxLevel = ManagerFactory.Instance.UpgradeDatabase.GetUpgradeCategory( upgradeType ).numUpgradeLevels;
		
		//Purchase Button Stuff
		Transform purchaseButton = null;
		// Only one of the two price buttons is shown; the other is hidden by scaling it to zero
		// rather than deactivating it.
		if( catPercentage.IsDRPCost( curLevel ) ) 
		{
			// item price is priced in DRP, turn on DRP button.
			purchaseButton = item.gameObject.transform.FindChild( "UI_DRP_Long_Price_button" );
			item.gameObject.transform.FindChild( "UI_CR_Short_Price_button" ).transform.localScale = Vector3.zero;
			purchaseButton.localScale = Vector3.one;			
		} 
		else 
		{
			// item price is priced in CR, turn on CR button.
			purchaseButton = item.gameObject.transform.FindChild( "UI_CR_Short_Price_button" );
			item.gameObject.transform.FindChild( "UI_DRP_Long_Price_button" ).transform.localScale = Vector3.zero;
			purchaseButton.localScale = Vector3.one;
		}
		
		UpgradeButton upgradeComponent = purchaseButton.GetComponent<UpgradeButton>();
		upgradeComponent.targetObject = gameObject;
		Transform priceBlackCurtain = purchaseButton.FindChild( "backing_shape" );
		tk2dTextMesh priceTextMesh = priceBlackCurtain.FindChild( "priceLabel" ).GetComponent<tk2dTextMesh>();
		// For example, a cost of 500 with a multiplier of 2 shows "1000CR".
		priceTextMesh.text = ( catPercentage.GetCost( curLevel ) * upgradeMultiplier ).ToString();
		if( catPercentage.IsDRPCost( curLevel ) ) 
		{
			priceTextMesh.text += "DRP";
		}
		else 
		{
			priceTextMesh.text += "CR";
		}
		
		
		//Upgrade Stuff
		UpgradeIncrement incrementStruct = curCarStats.CalculateUpgradeSingleIncrement( upgradeCategory );

		// initialize progress bars
		Transform statsBtn = upgradeDescription.FindChild( "stats button" );
		tk2dTextMesh hpTextMesh = statsBtn.FindChild( "Stats_HP_Amount" ).GetComponent<tk2dTextMesh>();
		float newHP = curCarStats.hp + incrementStruct.hpIncrement;
		tk2dTextMesh tqTextMesh = statsBtn.FindChild( "Stats_TQ_Amount" ).GetComponent<tk2dTextMesh>();
		float newTQ = curCarStats.tq + incrementStruct.tqIncrement;
		tk2dTextMesh wtTextMesh = statsBtn.FindChild( "Stats_WT_Amount" ).GetComponent<tk2dTextMesh>();
		float newWT = curCarStats.wt + incrementStruct.wtIncrement;

		SegmentedProgressBar hpBar = statsBtn.FindChild( "progress bar1" ).GetComponent<SegmentedProgressBar>();
		// Bars show the post-upgrade value as a fraction of the car's maximum.
		hpBar.Value = ( newHP / curCarStats.maxHp );
		SegmentedProgressBar tqBar = statsBtn.FindChild( "progress bar2" ).GetComponent<SegmentedProgressBar>();
		tqBar.Value = ( newTQ / curCarStats.maxTq );
		SegmentedProgressBar weightBar = statsBtn.FindChild( "progress bar4" ).GetComponent<SegmentedProgressBar>();
		// Weight is inverted so a lighter car gives a fuller bar, e.g. minWt 1000 and newWT 1250
		// give 0.8.
		weightBar.Value = ( curCarStats.minWt / newWT );
		
		
		
		Transform lockedPriceBlack = purchaseButton.FindChild( "Locked_Price_Black" );
		tk2dTextMesh purchaseTextMesh = priceBlackCurtain.FindChild( "TextMesh" ).GetComponent<tk2dTextMesh>();
		// curLevel at or above the category's level count is treated as fully upgraded.
		if( curLevel >= maxLevel )
		{

			// if max level, disable upgrade button and turn on Max Level visual.
			upgradeComponent.isMaxUpgradeLevel = true;
			upgradeMaxLevelColour.gameObject.active = true;
			upgradeMiddleColour.gameObject.active = false;
			upgradeComponent.ButtonDisabled = true;
			lockedPriceBlack.gameObject.SetActiveRecursively( true );
			priceTextMesh.text = string.Empty;
			purchaseTextMesh.text = "MAX LEVEL";
			
			hpTextMesh.text = ( (int)curCarStats.hp ).ToString();
			hpTextMesh.color = neutralUpgradeColor;
			tqTextMesh.text = ( (int)curCarStats.tq ).ToString();
			tqTextMesh.color = neutralUpgradeColor;
			wtTextMesh.text = ( (int)curCarStats.wt ).ToString();
			wtTextMesh.color = neutralUpgradeColor;
		} 
		else 
		{
			int incrementHP = (int)newHP - (int)curCarStats.hp;
			int incrementTQ = (int)newTQ - (int)curCarStats.tq;
			int incrementWT = (int)newWT - (int)curCarStats.wt;
			// Gain is the integer stat difference scaled to bar segments, e.g. +10 HP on a
			// 20-segment bar with maxHp 400 gives 10 * 20 / 400.
			hpBar.GainPoints = ( incrementHP * hpBar.Segments / curCarStats.maxHp );
			tqBar.GainPoints = ( incrementTQ * tqBar.Segments / curCarStats.maxTq );
			// Negated because a weight drop gives a negative increment but should show as a gain.
			weightBar.GainPoints = -1 * ( incrementWT * weightBar.Segments / curCarStats.minWt );
			
			// if not max level, enable upgrade button and turn off Max level visual.
			upgradeMaxLevelColour.gameObject.active = false;
			upgradeMiddleColour.gameObject.active = true;
			Color otherColor = upgradeLevelTriangle.color;
			// Triangle opacity grows with level, e.g. level 2 of 5 gives alpha 3/5 = 0.6.
			upgradeLevelTriangle.color = new Color( otherColor.r, otherColor.g, otherColor.b, ( 1 + curLevel ) / (float)maxLevel );
			upgradeComponent.ButtonDisabled = false;
			lockedPriceBlack.gameObject.SetActiveRecursively( false );
			priceTextMesh.text = ( catPercentage.GetCost( curLevel ) * upgradeMultiplier ).ToString();
			purchaseTextMesh.text = "PURCHASE FOR";
			

			hpTextMesh.text = ( (int)newHP ).ToString() + GetIncrementTextString( incrementHP );
			UpdateLabelColor( hpTextMesh, curCarStats.hp, newHP );
			tqTextMesh.text = ( (int)newTQ ).ToString() + GetIncrementTextString( incrementTQ );
			UpdateLabelColor( tqTextMesh, curCarStats.tq, newTQ );
			wtTextMesh.text = ( (int)newWT ).ToString() + GetIncrementTextString( incrementWT );
			// Arguments are swapped compared with HP and TQ so a lower weight is colored as a
			// positive change.
			UpdateLabelColor( wtTextMesh, newWT, curCarStats.wt );
		}
		
		hpTextMesh.Commit();
		tqTextMesh.Commit();
		wtTextMesh.Commit();
		priceTextMesh.Commit();
		purchaseTextMesh.Commit();
	}
	
	void UpdateCarouselItems()
	{

		switch( curEntry.CarStats.carClass )
		{
		case "R":
			upgradeMultiplier = GameParameters.UPGRADE_MULTI_R;
			break;
		case "M":
			upgradeMultiplier = GameParameters.UPGRADE_MULTI_M;
			break;
		case "I":
			upgradeMultiplier = GameParameters.UPGRADE_MULTI_I;
			break;
		case "C":
		default:
			upgradeMultiplier = GameParameters.UPGRADE_MULTI_C;
			break;
		}

		for( int i = 0; i < carouselContainer.Count; i++ )
		{
			CarouselItem item = (CarouselItem)carouselContainer.GetItem( i );
			SetCarouselUpgradeInfo( item );
		}
	}
	
	/// <summary>
	/// Builds the bracketed change suffix, e.g. 12 gives "(+12)", -3 gives "(-3)" and 0 gives an
	/// empty string; N0 rounds to whole numbers and adds group separators such as "1,200".
	/// </summary>
	string GetIncrementTextString( float incrementValue )
	{
		string str = string.Empty;
		if( incrementValue > 0 )
		{
			str = "(+" + incrementValue.ToString( "N0" ) + ")";
		}
		else if( incrementValue < 0 ) 
		{
			str = "(" + incrementValue.ToString( "N0" ) + ")";
		}
		else 
		{
			str = string.Empty;
		}
		
		return str;
	}
	
	/// <summary>
	/// Picks the positive color when the value rises, the negative color when it falls and the
	/// neutral color when unchanged.
	/// </summary>
	void UpdateLabelColor( tk2dTextMesh label, float oldVal, float newVal )
	{
		if( oldVal < newVal ) 
		{
			label.color = positiveUpgradeColor;
		}
		else if( oldVal > newVal )
		{
			label.color = negativeUpgradeColor;
		}
		else
		{
			label.color = neutralUpgradeColor;
		}
	}
	
	public override void BackButtonPressed()
	{
		// Only a session with at least one successful purchase writes the car back into its stored
		// JSON and syncs it before leaving.
		if( hasUpgraded )
		{
			JSONObject jCarData = new JSONObject( curEntry.CarInfo );
			jCarData.SetField( DRWProtocol.CAR_DATA, curEntry.CarStats.Serialize() );
			curEntry.CarInfo = jCarData.ToString();
			PlayerManager.ActiveProfile.ReplaceActiveCarDataAndSyncToServer( curEntry.CarInfo );
			PlayerManager.Save();

			//Commit this save to server, preventing data loss/race conditions
			BRATEVELUnityHelper.Instance.NetworkManager.SaveProfileToServer( true );
		}
		
		if( fromPostRaceScene )
		{
			ManagerFactory.Instance.SceneManager.TransitionToScene( SceneEnum.POST_RACE_SCENE );
		} 
		else 
		{
			ManagerFactory.Instance.SceneManager.LoadGarageScene();
		}

		// The menu removes itself after starting the scene change.
		Destroy( gameObject );
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Handles a purchase press: refreshes items so the multiplier matches the current car, prices
	/// the next level at the current level's cost, and charges premium currency when that level is
	/// DRP-priced, regular otherwise. Success raises the level, saves, reloads curEntry and
	/// announces the new level; failure logs analytics and opens a buy-more popup. The pressed
	/// button's state is reset at the end either way.
	/// </summary>
	void PurchaseUpgradeButtonPressed( object senderButton )
	{
		UpgradeButton upgradeButton = (UpgradeButton)senderButton;
		
		//Check for money to do stuff
		UpgradeCategory uCategory = ManagerFactory.Instance.UpgradeDatabase.GetUpgradeCategory( upgradeButton.buttonType );
		UpdateCarouselItems();
		
		int _buttonType = (int)upgradeButton.buttonType;
		int curLevel = curEntry.CarStats.GetCurrentUpgradeLevel( _buttonType );
		int upgradeValue = uCategory.categoryPercentage.GetCost( curLevel ) * upgradeMultiplier;
		bool isDRPCost = uCategory.categoryPercentage.IsDRPCost( curLevel );
		bool purchaseValid = false;
		
		// make sure that the player has enough currency to make their purchase
		if( isDRPCost )
		{
			purchaseValid = ManagerFactory.Instance.PurchaseManager.TryAndDoPurchase( upgradeValue, BRATEVELOnlineGameProfile.eCurrencyType.Premium );
		}
		else
		{
			purchaseValid = ManagerFactory.Instance.PurchaseManager.TryAndDoPurchase( upgradeValue, BRATEVELOnlineGameProfile.eCurrencyType.Regular );
		}
		
		if( purchaseValid )
		{
			// Level goes up only after the charge succeeds, so a failed charge leaves stats
			// untouched.
			curEntry.CarStats.IncrementUpgradeLevel( (int)upgradeButton.buttonType );
			hasUpgraded = true;
			
			// save upgraded car to player profile.
			JSONObject jCarData = new JSONObject( curEntry.CarInfo );
			jCarData.SetField( DRWProtocol.CAR_DATA, curEntry.CarStats.Serialize() );
			PlayerManager.ActiveProfile.ReplaceActiveCarData( jCarData.ToString(), curEntry.CarStats );
			PlayerManager.Save();

			// we need to get the newest car entry from the player profile.
			curEntry = PlayerManager.ActiveProfile.GetActiveCar();
			
			UpdateCarouselItems();

			// Event payload and analytics level are the newly reached level, curLevel + 1.
			BRATEVELEventManager.Instance.TriggerEvent( "purchasedUpgrade", curLevel + 1 );
			
			// update top bar info. (upgrade screen has its own client side cash amounts)
			BRATEVELEventManager.Instance.QueueEvent( "updateTopBarInfo" );
			
			ManagerFactory.Instance.AnalyticsManager.Upgrade( upgradeButton.buttonType,
				curLevel + 1,
				upgradeValue,
				true,
				!isDRPCost
			);

			purchaseSuccess.GetComponent<PurchaseSuccessScript>().PlayAnimation();

			if( upgradeSoundDelegate != null )
			{
				upgradeSoundDelegate();
			}
		}
		else
		{
			string upgradeName = uCategory.categoryName;

			// Keeps the first letter and lowercases the rest, e.g. "ENGINE" becomes "Engine"; this
			// needs a non-empty category name, since Substring throws on an empty string.
			upgradeName = upgradeName.Substring( 0, 1 ) + upgradeName.Substring( 1, upgradeName.Length - 1 ).ToLower();

			if( isDRPCost )
			{
				ManagerFactory.Instance.AnalyticsManager.Upgrade( upgradeButton.buttonType,
					curLevel + 1,
					upgradeValue,
					false,
					false
				);

				// Message shows the current level and full price, e.g. "Engine 3 for 1000DRP".
				ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreDRP( upgradeName + " " + curLevel + " for " + upgradeValue.ToString() + "DRP", "BuyMoreDRPButtonPressedInUpgradeScript", "CancelButtonPressedInUpgradeScript" );
			}
			else 
			{
				ManagerFactory.Instance.AnalyticsManager.Upgrade( upgradeButton.buttonType,
					curLevel + 1,
					upgradeValue,
					false,
					true
				);

				ManagerFactory.Instance.PopupManager.CreateFailPopupBuyMoreCR( upgradeName + " " + curLevel + " for " + upgradeValue.ToString() + "CR", "BuyMoreCRButtonPressedInUpgradeScript", "CancelButtonPressedInUpgradeScript" );
			}
		}
		
		EnableUpgradePurchaseButton( upgradeButton );
	}

	bool BuyMoreCRButtonPressed( object obj )
	{
		// Opens the store on the CR list, passing this object to the scene manager.
		ManagerFactory.Instance.SceneManager.LoadStoreScene( gameObject, StoreScrollListTag.CR );
		return false;
	}
	
	bool BuyMoreDRPButtonPressed( object obj )
	{
		ManagerFactory.Instance.SceneManager.LoadStoreScene( gameObject, StoreScrollListTag.DRP );
		return false;
	}

	/// <summary>
	/// Opens the online menu with the upgrade scene as the scene to return to when connected and
	/// the profile has a valid XMGID; otherwise shows an offline notice or a login popup.
	/// </summary>
	void OnlineButtonPressed()
	{
		if( !BRATEVELUnityHelper.Instance.NetworkManager.IsConnectedToTheInternet() )
		{
			// User doesn't have internet connection
			BRATEVELUnityHelper.Instance.NetworkManager.PopupOfflineNotification();
		}
		else
		{
			if( PlayerManager.ActiveProfile.HasValidXMGID ) 
			{
				ManagerFactory.Instance.SceneManager.LoadOnlineMenu( SceneEnum.ONLINE_MAIN_SCENE, SceneEnum.UPGRADE_SCENE );
			}
			else 
			{
				ManagerFactory.Instance.PopupManager.CreateMenuPopup( "UI/FacebookLoginPopup", ManagerFactory.Instance.PopupManager.gameObject );
			}
		}
	}
}
