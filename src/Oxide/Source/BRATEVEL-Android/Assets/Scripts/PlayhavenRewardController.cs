using UnityEngine;
using Com.EZ.ManagerBase.Module;

public class PlayhavenRewardController : MonoBehaviour {

	public const string PlayHavenRewardCredits = "credits";
}
