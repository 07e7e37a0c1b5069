using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineRacingTests
{
	static string[] Labels(GameObject root)
	{
		return root.GetComponentsInChildren<tk2dTextMesh>().Select(t => t.text).ToArray();
	}

	static string Tree(Transform t, string ind)
	{
		string s = ind + t.name + (t.gameObject.activeInHierarchy ? "" : " (off)") + "\n";
		foreach (Transform c in t) s += Tree(c, ind + "  ");
		return s;
	}

	[Fact]
	public void OfflineRaceWallShowsTheNextCareerOpponentAndTheTutorialChallenge()
	{
		GameBoot.StartTo("Garage_Scene");
		GameBoot.Scenes.LoadRaceWall();
		GameBoot.RunUntilScene("RaceWall_Scene");
		GameObject wall = GameBoot.Scenes.ActiveRootObject;
		string[] labels = Labels(wall);
		System.IO.File.WriteAllLines("/tmp/i10/labels.txt", labels);
		System.IO.File.AppendAllText("/tmp/i10/labels.txt", "progress " + GameBoot.Profile.CareerModeOpponentProgressNumber + " node " + ManagerFactory.Instance.NextButtonUIFlowManager.CurrentNodeEnum + "\n" + Tree(wall.transform, ""));
		Assert.Contains("OFFLINE RACE WALL", labels);
		Assert.Contains("Level 1", labels);
	}
}
