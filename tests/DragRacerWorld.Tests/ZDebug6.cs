using UnityEngine;
using Xunit;
public class ZDebug6
{
	[Fact]
	public void Boot()
	{
		GameBoot.StartTo("Garage_Scene");
		GameBoot.Scenes.LoadCareerModeScene(SceneEnum.GARAGE_SCENE);
		GameBoot.RunUntilScene("CareerMode_Scene");
		foreach (tk2dButtonWithIndex icon in GameObject.Find("RootCareerMode_Scene").GetComponentsInChildren<tk2dButtonWithIndex>())
			if (icon.index == 1) { System.Console.WriteLine("ICON " + icon.ButtonDisabled + " " + icon.targetObject); icon.OnClick(); }
	}
}
