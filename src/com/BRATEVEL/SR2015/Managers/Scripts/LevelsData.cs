using UnityEngine;

/// <summary>
/// Levels data.
/// levelsList[n] is the experience a player needs to reach level n.
/// </summary>
public class LevelsData : MonoBehaviour
{
	public int[] levelsList;
}
