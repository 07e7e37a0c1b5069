/*
 * Fills one leaderboard row from a server entry. The score is shown in thousandths, the icon is
 * chosen by the unit, and the rank, user and car texts are committed. The class outline is picked
 * by the leaderboard name's first letter, then the car's class letter, and falls back to the first
 * outline.
 */
using System;
using UnityEngine;


public class LeaderboardEntryItemScript : MonoBehaviour
{
	public CarClassStruct[] carParentList;

	public GameObject speedIcon;

	public GameObject timeIcon;

	public tk2dTextMesh rankMesh;

	public tk2dTextMesh scoreMesh;

	public tk2dTextMesh userNameMesh;

	public tk2dTextMesh carNameMesh;

	public Transform carPosition;

	public void Init(Com.BRATEVEL.UnityLib.Community.LeaderboardTableEntry element, string leaderUnit, string leaderName)
	{
		// long.Parse throws on a non-integer value; "12345" is shown as "12.345".
		long score = long.Parse(element.Value);
		string scoreText = ((float)score / 1000f).ToString();
		// A unit containing "sec" hides the speed icon, leaving the time icon; any other unit
		// hides the time icon.
		if (leaderUnit.Contains("sec"))
		{
			speedIcon.transform.localScale = Vector3.zero;
		}
		else
		{
			timeIcon.transform.localScale = Vector3.zero;
		}
		scoreMesh.text = scoreText;
		scoreMesh.Commit();
		rankMesh.text = element.Rank;
		rankMesh.Commit();
		userNameMesh.text = element.UserName;
		userNameMesh.Commit();
		carNameMesh.text = element.EntryName;
		carNameMesh.Commit();
		if (!ScrollListLeaderboardHelper.Instance.SetProperCarOutline(leaderName[0], carParentList))
		{
			string carClass = ManagerFactory.Instance.CarDatabase.getCarClass(element.EntryName);
			if (string.IsNullOrEmpty(carClass) || !ScrollListLeaderboardHelper.Instance.SetProperCarOutline(carClass[0], carParentList))
			{
				// Neither letter matched an outline, so the first entry's outline is shown.
				carParentList[0].parentObject.transform.localScale = Vector3.one;
			}
		}
	}
}
