/*
 * Sets up one leaderboard title. The name's first letter may select a car-class outline, "Speed"
 * or "Time" in the name hides the other icon, and pressing the button queues LeaderboardSelected
 * with the name.
 */
using System;
using UnityEngine;


public class LeaderboardListItemScript : MonoBehaviour
{
	public tk2dTextMesh leaderNameMesh;

	public GameObject speedIcon;

	public GameObject timeIcon;

	public CarClassStruct[] carParentList;

	private string leaderName = "empty";

	private void LeaderboardButtonPressed()
	{
		BRATEVELEventManager.Instance.QueueEvent("LeaderboardSelected", leaderName);
	}

	public void Init(string leaderName)
	{
		this.leaderName = leaderName;
		bool hasCarOutline = ScrollListLeaderboardHelper.Instance.SetProperCarOutline(leaderName[0], carParentList);
		if (leaderName.Contains("Speed"))
		{
			timeIcon.transform.localScale = Vector3.zero;
		}
		else if (leaderName.Contains("Time"))
		{
			speedIcon.transform.localScale = Vector3.zero;
		}
		if (!hasCarOutline)
		{
			leaderNameMesh.text = leaderName;
		}
		else
		{
			// When the first letter chose an outline, it is dropped from the label, so "XSpeed"
			// shows as "Speed".
			leaderNameMesh.text = leaderName.Substring(1);
		}
		leaderNameMesh.Commit();
	}
}
