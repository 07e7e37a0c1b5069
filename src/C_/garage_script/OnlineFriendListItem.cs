/*
 * Fills one friend row and its car. Times above 100 count as thousandths: "12345" is shown as
 * 12.345, "45.6" stays as it is, and text that does not parse is shown raw. SetPlayerCar loads a
 * car model through the helper. SetFriendCar picks the outline from the car class's first letter,
 * falling back to the first outline.
 */
using UnityEngine;


public class OnlineFriendListItem : MonoBehaviour
{
	public tk2dTextMesh timeMesh;

	public tk2dTextMesh speedMesh;

	public tk2dTextMesh rankMesh;

	public tk2dTextMesh carNameMesh;

	public tk2dTextMesh playerNameMesh;

	public Transform carPosition;

	public GameObject defaultCarTexture;

	public tk2dRadioButtonWithSender button;

	public CarClassStruct[] carParentList;

	public void SetTimeSpeedText(OnlineFriendData data)
	{
		float result = 0f;
		if (float.TryParse(data.time, out result))
		{
			if (result > 100f)
			{
				result /= 1000f;
			}
			timeMesh.text = result.ToString();
		}
		else
		{
			timeMesh.text = data.time;
		}
		timeMesh.Commit();
		speedMesh.text = data.speed;
		speedMesh.Commit();
		carNameMesh.text = data.carName;
		carNameMesh.Commit();
		playerNameMesh.text = data.name;
		playerNameMesh.Commit();
	}

	public void SetPlayerCar(string carName)
	{
		ScrollListLeaderboardHelper.Instance.LoadCar(carName, carPosition, defaultCarTexture);
	}

	public void SetFriendCar(string carName)
	{
		string carClass = ManagerFactory.Instance.CarDatabase.getCarClass(carName);
		if (string.IsNullOrEmpty(carClass) || !ScrollListLeaderboardHelper.Instance.SetProperCarOutline(carClass[0], carParentList))
		{
			// An unknown class, or a letter with no outline, falls back to the first entry's
			// outline.
			carParentList[0].parentObject.transform.localScale = Vector3.one;
		}
	}
}
