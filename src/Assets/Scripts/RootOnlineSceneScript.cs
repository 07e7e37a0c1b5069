/*
 * Fills the online profile screen from the active profile: name, level with XP progress, best time
 * and speed, and online wins and losses. If there is an active car, it is loaded and placed at a
 * marker. Its buttons lead to friends, account creation or switching, Facebook login, invites,
 * online races and leaderboards.
 */
using UnityEngine;

public class RootOnlineSceneScript : BRATEVELRootBase 
{
	public tk2dTextMesh textName;
	public tk2dTextMesh textLevel;
	public SegmentedProgressBar xpProgressBar;
	
	public tk2dTextMesh bestTime;
	public tk2dTextMesh bestSpeed;

	public tk2dTextMesh Wins;
	public tk2dTextMesh Losses;  

	public Transform carPositionTransform; 	
	private GameObject curCar;	

	public override void BackButtonPressed() {
		// The garage loader is handed the scene root found by its object name.
		ManagerFactory.Instance.SceneManager.LoadGarageScene(GameObject.Find("RootOnline_Scene"));
	}
	
	void FriendsButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadScene(SceneEnum.ONLINE_FRIEND_SCENE);
	}
	
	void CreateAccountButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadProfileEnterScene(SceneEnum.ONLINE_MAIN_SCENE);
	}
	
	void SwitchAccountButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadScene(SceneEnum.PROFILE_SELECT_SCENE);
	}
	
	void FacebookLoginButtonPressed()
	{
		BRATEVELFacebookManager.Instance.Login();
	}
	
	void InviteFriendByEmailButtonPressed()
	{
		EtceteraAndroid.showEmailComposer (string.Empty, "Check out the game. It's awesome.", " I <b>really</b> like this game! click <a href='http://www.game.example'>here</a> for a present", true);
	}
	
	void InviteFriendBySMSButtonPressed()
	{
		EtceteraAndroid.showSMSComposer ("Check out DRW on the marketplace");
	}
	
	void OnlineRaceButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadRaceWall();
	}
	
	void ShowGameCenterButtonPressed()
	{
		BRATEVELSocialGamingManager.Instance.ShowGameCenterLeaderboards();
	}
	
	void ShowLeaderboardsButtonPressed()
	{
		ManagerFactory.Instance.SceneManager.LoadLeaderboardScene();
	}
	
	// Use this for initialization
	void Start () 
	{
		RootStart();
		
		textName.text = PlayerManager.ActiveProfile.UserName;
		textName.Commit();
		
		xpProgressBar.Value = PlayerManager.ActiveProfile.GetPercentToNextLevel();
		textLevel.text = "Level " + PlayerManager.ActiveProfile.PlayerLevel.ToString();
		textLevel.Commit();
		
		// Stored bests are divided by 1000 for display, so a BestTime of 12345 shows as "12.345".
		bestTime.text = (PlayerManager.ActiveProfile.BestTime / 1000.0f).ToString();
		bestTime.Commit();
		bestSpeed.text = (PlayerManager.ActiveProfile.BestSpeed / 1000.0f).ToString();
		bestSpeed.Commit();
		
		Wins.text = "Wins:  " + PlayerManager.ActiveProfile.OnlineWins.ToString();
		Wins.Commit();

		Losses.text = "Losses: " + PlayerManager.ActiveProfile.OnlineLosses.ToString();
		Losses.Commit();
		
		// A profile with no active car gets no car model on this screen.
		if (PlayerManager.ActiveProfile.HasActiveCar)
		{
			CarListEntry curCarEntry = PlayerManager.ActiveProfile.GetActiveCar();
			curCar = ManagerFactory.Instance.CarManager.LoadCar(curCarEntry);
			// The car is parented to this scene's root, then copies the marker's world position
			// and local scale.
			curCar.transform.parent = this.gameObject.transform; 			
			curCar.transform.position = new Vector3(carPositionTransform.position.x, carPositionTransform.position.y, carPositionTransform.position.z);
			curCar.transform.localScale = carPositionTransform.localScale;
		}
	}
	
}
