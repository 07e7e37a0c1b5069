using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Com.BRATEVEL.UnityLib.Community;

/// <summary>
/// A container class that contains helper methods for populating the scrolling list for the various leaderboards
/// </summary>
public class ScrollListLeaderboardHelper {

    /// <summary>
    /// Holds the singleton instance of the ScrollListLeaderboardHelper.
    /// </summary>
    private static ScrollListLeaderboardHelper _instance = new ScrollListLeaderboardHelper();

    /// <summary>
    /// Gets the instance for the Singleton: ScrollListLeaderboardHelper.
    /// </summary>
    /// <value>The instance.</value>
    public static ScrollListLeaderboardHelper Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Prevents a default instance of the <see cref="ScrollListLeaderboardHelper"/> class from being created.
    /// This class is a Singleton so it can only be accessed via Instance.
    /// </summary>
    private ScrollListLeaderboardHelper()
    {
    }

    /// <summary>
    /// Adds the online opponent entries.
    /// </summary>
    /// <param name="scrollList">The scroll list.</param>
    /// <param name="containerPrefab">The container prefab.</param>
    /// <param name="opponentList">The opponent list.</param>
    public void AddOnlineOpponentEntries(UIScrollList scrollList, GameObject containerPrefab, List<OpponentInfo> opponentList)
    {
        foreach (OpponentInfo opponent in opponentList)
        {
            AddOnlineOpponentEntry(scrollList, containerPrefab, opponent);
        }
    }

    /// <summary>
    /// Adds the online opponent entry.
    /// </summary>
    /// <param name="scrollList">The scroll list.</param>
    /// <param name="containerPrefab">The container prefab.</param>
    /// <param name="opponent">The opponent.</param>
    public void AddOnlineOpponentEntry(UIScrollList scrollList, GameObject containerPrefab, OpponentInfo opponent)
    {
        IUIListObject opponentListItem = scrollList.CreateItem(containerPrefab);
        GameObject opponentListGO = opponentListItem.transform.gameObject;

        opponentListGO.name = opponent.userName;
        // Activation comes before GetComponentInChildren, which only finds components on active
        // objects.
        opponentListGO.SetActiveRecursively(true);

        OpponentSelectEnemyItem opponentItem = opponentListGO.GetComponentInChildren<OpponentSelectEnemyItem>();

        // A prefab without OpponentSelectEnemyItem still adds a row, but one that is never
        // initialised.
        if (opponentItem)
        {
            opponentItem.Init(opponent);
        }
    }

    /// <summary>
    /// Adds the race wall friend entries.
    /// </summary>
    /// <param name="scrollList">The scroll list.</param>
    /// <param name="containerPrefab">The container prefab.</param>
    /// <param name="friendList">The friend list.</param>
    public void AddRaceWallFriendEntries(UIScrollList scrollList, GameObject containerPrefab, List<OpponentInfo> friendList)
    {
        foreach (OpponentInfo friend in friendList)
        {
            AddRaceWallFriendEntry(scrollList, containerPrefab, friend);
        }
    }

    /// <summary>
    /// Adds the race wall friend entry.
    /// </summary>
    /// <param name="scrollList">The scroll list.</param>
    /// <param name="containerPrefab">The container prefab.</param>
    /// <param name="friend">The friend.</param>
    public void AddRaceWallFriendEntry(UIScrollList scrollList, GameObject containerPrefab, OpponentInfo friend)
    {
        IUIListObject friendListItem = scrollList.CreateItem(containerPrefab);
        GameObject friendListGO = friendListItem.transform.gameObject;

        friendListGO.name = friend.userName;
        friendListGO.SetActiveRecursively(true);

        OpponentSelectEnemyItem opponentItem = friendListGO.GetComponentInChildren<OpponentSelectEnemyItem>();

        if (opponentItem)
        {
            opponentItem.Init(friend);
        }
    }

    /// <summary>
    /// Adds the career mode entry.
    /// </summary>
    /// <param name="scrollList">The scroll list.</param>
    /// <param name="containerPrefab">The container prefab.</param>
    /// <param name="index">The index.</param>
    public void AddCareerModeEntry(UIScrollList scrollList, GameObject containerPrefab, int index)
    {
        IUIListObject careerListItem = scrollList.CreateItem(containerPrefab);
        GameObject careerListGO = careerListItem.transform.gameObject;
        careerListGO.name = "career" + index;
        careerListGO.SetActiveRecursively(true);

        RaceWallCareerModeItemScript careerItem = careerListGO.GetComponentInChildren<RaceWallCareerModeItemScript>();

        if (careerItem)
        {
            careerItem.Init(index);
        }
    }

    /// <summary>
    /// Adds the online friend entries.
    /// </summary>
    /// <param name="scrollList">The scroll list.</param>
    /// <param name="containerPrefab">The container prefab.</param>
    /// <param name="dataList">The data list.</param>
    public void AddOnlineFriendEntries(UIScrollList scrollList, GameObject containerPrefab, ArrayList dataList)
    {
        // Every element is cast to OnlineFriendData. Any other element type throws
        // InvalidCastException part way through the list.
        foreach (OnlineFriendData data in dataList)
        {
            AddOnlineFriendEntry(scrollList, containerPrefab, data, false);
        }
    }

    /// <summary>
    /// The prefab must contain an OnlineFriendListItem, as its result is used without a null check.
    /// Unlike the other entries, the row's GameObject keeps its prefab name. isMyCar only chooses
    /// which car setter runs.
    /// </summary>
    public GameObject AddOnlineFriendEntry(UIScrollList scrollList, GameObject containerPrefab, OnlineFriendData data, bool isMyCar)
    {
        IUIListObject onlineListItem = scrollList.CreateItem(containerPrefab);
        GameObject onlineListGO = onlineListItem.transform.gameObject;

        onlineListGO.SetActiveRecursively(true);

        OnlineFriendListItem onlineItem = onlineListGO.GetComponentInChildren<OnlineFriendListItem>();
        onlineItem.SetTimeSpeedText(data);
        if(isMyCar)
        {
            onlineItem.SetPlayerCar(data.carName);
        }
        else
        {
            onlineItem.SetFriendCar(data.carName);
        }

        tk2dButtonWithSender button = onlineItem.button;
        // With no button the row is still returned, just with no sender tag.
        if(button != null) 
        {
            button.senderTag = data.name;
        }

        return onlineListGO;
    }

    /// <summary>
    /// Adds the main leaderboard entry.
    /// </summary>
    /// <param name="scrollList">The scroll list.</param>
    /// <param name="containerPrefab">The container prefab.</param>
    /// <param name="leaderName">Name of the leader.</param>
    /// <returns></returns>
    public GameObject AddMainLeaderboardEntry(UIScrollList scrollList, GameObject containerPrefab, string leaderName)
    {
        IUIListObject leaderboardListItem = scrollList.CreateItem(containerPrefab);
        GameObject leaderboardListGO = leaderboardListItem.transform.gameObject;
        leaderboardListGO.name = leaderName;
        leaderboardListGO.SetActiveRecursively(true);

        // The prefab must contain LeaderboardListItemScript, as it is not null-checked.
        LeaderboardListItemScript lbItem = leaderboardListGO.GetComponentInChildren<LeaderboardListItemScript>();
        lbItem.Init(leaderName);

        return leaderboardListGO;
    }

    /// <summary>
    /// Adds the ranked leaderboard entry.
    /// </summary>
    /// <param name="scrollList">The scroll list.</param>
    /// <param name="containerPrefab">The container prefab.</param>
    /// <param name="element">The element.</param>
    /// <param name="leaderUnit">The leader unit.</param>
    /// <param name="leaderName">Name of the leader.</param>
    /// <returns></returns>
    public GameObject AddRankedLeaderboardEntry(UIScrollList scrollList, GameObject containerPrefab, LeaderboardTableEntry element, string leaderUnit, string leaderName)
    {            
        // Activation and highlighting of the player's own row happen in NewListItem.
        GameObject leaderboardListGO = NewListItem(scrollList, containerPrefab, element.UserName);
        LeaderboardEntryItemScript lbItem = leaderboardListGO.GetComponentInChildren<LeaderboardEntryItemScript>();
        lbItem.Init(element, leaderUnit, leaderName);

        return leaderboardListGO;
    }

    /// <summary>
    /// Creates a new list item with the given name.
    /// </summary>
    /// <param name="scrollList">The scroll list.</param>
    /// <param name="containerPrefab">The container prefab.</param>
    /// <param name="name">The name.</param>
    /// <returns></returns>
    public GameObject NewListItem(UIScrollList scrollList, GameObject containerPrefab, string name)
    {
        IUIListObject leaderboardListItem = scrollList.CreateItem(containerPrefab);
        GameObject leaderboardListGO = leaderboardListItem.transform.gameObject;
        leaderboardListGO.SetActiveRecursively(true);
        leaderboardListGO.name = name;

        // This is a case-sensitive string comparison with the active profile's name. Only the
        // first tk2dTextMesh found is turned red. Commit applies the colour change to the mesh.
        if (name == PlayerManager.ActiveProfile.UserName)
        {           
            leaderboardListGO.GetComponentInChildren<tk2dTextMesh>().color = Color.red;
            leaderboardListGO.GetComponentInChildren<tk2dTextMesh>().Commit();

        }

        return leaderboardListGO;
    }

    /// <summary>
    /// Loads the car.
    /// </summary>
    /// <param name="carName">Name of the car.</param>
    /// <param name="carPosition">The car position.</param>
    /// <param name="defaultCarTexture">The default car texture.</param>
    public void LoadCar(string carName, Transform carPosition, GameObject defaultCarTexture)
    {
        CarDatabase cardb = ManagerFactory.Instance.CarDatabase;
        CarManager carMgr = ManagerFactory.Instance.CarManager;

        // When no real name is found, nothing is loaded and the default texture stays visible.
        string carRealName = cardb.GetRealName(carName);

        if (!string.IsNullOrEmpty(carRealName))
        {
            GameObject CarGo;
            CarGo = carMgr.LoadCarByName(carRealName);

            Transform bodyModel = CarGo.transform.FindChild("base");

            // "body", "leftWheel/Wheel" and "rightWheel/Wheel" must exist. Their FindChild results
            // are chained or used without checks, while base, driver and interior are optional.
            Transform driverModel = CarGo.transform.FindChild("body").FindChild("driver");
            Transform interiorModel = CarGo.transform.FindChild("body").FindChild("interior");
            
            Transform leftwheel = CarGo.transform.FindChild("leftWheel").FindChild("Wheel");
            MeshRenderer carLeftWheel = leftwheel.GetComponentInChildren<MeshRenderer>();
            if (carLeftWheel != null )
            {
                carLeftWheel.enabled = false;
            }
            
            Transform rightwheel = CarGo.transform.FindChild("rightWheel").FindChild("Wheel");
            MeshRenderer carRightWheel = rightwheel.GetComponentInChildren<MeshRenderer>();
            if (carRightWheel != null )
            {
                carRightWheel.enabled = false;
            }

            // These parts are hidden by zero scale, not by deactivation, so they stay active.
            if (bodyModel)
            {
                bodyModel.localScale = Vector3.zero;
            }

            if (driverModel)
            {
                driverModel.localScale = Vector3.zero;
            }

            if (interiorModel)
            {
                interiorModel.localScale = Vector3.zero;
            }

            CarGo.transform.parent = carPosition;
            CarGo.transform.position = carPosition.position;
            // Vector2.one converts to a Vector3 of (1, 1, 0), so the z scale is zero.
            CarGo.transform.localScale = Vector2.one;

            // The placeholder is hidden only once a car has actually been loaded.
            defaultCarTexture.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Gets the data.
    /// </summary>
    /// <param name="profile">The profile.</param>
    /// <returns></returns>
    public OnlineFriendData GetData(DRWProfile profile)
    {
        string username = profile.UserName;
        // Falls back to an empty car name when there is no active car.
        string carName = profile.HasActiveCar && profile.GetActiveCar() != null ? profile.GetActiveCar().NameFake : string.Empty;

        float best = profile.BestTime;
        // Non-positive best times read "unranked". Others use float.ToString with the current
        // culture, e.g. 65.5 gives "65.5".
        string time = best > 0 ? best.ToString() : "unranked";

        float fastest = profile.BestSpeed;
        // Only exactly zero reads "unranked", so negative values are still formatted. Example:
        // 123456 gives "123.456".
        string speed = fastest != 0 ? (fastest / 1000).ToString() : "unranked";

        return new OnlineFriendData(username, carName, time, speed);
    }

    /// <summary>
    /// Sets the proper car outline.
    /// </summary>
    /// <param name="classNameChar">The class name char.</param>
    /// <param name="carParentList">The car parent list.</param>
    /// <returns></returns>
    public bool SetProperCarOutline(char classNameChar, CarClassStruct[] carParentList)
    {
        bool isMatchClassFound = false;
        foreach (CarClassStruct car in carParentList)
        {
            // Only the first character of className is compared, so className must be non-empty.
            // Every matching entry is shown, not just the first.
            if(classNameChar == car.className[0])
            {
                car.parentObject.SetActiveRecursively(true);
                car.parentObject.transform.localScale = Vector3.one;
                isMatchClassFound = true;
            }
            else
            {
                // Non-matching outlines are hidden by zero scale only and stay active.
                car.parentObject.transform.localScale = Vector3.zero;
            }
        }

        // Returns true if at least one entry matched.
        return isMatchClassFound;
    }
}
